/*
 * Replies to page script with the device id, SDK version, OS name and version and the session id
 * as a one-element JSON array, with simState always "false".
 */
using System;
using Prironor.calnoNo.WindowsPhone.Models;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 设备信息指令
    /// </summary>
    public class DeviceInfoAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            // Takes the text after the last "req=" in the stored cookies up to the next ';': "a=1;
            // req=XYZ; path=/" gives "XYZ", and with no "req=" the session id is empty.
            int _index = RequestDataController.Cookies.LastIndexOf("req=");
            string[] _cArr = _index < 0 ? new string[] { string.Empty } : RequestDataController.Cookies.Substring(_index + 4).Split(';');

            string _cookieID = _cArr[0];
            string _content =
                    "[{\"sid\":\"" + DeviceDataController.DeviceID +
                    "\",\"sdkVersion\":\"" + DeviceDataController.SDKVersion +
                    "\",\"os\":\"" + DeviceDataController.SystemName +
                    "\",\"osVersion\":\"" + DeviceDataController.SystemVersion +
                    "\",\"simState\":\"false" +
                    "\",\"sessionId\":\"" + _cookieID + "\"}]";
            CallBack(browser, callBackID, _content);
        }
    }
}
