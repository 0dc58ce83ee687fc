/*
 * Saves the command's BODY as an application setting under the key in SUB, sending no reply to the
 * page.
 */
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 存储数据指令
    /// </summary>
    public class SetDataAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
            JSBody _jsBody = jsBodyBase as JSBody;
            object _existing;
            // A key already holding a non-string value, such as the ADCookie object
            // MtRequestClient stores, is left untouched, so script can only replace string
            // settings or add new keys.
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<object>(_jsBody.SUB, out _existing)
                && _existing != null && !(_existing is string))
            {
                return;
            }
            IsolatedStorageTools.SetIsolatedSetting(_jsBody.SUB, _jsBody.BODY);
        }
    }
}
