/*
 * Receives the install command from page script; DoAction returns at once without acting or
 * calling back.
 */
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Tools.JSInterActions
{
    /// <summary>
    /// 安装应用指令
    /// </summary>
    public class DownloadAction : JSInterActionBase
    {
        public override void DoAction(WebBrowser browser, JSBodyBase jsBodyBase, string callBackID = "")
        {
        }
    }
}
