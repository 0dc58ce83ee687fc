/*
 * Answers the version command with a one-element JSON array, e.g. [{"version":"1.0"}], built from
 * DeviceDataController.SDKVersion; jsBodyBase is not read.
 */
using Microsoft.Phone.Controls;
using Prironor.calnoNo.WindowsPhone.Models;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// SDK 版本指令
    /// </summary>
    public class VersionAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            CallBack(browser, callBackID, "[{\"version\":\"" + DeviceDataController.SDKVersion + "\"}]");
        }
    }
}
