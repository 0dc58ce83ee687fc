/*
 * Handles a script request to show an image by navigating the app's root frame to the ViewImage
 * page with ADDR appended as the query string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 保存图片调用
    /// </summary>
    public class SaveImgAction:JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody body = jsBodyBase as JSBody;
            Frame rootFrame = Application.Current.RootVisual as Frame;
            // ADDR is appended as-is after "?", so it must already be a well-formed query string.
            rootFrame.Navigate(new Uri("/Prironor.calnoNo.WindowsPhone;component/Views/ViewImage.xaml?" + body.ADDR, UriKind.Relative));
        }
    }
}
