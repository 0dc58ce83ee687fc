/*
 * Returns the longitude and latitude held by RequestDataController to the page, as a JSON array
 * with one object.
 */
using Microsoft.Phone.Controls;
using Prironor.calnoNo.WindowsPhone.Models;



namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class LocationAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            string lon = RequestDataController.Longitude;
            string lat = RequestDataController.Latitude;
            // The values are joined in as strings without escaping: lon 116.4 and lat 39.9 give
            // [{"lon":"116.4","lat":"39.9"}].
            string _back = "[{\"lon\":\""+ lon +"\",\"lat\":\""+lat+"\"}]";

            CallBack(browser, callBackID, _back);
        }
    }
}
