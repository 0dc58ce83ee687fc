/*
 * Answers a page's getData call by reading the isolated-storage string stored under the SUB key
 * and returning it to the page as JSON.
 */
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Newtonsoft.Json;



namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class GetDataAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            
            JSBody jsBody = jsBodyBase as JSBody;
            string _value = IsolatedStorageTools.GetIsolatedSetting<string>(jsBody.SUB);
            // JsonConvert.ToString quotes and escapes both parts: with SUB uid and a stored value
            // a1, the reply is [{"uid": "a1"}].
            string _back ="[{" + JsonConvert.ToString(jsBody.SUB) + ": " + JsonConvert.ToString(_value) + "}]";
            browser.InvokeScript("resultForCallback", new string[]{callBackID,_back});
            CallBack(browser, callBackID, _back);
        }
    }
}
