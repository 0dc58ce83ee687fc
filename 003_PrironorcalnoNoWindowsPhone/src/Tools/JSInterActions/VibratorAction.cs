/*
 * Handles a script request to vibrate the phone for the number of milliseconds given as text in
 * the body's ADDR field.
 */
using System;
using System.Device;
using Microsoft.Devices;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 震动调用
    /// </summary>
    public class VibratorAction:JSInterActionBase
    {
        #region 震动调用
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody body = jsBodyBase as JSBody;
            if (JSInterActionManager.vibrate == null)
                JSInterActionManager.vibrate = VibrateController.Default;
            // The default controller is cached on JSInterActionManager; double.Parse throws on
            // non-numeric text, and "500" gives half a second.
            JSInterActionManager.vibrate.Start(TimeSpan.FromMilliseconds(double.Parse(body.ADDR)));
        }
        #endregion
    }
}
