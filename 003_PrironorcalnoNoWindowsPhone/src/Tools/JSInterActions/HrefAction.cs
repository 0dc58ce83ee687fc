/*
 * Opens the address sent by the page in the phone's web browser through WebBrowserTask. An empty
 * or missing ADDR does nothing.
 */
using System;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class HrefAction :JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody jsBody = jsBodyBase as JSBody;
            if (!string.IsNullOrEmpty(jsBody.ADDR)) {
                // 打开浏览器
                WebBrowserTask task = new WebBrowserTask();
                // UriBuilder gives an address without a scheme the http scheme.
                UriBuilder ub = new UriBuilder(jsBody.ADDR);

                task.Uri = ub.Uri;
                task.Show();
            }
        }
    }
}
