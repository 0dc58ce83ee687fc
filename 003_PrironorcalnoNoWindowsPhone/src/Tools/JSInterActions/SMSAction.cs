/*
 * Opens the SMS composer with the page's recipient and text, then reports an ad show to the server
 * once per ad. ADShowCompleted reads the reply. A CF of 2 triggers a new online attempt, 4 logs a
 * parameter problem, and 1 with STEP 4 raises the click event.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using System.Runtime.Serialization.Json;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    public class SMSAction : JSInterActionBase
    {

        /// <summary>
        /// Static, so it holds the last reported ad ID across all SMSAction instances. A second SMS
        /// for the same ad sends no new report.
        /// </summary>
        public static string RequestID = string.Empty;
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody jsBody = jsBodyBase as JSBody;
            SmsComposeTask task = new SmsComposeTask()
            {
                To = jsBody.ADDR,
                Body = jsBody.BODY,
            };
            task.Show();

            if (RequestID != RequestController.CurrentADID)
            {
                RequestID = RequestController.CurrentADID;
                RequestADShow adshow = new RequestADShow(RequestController.CurrentADID);
                string value = JsonTools.Serialization<RequestADShow>(adshow);
                // The serialized request goes to EnDnManager.Encrypt together with
                // RequestController.RequestStart and the "ad/show" name; ADShowCompleted receives
                // the reply.
                EnDnManager.Encrypt(value, RequestController.RequestStart, ADShowCompleted, "ad/show");
            }
        }

         private void ADShowCompleted(object _obj)
        {
            ResponseData data = JsonTools.DeSerialize<ResponseData>(_obj.ToString());
          
            switch (data.CF)
            {
                case "1":
                    break;
                case "2":
                    //重新上线
                    RequestController.IsOnline = Models.OnlineState.Online_Disabled;
                    RequestController.ReTryOnline(data.MSG);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");   
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    return;
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    return;
            }



            // Codes other than 1, 2 and 4 reach here and do nothing.
            if (data.CF == "1")
            {
                if (data.STEP.Equals("4"))
                {
                    CalnoNoEventHandlers.CalnoNoClick();
                }
            }
        }

    
    }
}
