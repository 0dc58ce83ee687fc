/*
 * Debug logging and three counters shared across the SDK. Log writes to the debugger only while
 * ISDebugMode is DeBug_ON and prefixes the local time; AddLine logs all three counters on one
 * line.
 */
using System;
using System.Diagnostics;
using Prironor.calnoNo.WindowsPhone.Models;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// SDK 运行信息.调试模式下输出日志,并统计请求/显示/展示次数.
    /// </summary>
    public class LogTools
    {
        /// <summary>
        /// DeviceDataController.SDKState also reads this switch and reports "1" only when it is on.
        /// </summary>
        public static DebugMode ISDebugMode = DebugMode.DeBug_OFF;     // 默认关闭.
        public static int BannerRequestCount = 0;                      // 取得广告的次数.
        public static int BannerShowCount = 0;                         // Banner 显示上报成功次数.
        public static int ADShowCount = 0;                             // 广告页展示计费次数.

        /// <summary>
        /// 输出一条日志
        /// </summary>
        public static void Log(string _msg)
        {
            if (ISDebugMode == DebugMode.DeBug_ON)
            {
                Debug.WriteLine("[calnoNo " + DateTime.Now.ToLongTimeString() + "] " + _msg);
            }
        }

        /// <summary>
        /// 输出分隔线及当前统计
        /// </summary>
        public static void AddLine()
        {
            // E.g. counts 3, 2 and 1 give "---------- 请求:3 显示:2 展示:1 ----------"; with debugging
            // off nothing is written.
            Log("---------- 请求:" + BannerRequestCount + " 显示:" + BannerShowCount + " 展示:" + ADShowCount + " ----------");
        }
    }
}
