/*
 * Base of the commands a web page can ask the SDK to run: a subclass works in DoAction and reports
 * back through CallBack with the callBackID it was given.
 */
using System;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// JS 指令基类
    /// </summary>
    public abstract class JSInterActionBase
    {
        /// <summary>
        /// 执行指令
        /// </summary>
        public abstract void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "");

        /// <summary>
        /// 回调网页的 resultForCallback(callBackID, value)
        /// </summary>
        protected void CallBack(WebBrowser browser, string callBackID, string value)
        {
            try
            {
                // Any script error, such as the page lacking that function, is swallowed, so an
                // action never fails because of its callback.
                browser.InvokeScript("resultForCallback", callBackID, value);
            }
            catch (Exception)
            {
                // 网页没有回调函数.
            }
        }
    }
}
