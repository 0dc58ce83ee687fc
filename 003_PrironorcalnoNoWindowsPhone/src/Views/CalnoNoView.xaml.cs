/*
 * A banner ad control that hosts one shared WebBrowser, ConstDataController.WBBanner, and drives
 * ad refresh. Loaded hooks handlers onto static SDK events and the shared browser, starts the SDK
 * work flow and moves the browser into BannerHost. In automatic mode it also starts a timer whose
 * ticks request the next ad. Several views can be subscribed at once, so handlers check ISCurrent
 * and only the view holding the browser reacts. Unloaded removes the handlers Loaded added and
 * takes the browser out of BannerHost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using LinqToVisualTree;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Effects;
using Prironor.calnoNo.WindowsPhone.Tools;
using System.Windows.Threading;

using System.IO.IsolatedStorage;

using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Tools.JSInterActions;
using System.Device.Location;

using System.Runtime.Serialization.Json;




using Microsoft.Phone.Tasks;


namespace Prironor.calnoNo.WindowsPhone.Views
{
    public partial class CalnoNoView : UserControl
    {
        private TimeSpan _ADRefreshInterval = TimeSpan.FromSeconds(15);
        private DispatcherTimer _ADTimer;
        /// <summary>
        /// These fields keep the lambdas added in Loaded, so Unloaded can remove the same delegates
        /// from the static events. Without them, the handlers would stay attached after the view is
        /// gone.
        /// </summary>
        private EventHandler<ResourceEventArgs> _tempResource = null;
        private LoadCompletedEventHandler _tempLoadHandler = null;
        private EventHandler<NotifyEventArgs> _tempScriptHandler = null;
        private EventHandler _tempExit = null;
        /// <summary>
        /// Index of the storyboard to play, picked from 1 to 3 on each page load.
        /// </summary>
        private int SBFlag = 0;

        [Category("Prironor.CalnoNo"), Description("广告刷新间隔,自动刷新模式下有效")]
        public double CalnoNoRefreshInterval
        {
            get { return _ADRefreshInterval.TotalSeconds; }
            set
            {
                // Values below 15 are ignored. An accepted value gets one extra second: setting 20
                // makes the interval 21, and the getter then returns 21.
                if (value >= 15)
                {
                    _ADRefreshInterval = TimeSpan.FromSeconds(value + 1);
                }
            }
        }
        private RefreshMode _CalnoNoRefreshMode = RefreshMode.REFRESH_MODE_AUTO;
        [Category("Prironor.CalnoNo"), Description("广告刷新模式，自动/手动")]
        public RefreshMode CalnoNoRefreshMode
        {
            get { return _CalnoNoRefreshMode; }
            set
            {
                // Switching to automatic restarts an existing timer with the current interval. The
                // timer exists only if the mode was automatic at load, so after a manual-mode load
                // this starts nothing.
                if (value == RefreshMode.REFRESH_MODE_AUTO)
                {
                    if (_ADTimer != null)
                    {
                        _ADTimer.Interval = _ADRefreshInterval;
                        _ADTimer.Start();
                    }
                }
                else {
                    if (_ADTimer != null)
                        _ADTimer.Stop();
                }


                _CalnoNoRefreshMode = value;
            }
        }
        [Category("Prironor.CalnoNo"), DefaultValue(CalnoNoViewBGState.BG_OFF), Description("CalnoNoView背景，显示/关闭")]
        public CalnoNoViewBGState BackgroundMode
        {
            get
            {
                if (bd_bg.Visibility == Visibility.Visible)
                {
                    return CalnoNoViewBGState.BG_ON;
                }
                else
                {
                    return CalnoNoViewBGState.BG_OFF;
                }
            }
            set
            {
                if (value == CalnoNoViewBGState.BG_ON)
                {
                    bd_bg.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    bd_bg.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }



        [Category("Prironor.CalnoNo"), Description("CalnoNo—SDK调试模式，启用/禁用")]
        public bool EnabledDebug
        {
            get
            {
                // Backed by the static LogTools.ISDebugMode, so the setting is shared by every
                // view.
                return LogTools.ISDebugMode == DebugMode.DeBug_ON ? true : false;
            }
            set
            {
                LogTools.ISDebugMode = value ? DebugMode.DeBug_ON : DebugMode.DeBug_OFF;
            }
        }
        [Category("Prironor.CalnoNo"), Description("应用程序唯一标识编号(应用程序ProductID,必须设置)")]
        public string AppCode
        {
            get
            {
                return RequestDataController.AppID;
            }
            set
            {
                // Only the first non-empty value is kept; once AppID is set, later assignments are
                // ignored.
                if (string.IsNullOrEmpty(RequestDataController.AppID))
                {
                    RequestDataController.AppID = value;//替换
                }
            }
        }

        [Category("Prironor.CalnoNo"), Description("GPS，启用/禁用")]
        public bool EnabledGPS
        {
            get
            {
                return RequestDataController.GPSMode == GPSState.GPS_ON ? true : false;
            }
            set
            {
                // Also static in RequestDataController, so the setting applies to every view.
                RequestDataController.GPSMode = value ? GPSState.GPS_ON : GPSState.GPS_OFF;
            }
        }

        public CalnoNoView()
        {
            InitializeComponent();
        }

        private void ADTimer_Tick(object sender, EventArgs e)
        {
            LogTools.AddLine();
            NewAD();
        }

        private void CalnoNoView_Loaded(object sender, RoutedEventArgs e)
        {
            // In a designer, no SDK work starts and no handlers are attached.
            if (DesignerProperties.IsInDesignTool)
                return;

            // Only a successful banner_bg resource changes the view, becoming the background image
            // of bd_bg; banner_fg and errors are ignored. This handler does not check ISCurrent,
            // so every loaded view applies it.
            RequestController.ResourceCompleted += _tempResource = (resourceSender, resourceArgs) =>
            {
                if (resourceArgs.Error == null)
                {
                    switch (resourceArgs.ResourceFlag)
                    {
                        case "banner_bg":
                            bd_bg.Background = new ImageBrush() { ImageSource = resourceArgs.Result };
                            break;
                        case "banner_fg":
                            break;
                    }
                }
            };

            // On SDK exit, the current view stops its timer, collapses and removes itself from a
            // Panel parent. The log line is written by every subscribed view.
            RequestController.SDKExit += _tempExit = (exitSender, exitArgs) =>
            {
                if (ISCurrent())
                {
                    if (_ADTimer != null)
                    {
                        _ADTimer.Tick -= ADTimer_Tick;
                        _ADTimer.Stop();
                    }
                    Visibility = Visibility.Collapsed;
                    if (Parent is Panel)
                        (Parent as Panel).Children.Remove(this);
                }
                LogTools.Log("calnoNo 已退出");
            };

            ConstDataController.WBBanner.LoadCompleted += _tempLoadHandler = (loadSender, loadArgs) =>
            {
                if (ISCurrent())
                {
                    if (ConstDataController.WBBanner.Visibility == Visibility.Collapsed)
                        ConstDataController.WBBanner.Visibility = Visibility.Visible;
                    // Random.Next(1, 4) excludes 4, so SBFlag is 1, 2 or 3 and picks storyboard
                    // New_AD1, New_AD2 or New_AD3.
                    Random random = new Random();
                    SBFlag = random.Next(1, 4);
                    BannerSwitch();
                }
            };

            ConstDataController.WBBanner.ScriptNotify += _tempScriptHandler = (notifySender, notifyArgs) =>
            {
                // The notify string has the form action;URL-encoded JSON;callback ID: tel;%7B%7D;3
                // gives action tel, JSON {} and callback ID 3. An empty action name is skipped.
                string[] parts = notifyArgs.Value.Split(';');
                string jsonParams = System.Net.HttpUtility.UrlDecode(parts[1]);
                if (!string.IsNullOrEmpty(parts[0]))
                    JSInterActionManager.CallSDK(parts[0], jsonParams, ConstDataController.WBBanner, parts[2]);
            };

            RequestController.WorkFlowStart();

            // An element can have only one parent, so the shared browser is taken out of the Panel
            // that held it before joining BannerHost. Clearing removes every child of that Panel,
            // not only the browser.
            if (ConstDataController.WBBanner.Parent != null)
                (ConstDataController.WBBanner.Parent as Panel).Children.Clear();
            BannerHost.Children.Add(ConstDataController.WBBanner);

            if (CalnoNoRefreshMode == RefreshMode.REFRESH_MODE_AUTO)
            {
                _ADTimer = new DispatcherTimer();
                _ADTimer.Interval = _ADRefreshInterval;
                _ADTimer.Tick -= ADTimer_Tick;
                _ADTimer.Tick += ADTimer_Tick;
                _ADTimer.Start();
            }

            if (ConstDataController.AppFrame == null)
            {
                Frame frame = Application.Current.RootVisual as Frame;
                if (frame != null)
                    ConstDataController.AppFrame = frame;
            }
        }

        /// <summary>
        /// True only for the view whose BannerHost currently holds the shared browser. Other views
        /// still subscribed to the same events use this to stay quiet.
        /// </summary>
        private bool ISCurrent()
        {
            return BannerHost.Children.Contains(ConstDataController.WBBanner);
        }

        private void CalnoNoView_Unloaded(object sender, RoutedEventArgs e)
        {
            // The timer is stopped but not recreated here; a later Loaded builds a new one in
            // automatic mode.
            if (_ADTimer != null)
            {
                _ADTimer.Tick -= ADTimer_Tick;
                _ADTimer.Stop();
            }
            RequestController.ResourceCompleted -= _tempResource;
            RequestController.SDKExit -= _tempExit;
            ConstDataController.WBBanner.LoadCompleted -= _tempLoadHandler;
            ConstDataController.WBBanner.ScriptNotify -= _tempScriptHandler;
            BannerHost.Children.Remove(ConstDataController.WBBanner);
        }

        private void CalnoNoStart()
        {
            RequestController.WorkFlowStart();
        }

        public void NewAD()
        {
            // Ads are requested only after going online has finished; otherwise the request is
            // dropped with a log line.
            if (RequestController.IsOnline == OnlineState.Online_Finished)
            {
                bool hasNext = RequestController.CalnoNo_NextAD();
                if (!hasNext)
                {
                    // With no next ad, Stop then Start restarts the countdown, so the next try
                    // waits a full interval.
                    if (_ADTimer != null)
                    {
                        _ADTimer.Stop();
                        _ADTimer.Start();
                    }
                }
            }
            else
            {
                LogTools.Log("calnoNo 尚未完成上线，请稍候再试");
            }
        }

        private void BannerSwitch()
        {
            // Looks up New_AD plus SBFlag in the control's resources. Stop before Begin restarts
            // it from the beginning if it is still playing.
            Storyboard storyboard = Resources["New_AD" + SBFlag] as Storyboard;
            storyboard.Stop();
            storyboard.Begin();
        }
    }
}
