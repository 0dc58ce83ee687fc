/*
 * Handles a script request to open the marketplace detail page for the content identifier given in
 * the body's ADDR field.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 跳转到应用市场调用
    /// </summary>
    public class MarketAction:JSInterActionBase
    {
        #region 调用应用市场
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            // The body must be a JSBody; with any other type the cast gives null and reading ADDR
            // throws.
            JSBody body = jsBodyBase as JSBody;
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask
            {
                ContentIdentifier = body.ADDR
            };
            marketplaceDetailTask.Show();
        }
        #endregion
    }
}
