using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using PhoneHost;
using Prironor.calnoNo.WindowsPhone;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Tools;
using Xunit;

namespace Tests.calnoNo
{
    /// <summary>
    /// The SDK keeps its state in statics for the whole process; this puts it back as a new app
    /// process has it, launches the example and follows the ad server's lines and the SDK's events.
    /// </summary>
    static class Sdk
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;
        static readonly List<string> lines = new List<string>();
        static readonly List<string> events = new List<string>();

        static Sdk()
        {
            CalnoNoEventHandlers.CalnoNoReceived += (s, e) => Event("received");
            CalnoNoEventHandlers.CalnoNoLoadCompleted += (s, e) => Event("loaded");
            CalnoNoEventHandlers.CalnoNoClicked += (s, e) => Event("clicked");
            CalnoNoEventHandlers.CalnoNoContentUnloaded += (s, e) => Event("unloaded");
            CalnoNoEventHandlers.CalnoNoReceivedError += (s, e) => Event(e.Result.ToString());
            RequestController.SDKExit += (s, e) => Event("exit");
        }

        static void Event(string name) { lock (events) events.Add(name); }

        public static string[] Events { get { lock (events) return events.ToArray(); } }

        /// <summary>The app on the phone ends (its pages unload) and the SDK's statics start over.</summary>
        public static void Reset(params int[] retry)
        {
            TestPhone.Requests(); // the phone's proxy is set before the SDK's first request
            TestPhone.Ui(() =>
            {
                (Application.Current?.RootVisual as FrameworkElement)?.Leave();
                // an earlier app whose view still holds the banner ends too
                FrameworkElement top = ConstDataController.WBBanner;
                while (top.Parent is FrameworkElement up) top = up;
                top.Leave();
            });
            TestPhone.Ui(() => { });
            RequestController.IsOnline = OnlineState.Online_Disabled;
            RequestDataController.AppID = string.Empty;
            RequestDataController.Cookies = string.Empty;
            ConstDataController.AppFrame = null;
            var list = (List<int>)typeof(RequestController).GetField("ReTryInterval", Hidden).GetValue(null);
            list.Clear();
            list.AddRange(retry.Length > 0 ? retry : new[] { 1, 30, 60, 90, 120 });
            RetryTimer.Stop();
            typeof(RequestController).GetField("ReTryOnlineTimer", Hidden).SetValue(null, new DispatcherTimer());
            var gps = typeof(RequestDataController).GetField("GPSTimer", Hidden);
            (gps.GetValue(null) as DispatcherTimer)?.Stop();
            gps.SetValue(null, null);
            RequestDataController.Latitude = RequestDataController.Longitude = string.Empty;
            Clock(null);
            lines.Clear();
            lock (events) events.Clear();
        }

        /// <summary>Launches the example; an app code given here stays (the view's own is taken only when none is set).</summary>
        public static Phone Launch(string appCode = null, params int[] retry)
        {
            Reset(retry);
            RequestDataController.AppID = appCode ?? string.Empty;
            return TestPhone.Launch("Examples");
        }

        public static DispatcherTimer RetryTimer
        {
            get { return (DispatcherTimer)typeof(RequestController).GetField("ReTryOnlineTimer", Hidden).GetValue(null); }
        }

        /// <summary>Sets the time of the last ad request CalnoNo_NextAD counts from.</summary>
        public static void Clock(double? secondsAgo)
        {
            typeof(RequestController).GetField("PreviousRequest", Hidden).SetValue(null, secondsAgo == null ? null : (object)DateTime.Now.AddSeconds(-secondsAgo.Value));
        }

        /// <summary>The ad server's requests so far: "online ads banner banner/show ...".</summary>
        public static string Seen
        {
            get
            {
                lines.AddRange(TestPhone.Requests().Where(l => l.StartsWith("[ad.adservice.example]")));
                return string.Join(" ", lines.Select(l => Regex.Match(l, @"/(rest|page)/([^ ?]+)").Groups[2].Value));
            }
        }

        /// <summary>Waits until the ad server has answered count requests for path.</summary>
        public static bool Wait(string path, int count = 1)
        {
            return TestPhone.Until(() => Seen.Split(' ').Count(p => p == path) >= count, 15000);
        }

        public static bool WaitEvent(string name)
        {
            return TestPhone.Until(() => Events.Contains(name), 15000);
        }

        /// <summary>The ad ID of the last banner fetched.</summary>
        public static string AdID { get { return Regex.Matches(string.Join("\n", lines), @"banner\?id=(\d+)").Last().Groups[1].Value; } }

        /// <summary>The banner's text as the screen shows it.</summary>
        public static string Banner(Phone phone)
        {
            return Regex.Match(phone.Screen(), "#BannerHost\\s+WebBrowser \"([^\"]+)\"").Groups[1].Value;
        }

        /// <summary>The example with its banner loaded, then the banner tapped: the ad page.</summary>
        public static Phone OpenAdPage()
        {
            var phone = Launch();
            Assert.True(Wait("banner/show"));
            phone.Tap(Banner(phone));
            Assert.True(Wait("ad/show"));
            Assert.True(phone.WaitFor("Save the picture"));
            return phone;
        }
    }
}
