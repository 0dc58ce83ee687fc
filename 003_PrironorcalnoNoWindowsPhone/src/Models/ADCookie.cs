using System;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    /// <summary>
    /// 保存在 IsolatedStorage 的会话 Cookie
    /// </summary>
    public class ADCookie
    {
        public DateTime CookieTime { get; set; }
        public string CookieValue { get; set; }
    }
}
