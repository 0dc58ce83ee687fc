/*
 * Handles the phone-call command from page script: it opens the dialer for the number in ADDR and,
 * the first time this happens for the current ad, reports the ad show through EnDnManager with
 * ADShowCompleted as the callback. That callback reads the response's CF code and, on success with
 * STEP "4", raises CalnoNoClicked.
 */
using System;
using Prironor.calnoNo.WindowsPhone.Models;
using System.Windows;
using System.Net.NetworkInformation;
using System.ComponentModel;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using Microsoft.Phone.Tasks;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class TELAction : JSInterActionBase
    {
        /// <summary>
        /// Static, so it remembers the last reported ad across instances; it is set before the
        /// response arrives, so a second call for the same ad sends no report whatever the first
        /// outcome.
        /// </summary>
        public static string RequestID = string.Empty;

        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody _jsBody = jsBodyBase as JSBody;
            PhoneCallTask _call = new PhoneCallTask();
            _call.PhoneNumber = _jsBody.ADDR;
            // An empty BODY falls back to a fixed label for the dialer.
            _call.DisplayName = String.IsNullOrEmpty(_jsBody.BODY) ? "来自网页的号码" : _jsBody.BODY;
            _call.Show();

            if (RequestID != RequestController.CurrentADID)
            {
                RequestID = RequestController.CurrentADID;
                RequestADShow _rADShow = new RequestADShow(RequestController.CurrentADID);
                string _rSerialize = JsonTools.Serialization<RequestADShow>(_rADShow);
                EnDnManager.Encrypt(_rSerialize, RequestController.RequestStart, ADShowCompleted, "ad/show");
            }
        }

        #region 统计广告点击数回调

        private void ADShowCompleted(object _obj)
        {
            ResponseData _rData = JsonTools.DeSerialize<ResponseData>(_obj.ToString());
            // CF "1" continues to the STEP check; "2" marks the session offline, retries going
            // online with MSG and raises an error; "4" logs and raises an error; any other code
            // ends silently.
            switch (_rData.CF)
            {
                case "1":
                    break;
                case "2":
                    // Session ID 无效
                    RequestController.IsOnline = OnlineState.Online_Disabled;
                    RequestController.ReTryOnline(_rData.MSG);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    return;
                case "4":
                    // 请求参数有问题
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    return;
                default:
                    return;
            }
            if (_rData.STEP.Equals("4"))
            {
                CalnoNoEventHandlers.CalnoNoClick();
            }
        }

        #endregion
    }
}
