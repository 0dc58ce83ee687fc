/*
 * Shared static state for building requests: the app code, the session cookie, the GPS switch and
 * the last known position. GPSRefreshInterval_Start runs a dispatcher timer that asks for a fresh
 * position every five minutes. Each refresh replaces the previous watcher, and a fix writes
 * Latitude and Longitude as invariant-culture strings, which stay empty until the first fix.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.Windows.Threading;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    /// <summary>
    /// 请求数据控制类: AppCode,会话 Cookie,GPS 状态和位置.
    /// </summary>
    public class RequestDataController
    {
        public static string AppID = string.Empty;                     // AppCode.
        public static string Cookies = string.Empty;                   // 上线返回的 Set-Cookie.
        public static GPSState GPSMode = GPSState.GPS_ON;              // 默认开启.
        public static string Latitude = string.Empty;
        public static string Longitude = string.Empty;
        public static string Province = string.Empty;
        public static string City = string.Empty;
        public static string Area = string.Empty;

        private static TimeSpan GPSRefreshInterval = TimeSpan.FromMinutes(5);
        private static DispatcherTimer GPSTimer = null;
        private static GeoCoordinateWatcher Watcher = null;

        /// <summary>
        /// 启动GPS更新计时器(只启动一次),并立即取一次位置.
        /// </summary>
        public static void GPSRefreshInterval_Start()
        {
            // A second call returns here, so only one timer and one refresh cycle run.
            if (GPSTimer != null)
                return;
            GPSTimer = new DispatcherTimer();
            GPSTimer.Interval = GPSRefreshInterval;
            GPSTimer.Tick += (sender, e) => GPSRefresh();
            GPSTimer.Start();
            // The first position is requested at once instead of after the first five-minute
            // interval.
            GPSRefresh();
        }

        /// <summary>
        /// 取得一次位置后停止定位.
        /// </summary>
        private static void GPSRefresh()
        {
            // The earlier watcher is stopped before the GPS switch is checked, so switching to
            // GPS_OFF ends locating at the next tick while the last coordinates are kept.
            if (Watcher != null)
                Watcher.Stop();
            Watcher = null;
            if (GPSMode == GPSState.GPS_OFF)
                return;

            GeoCoordinateWatcher _watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
            _watcher.PositionChanged += (sender, e) =>
            {
                if (!e.Position.Location.IsUnknown)
                {
                    Latitude = e.Position.Location.Latitude.ToString(CultureInfo.InvariantCulture);
                    Longitude = e.Position.Location.Longitude.ToString(CultureInfo.InvariantCulture);
                    // This stops the watcher captured here, not the Watcher field, so each refresh
                    // takes one known fix; unknown locations leave the watcher running.
                    _watcher.Stop();
                }
            };
            Watcher = _watcher;
            _watcher.Start();
        }
    }
}
