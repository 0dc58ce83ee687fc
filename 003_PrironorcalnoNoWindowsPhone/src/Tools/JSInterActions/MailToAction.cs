/*
 * Handles a mail request from page script by opening the phone's email composer, filled from the
 * body's ADDR, SUB and BODY fields. After showing the composer, the action reports the current ad
 * as shown through an encrypted "ad/show" request, but not again while the ad ID stays the same.
 * ADShowCompleted reads the server's reply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Device.Location;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class MailToAction : JSInterActionBase
    {
        /// <summary>
        /// Static, so the last reported ad ID is shared by every MailToAction instance; because it
        /// starts empty, the first mail reports unless CurrentADID is also empty.
        /// </summary>
        public static string RequestID = string.Empty;

        public override void DoAction(WebBrowser browser,  JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody body = jsBodyBase as JSBody;

            EmailComposeTask email = new EmailComposeTask();
            email.To = body.ADDR;
            email.Subject = body.SUB;
            email.Body = body.BODY;
            email.Show();

            if (RequestID != RequestController.CurrentADID)
            {
                RequestID = RequestController.CurrentADID;
                RequestADShow request = new RequestADShow(RequestController.CurrentADID);

                string value = JsonTools.Serialization<RequestADShow>(request);

                // The serialized request goes to EnDnManager with the "ad/show" path, and the
                // reply object comes back to ADShowCompleted.
                EnDnManager.Encrypt(value, RequestController.RequestStart, this.ADShowCompleted, "ad/show");
            }
        }


        private void ADShowCompleted(object _obj)
        {
            ResponseData res = JsonTools.DeSerialize<ResponseData>(_obj.ToString());

            #region response
            // CF "1" with STEP "4" fires the click event; "2" disables the online state and
            // retries going online with MSG; "4" raises a server error; any other code is ignored.
            switch (res.CF)
            {
                case "1":
                    if (res.STEP.Equals("4"))
                    {
                        CalnoNoEventHandlers.CalnoNoClick();
                    }
                    break;
                case "2":
                    RequestController.IsOnline = Models.OnlineState.Online_Disabled;
                    RequestController.ReTryOnline(res.MSG);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                default:
                    break;
            }
            #endregion
        }
    }
}
