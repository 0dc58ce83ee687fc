/*
 * Handles a script call that opens the current ad's detail page. It records the address the script
 * sends, then navigates the app frame to ADView. The ADID query value is
 * RequestController.CurrentADID, which is set only after the banner page has finished loading.
 */
using System;
using Microsoft.Phone.Controls;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Views;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class LoadAdAction : JSInterActionBase
    {
        /// <summary>
        /// 打开当前广告的详细页面
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="jsBodyBase"></param>
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            // Callers must pass a JSBody here, because ADDR is read from the cast result.
            JSBody jsBody = jsBodyBase as JSBody;
            // An empty or null ADDR does nothing, so no navigation occurs.
            if (!string.IsNullOrEmpty(jsBody.ADDR))
            {
                if (ConstDataController.CurrentADUri != jsBody.ADDR)
                    ConstDataController.CurrentADUri = jsBody.ADDR;


               string adid= RequestController.CurrentADID;
                // The query string carries only the ad ID; the address itself travels only through
                // ConstDataController.CurrentADUri.
                Uri NextPageUri = new Uri(string.Format(@"/Prironor.calnoNo.WindowsPhone;component/Views/ADView.xaml?ADID={0}", adid), UriKind.RelativeOrAbsolute);

                ConstDataController.AppFrame.Navigate(NextPageUri);
            }

        }
    }
}
