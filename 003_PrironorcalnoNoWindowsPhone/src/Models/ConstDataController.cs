/*
 * Holds app-wide static state for the ad views: the service base address, the current banner and
 * ad identifiers, and two script-enabled WebBrowser controls that start collapsed. GetBorder looks
 * up a Border inside the banner browser's visual tree and marks its manipulation events handled,
 * so touch drags on it stop there. It can find that Border only after the browser has built its
 * visual tree. ResetADView swaps in a fresh ad view browser.
 */
using System;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    /// <summary>
    /// 常量数据控制类
    /// </summary>
    public class ConstDataController
    {
        /// <summary>
        /// calnoNo 服务地址
        /// </summary>
        [Description("calnoNo 服务地址")]
        public static Uri BaseUri = new Uri("http://ad.adservice.example/rest/",UriKind.Absolute);
        /// <summary>
        /// 当前BannerURI
        /// </summary>
        [Description("当前BannerURI")]
        public static string  CurrentBannerUri=string.Empty;
        /// <summary>
        /// 当前ADURI
        /// </summary>
        [Description("当前ADURI")]
        public static string CurrentADUri = string.Empty;
        /// <summary>
        /// 当前ADID
        /// </summary>
        [Description("当前ADID")]
        public static string CurrentADID = string.Empty;
        /// <summary>
        /// BannerHostURI
        /// </summary>
        [Description("BannerHostURI")]
        public static string BannerHost = string.Empty;
        /// <summary>
        /// BannerWB
        /// </summary>
        [Description("BannerWB")]
        public static Border ManipulationBorder = null;
        /// <summary>
        /// WebBrowser Banner
        /// </summary>
        public static WebBrowser WBBanner = new WebBrowser() { IsScriptEnabled = true, Visibility = System.Windows.Visibility.Collapsed };
        /// <summary>
        /// WebBrowser ADView
        /// </summary>
        [Description("WebBrowser ADView")]
        public static WebBrowser WBADView = new WebBrowser() { IsScriptEnabled = true, Visibility = System.Windows.Visibility.Collapsed };
        /// <summary>
        /// App Frame
        /// </summary>
        [Description("App Frame")]
        public static Frame AppFrame { get; set; }
        /// <summary>
        /// 获取操控Border
        /// </summary>
        [Description("获取操控Border")]
        public static void GetBorder()
        {
            // Descendants<Border> walks in pre-order, so LastOrDefault takes the last Border
            // reached in that walk; it is null while the tree has none, and then nothing is
            // attached.
            Border border = WBBanner.Descendants<Border>().LastOrDefault() as Border;
            if (border != null)
            {
                // Each call subscribes again, so calling GetBorder twice on the same tree adds a
                // second pair of handlers to that Border.
                border.ManipulationDelta += ManipulationBorder_ManipulationDelta;
                border.ManipulationCompleted += ManipulationBorder_ManipulationCompleted;
            }
        }
        /// <summary>
        /// 屏蔽BannerView Border操控完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("屏蔽BannerView Border操控完成事件")]
        private static void ManipulationBorder_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Marking the routed event handled keeps ancestor handlers that do not ask for handled
            // events from seeing the end of the gesture.
            e.Handled = true;
        }
        /// <summary>
        /// 屏蔽BannerView Border操控事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("屏蔽BannerView Border操控事件")]
        private static void ManipulationBorder_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Handled here stops each drag step from reaching ancestor handlers, so the page does
            // not pan with the banner.
            e.Handled = true;
        }
        /// <summary>
        /// 重置ADView
        /// </summary>
        [Description("重置ADView")]
        public static void ResetADView()
        {
            // Only this field changes; any element or caller already holding the previous browser
            // keeps that instance.
            WBADView = new WebBrowser() { IsScriptEnabled = true, Visibility = System.Windows.Visibility.Collapsed };
        }
    }
}
