/*
 * Shows a 480 by 72 phone ad banner that rotates through ad networks using a configuration the
 * server sends as JSON. OnApplyTemplate starts either GetCacheShowAd, which shows the stored
 * configuration and then refreshes it, or GetINFO directly. A download that succeeds is stored in
 * OfflineCache and parsed by Responsesuccess through GetDataModel, which leads to SetTimer. A
 * failure tries another domain through Responsefailure, and when the domains run out it uses the
 * offline file. Each tick runs NetworkRefresh, which reloads the model when the cache string
 * changed, picks a ration through AdsManager and passes it to AdsAdapter.GetAdResponse, while
 * internal members such as AddControl, AdReplace, PriorityRefresh and AdClick are left for other
 * callers. State is shared through _DataModel, rations, ration, the static extra and Showheight,
 * and the flags IsInitial, IsLocation_on, IsOffLineFile and IsClickStatus.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Device.Location;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using pridaTo.Common;
using pridaTo.Common.EventArgs;
using pridaTo.Common.MD5;
using pridaTo.Model;

#endregion

namespace pridaTo
{
    public class PriveVoView : Control
    {
        #region 变量
        /// <summary>
        /// Holds the ad views added by AddControl; RemoveAd treats children[0] as the older view
        /// and children[1] as the newer one, and removes nothing unless there are at least two.
        /// </summary>
        private Canvas _theCanvas;
        private Popup _popupEmbeddedBrowser;
        /// <summary>
        /// Single timer for ad rotation; SettimerInterval always stops it before changing the
        /// interval, so only one countdown is ever running.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Number of blank rations reported by AdsManager.PriorityRefresh; CallsNetWorks compares
        /// it with rations.Count to decide whether every network came back empty.
        /// </summary>
        private int blanknum = 0;
        /// <summary>
        /// Static, so every instance shares the last height set; AdReplace copies it into Height
        /// only when it is not zero.
        /// </summary>
        internal static double Showheight = 0;
        private string request = null;
        /// <summary>
        /// The parsed configuration in use; _tempDataModel gets the country section of the offline
        /// file before it is serialized into OfflineCache.
        /// </summary>
        internal DataModel _DataModel;
        private DataModel _tempDataModel;
        /// <summary>
        /// List handed to AdsManager; NetworkRefresh passes it by ref, so AdsManager may replace
        /// it.
        /// </summary>
        private List<rationsModel> rations;
        private List<rationsModel> priorityrations;
        /// <summary>
        /// The ration currently being requested or shown; prevration is the one last passed to
        /// PriorityRefresh and supplies the nid and type for AdBlank.
        /// </summary>
        private rationsModel ration;
        private rationsModel prevration;
        private GoogleGpsResult _GoogleGpsResult;
        private GeoCoordinateWatcher watcher;
        /// <summary>
        /// Rotation period from extra.cycle_time, used both as the normal interval and as the click
        /// cooldown in StartTimer.
        /// </summary>
        private int Seconds = 0;
        /// <summary>
        /// Set on first use of the offline file; later calls to GetOfflineFileShowAd only rewrite
        /// the cache and do not restart the timer.
        /// </summary>
        private bool IsOffLineFile = false;
        /// <summary>
        /// Set by the first watcher status change. From then on Responsesuccess no longer
        /// overwrites getinfo or starts the timer, and GetDataModel falls back to getinfo when the
        /// cache is null.
        /// </summary>
        private bool IsLocation_on = false;
        /// <summary>
        /// True once a configuration has been applied; Responsefailure stops retrying after that
        /// and Responsesuccess will not start the timer a second time.
        /// </summary>
        private bool IsInitial = false;
        /// <summary>
        /// When true, GetRandomUrl reloads the full domain list; Responsefailure clears it so that
        /// retries draw from the list left after earlier picks.
        /// </summary>
        private bool IsGetInfoSuccess = true;
        /// <summary>
        /// Set by AdClick so frame_GotFocus and StartTimer can resume rotation when the user comes
        /// back.
        /// </summary>
        private bool IsClickStatus = false;
        /// <summary>
        /// Once set, AdAudience sends nothing more from this instance.
        /// </summary>
        private bool IsAudience = false;
        private int type = 0;
        /// <summary>
        /// Click URL used for custom network types in AdClick; nid overrides prevration.nid in
        /// AdBlank for three network types.
        /// </summary>
        internal string exclick = null;
        internal string nid = null;
        internal string uri = "";
        /// <summary>
        /// The JSON string last parsed; NetworkRefresh compares it with OfflineCache to detect a
        /// new configuration.
        /// </summary>
        internal string getinfo = null;
        /// <summary>
        /// Remaining comma-separated domain list; GetRandomUrl removes each domain it picks.
        /// </summary>
        private string com;
        private DateTime clickTime;
        /// <summary>
        /// Static, so all instances share cycle_time, transition, adf, improve_click and
        /// location_on from the most recent SetTimer or NetworkRefresh.
        /// </summary>
        internal static extraModel extra;
        /// <summary>
        /// Slide animation that StoryBoardAD rebuilds before each request and AdReplace starts when
        /// transition is not zero.
        /// </summary>
        private Storyboard sb;
        private DoubleAnimation remove;
        private Duration duration;
        /// <summary>
        /// Replaced by a new instance in NetworkRefresh whenever a new configuration is loaded.
        /// </summary>
        private AdsManager AdsManager = new AdsManager();
        #endregion

        #region 属性
        /// <summary>
        /// Sent as its integer value in every tracking URL; the default is ADBanner.
        /// </summary>
        internal ADTypes AdType
        {
            get { return (ADTypes)GetValue(AdTypeProperty); }
            set { SetValue(AdTypeProperty, value); }
        }
        /// <summary>
        /// 广告类型
        /// </summary>
        public static readonly DependencyProperty AdTypeProperty =
    DependencyProperty.Register("AdType", typeof(ADTypes), typeof(PriveVoView),
        new PropertyMetadata(ADTypes.ADBanner, OnAdTypeChanged));

        /// <summary>
        /// appID属性
        /// </summary>
        public static readonly DependencyProperty AppIDProperty =
    DependencyProperty.Register("AppID", typeof(string), typeof(PriveVoView),
        new PropertyMetadata(null));

        /// <summary>
        /// 模式
        /// </summary>
        public static readonly DependencyProperty QuickModeProperty =
    DependencyProperty.Register("QuickMode", typeof(bool), typeof(PriveVoView),
        new PropertyMetadata(true));

        /// <summary>
        /// 广告类型变化
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void OnAdTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Only logs, so a new AdType shows up the next time a URL is built.
            MyDebug.WriteLine("OnAdTypeChanged");
        }
        /// <summary>
        /// AppID
        /// </summary>
        public string AppID
        {
            get { return (string)GetValue(AppIDProperty); }
            set { SetValue(AppIDProperty, value); }
        }
        /// <summary>
        /// 广告高度
        /// </summary>
        public double ShowHeight
        {
            // Returns the shared static Showheight, not this control's own Height.
            get { return Showheight; }
        }
        /// <summary>
        /// 模式
        /// </summary>
        public bool QuickMode
        {
            // Defaults to true, and then OnApplyTemplate shows the stored configuration before
            // fetching a new one.
            get { return (bool)GetValue(QuickModeProperty); }
            set { SetValue(QuickModeProperty, value); }
        }
        internal string OfflineCache
        {
            get
            {
                // The key includes country and app ID, e.g. country cn and app ID abc give
                // priveVo_OfflineCache_cn_abc, so after geocoding changes Country the property
                // reads and writes a different entry.
                object key = FileHelper.GetIsolatedStorageSettings("priveVo_OfflineCache_" + PriveVoConfig.Country + "_" + AppID);
                // A missing entry gives null, which callers test with IsNullOrEmpty.
                return key == null ? null : key.ToString();
            }

            set
            {
                FileHelper.SetIsolatedStorageSettings("priveVo_OfflineCache_" + PriveVoConfig.Country + "_" + AppID, value);
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 广告点击事件
        /// </summary>
        [Description("广告点击事件")]
        public event EventHandler<System.EventArgs> WelrovoClickEvent;
        /// <summary>
        /// 广告事件
        /// </summary>
        [Description("广告事件")]
        public event EventHandler<DescriptionEventArgs> WelrovoViewEvent;
        #endregion


        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        public PriveVoView()
        {
            // Fixed 480x72 size; the slide offsets in StoryBoardAD use the same 480 and 72.
            this.DefaultStyleKey = typeof(PriveVoView);
            this.Width = 480;
            this.Height = 72;
        }
        private AutoResetEvent auto = new AutoResetEvent(false);
        /// <summary>
        /// 重写
        /// </summary>
        public override void OnApplyTemplate()
        {
            // With no network or no AppID the method returns before reading template parts, so
            // _theCanvas stays null and nothing is requested.
            if (!NetWorkInformation.IsConnected || string.IsNullOrEmpty(AppID))
            {
                return;
            }
            var frame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null)
            {
                // Removing before adding keeps a single handler if the template is applied again.
                frame.GotFocus -= frame_GotFocus;
                frame.GotFocus += frame_GotFocus;
            }
            // Must be set before any ad starts, because AddControl, RemoveAd and StoryBoardAD use
            // it without a null check.
            _theCanvas = this.GetTemplateChild("theCanvas") as Canvas;
            base.OnApplyTemplate();

            try
            {
                if (QuickMode)
                {
                    // Queued on the dispatcher, so loading starts after OnApplyTemplate has
                    // returned.
                    Deployment.Current.Dispatcher.BeginInvoke(() => GetCacheShowAd());
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => GetINFO());
                }
            }
            catch (System.Exception)
            {
            }


        }

        /// <summary>
        /// 请求获取INFO随机域名
        /// </summary>
        /// <returns></returns>
        private string GetRandomUrl()
        {
            // After a successful fetch the full list is reloaded from PriveVoConfig.com; after a
            // failure the list left by earlier picks is reused.
            if (IsGetInfoSuccess)
            {
                com = PriveVoConfig.com;
            }
            var arr = com.Split(',');
            if (arr.Length == 0)
                return null;
            var r = new Random();
            int rIndex =
                r.Next(0, arr.Length - 1);
            // Fills urlConfig with the domain, AppID, version, the constant 1024, client and
            // country.
            string url = string.Format(PriveVoConfig.urlConfig, arr[rIndex],
                AppID, PriveVoConfig.Version, "1024", PriveVoConfig.Client, PriveVoConfig.Country);
            // Drops the picked domain and its trailing comma, e.g. a,b,c becomes b,c after picking
            // a, so a retry goes to another host.
            com = com.Replace(arr[rIndex] + ",", "");
            return url;
        }

        /// <summary>
        /// 网络请求获取Info
        /// </summary>
        private void GetINFO()
        {
            // Starts the configuration download; the result is handled in
            // webClient_DownloadStringCompleted, and any exception here goes to Responsefailure,
            // which may try another domain.
            try
            {
                string url = GetRandomUrl();
                // A readable cached configuration exists, so its timestamp goes to the server. An
                // answer of ["empty"] then means the cache is still current and it is kept as is.
                if (!string.IsNullOrEmpty(OfflineCache))
                {
                    GetDataModel();
                    if (_DataModel != null && _DataModel.extra != null)
                        url = url + "&timestamp=" + _DataModel.extra.timestamp;
                }
                var client = new WebClient();
                client.DownloadStringAsync(new Uri(url));
                client.DownloadStringCompleted -= webClient_DownloadStringCompleted;
                client.DownloadStringCompleted += webClient_DownloadStringCompleted;
            }
            catch (Exception)
            {
                Responsefailure();
            }
        }
        /// <summary>
        /// A result that contains &lt;html&gt; counts as a failure. Any other body except ["empty"]
        /// replaces OfflineCache before Responsesuccess parses it.
        /// </summary>
        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null && e.Result != null && !e.Result.Contains("<html>"))
                {
                    if (e.Result != null && e.Result != "[\"empty\"]")
                    {
                        OfflineCache = e.Result;
                    }
                    Responsesuccess();
                }
                else
                {
                    Responsefailure();
                }
            }
            catch (System.Exception)
            {
                Responsefailure();
            }
        }
        /// <summary>
        /// 获取Info返回正常
        /// </summary>
        private void Responsesuccess()
        {
            // Parses the stored cache. The timer starts only for the first configuration, and only
            // while no location is known; later successes only refresh _DataModel.
            try
            {
                IsGetInfoSuccess = true;
                if (!IsLocation_on)
                    getinfo = OfflineCache;
                GetDataModel();
                // rations is dereferenced here, so a model without rations throws and is handled
                // as a failure.
                if (_DataModel != null && _DataModel.rations.Count > 0)
                {
                    if (!IsLocation_on && !IsInitial)
                    {
                        SetTimer();
                    }
                    // With location off, the audience report goes out now; with it on, the
                    // location callbacks send it.
                    if (!extra.location_on)
                        AdAudience();
                }
                // Set even when the list has no rations, so Responsefailure stops retrying from
                // here on.
                IsInitial = true;
            }
            catch (System.Exception)
            {
                Responsefailure();
            }
        }

        /// <summary>
        /// 判断下载APP是否取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void frame_GotFocus(object sender, RoutedEventArgs e)
        {
            // Resumes rotation when the frame regains focus after a click, unless
            // Common.ADContentLoad(type) returns true.
            if (IsClickStatus && !Common.Common.ADContentLoad(type))
            {
                StartTimer();
            }
        }
        /// <summary>
        /// 获取离线文件中的广告信息
        /// </summary>
        private void GetOfflineFileShowAd()
        {
            // Reads the offline JSON for AppID and takes banner_cn when the country is cn (any
            // case) or banner_en for any other country.
            try
            {
                string txt = FileHelper.GetOffLineFile(AppID);
                if (!string.IsNullOrEmpty(txt))
                {
                    var model = Common.Common.GetJsonToModel<OfflineModel>(txt);
                    if (PriveVoConfig.Country.ToLower() == "cn")
                    {
                        if (!IsOffLineFile)
                        {
                            // On first use the section becomes the live model and the timer
                            // starts. On later calls, such as after a country change, only the
                            // cache is rewritten, and NetworkRefresh picks that up because getinfo
                            // then differs from OfflineCache.
                            _DataModel = model.banner_cn;
                            _tempDataModel = _DataModel;
                        }
                        else
                            _tempDataModel = model.banner_cn;
                    }
                    else
                    {
                        if (!IsOffLineFile)
                        {
                            _DataModel = model.banner_en;
                            _tempDataModel = _DataModel;
                        }
                        else
                            _tempDataModel = model.banner_en;
                    }
                    // Once serialized into OfflineCache, the offline data is read by GetDataModel
                    // and NetworkRefresh in the same way as a downloaded configuration.
                    OfflineCache = Common.Common.GetModelToJson<DataModel>(_tempDataModel);
                    IsInitial = true;
                    if (!IsOffLineFile)
                    {
                        IsOffLineFile = true;
                        SetTimer();
                        if (!extra.location_on)
                            AdAudience();
                    }

                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// 直接显示缓存广告
        /// </summary>
        private void GetCacheShowAd()
        {
            try
            {
                // With a stored configuration the ad starts at once. The download is still queued,
                // but IsInitial is already true, so its failures will not retry or fall back.
                if (!string.IsNullOrEmpty(OfflineCache))
                {
                    IsInitial = true;
                    getinfo = OfflineCache;
                    GetDataModel();
                    SetTimer();
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => GetINFO());
            }
            catch (System.Exception)
            {
                GetINFO();
            }

        }
        /// <summary>
        /// 获取Info返回异常
        /// </summary>
        private void Responsefailure()
        {
            try
            {
                // Only acts before the first configuration has been applied. When com is empty the
                // offline file is used; otherwise the fetch is marked failed so GetRandomUrl keeps
                // the reduced list.
                if (!IsInitial)
                {
                    if (com.Length == 0)
                    {
                        GetOfflineFileShowAd();
                    }
                    else
                    {
                        IsGetInfoSuccess = false;
                        GetINFO();
                    }
                }

            }
            catch (System.Exception)
            {
                Responsefailure();
            }
        }


        /// <summary>
        /// 初始化数据
        /// </summary>
        private void GetDataModel()
        {
            // Resets to an empty model first, so if parsing throws, _DataModel is an empty model
            // rather than null or the old one.
            _DataModel = new DataModel();
            try
            {
                if (IsLocation_on)
                {
                    // With location on, a null cache falls back to the last getinfo string.
                    _DataModel =
                       Common.Common.GetJsonToModel<DataModel>(OfflineCache == null ? getinfo : OfflineCache);
                }
                else
                {
                    // Keeps getinfo in step with the cache, so NetworkRefresh sees no change for a
                    // string that has just been parsed.
                    getinfo = OfflineCache;
                    _DataModel =
                       Common.Common.GetJsonToModel<DataModel>(getinfo);
                }
            }
            catch (Exception)
            {
                // A parse failure starts a new download.
                GetINFO();
            }

        }
        /// <summary>
        /// 设置timer
        /// </summary>
        private void SetTimer()
        {
            // Copies extra and rations from _DataModel, so the model must already be loaded.
            // Example: cycle_time 30 makes Seconds 30 and ticks every 30 s.
            extra = _DataModel.extra;
            rations = _DataModel.rations;
            priorityrations = new List<rationsModel>();
            // Detaching before attaching keeps a single Tick handler across repeated calls.
            timer.Tick -= OnTimerTick;
            timer.Tick += OnTimerTick;
            Seconds = _DataModel.extra.cycle_time;
            SettimerInterval(Seconds, true);
            //Location验证
            if (extra.location_on && !IsLocation_on)
            {
                GetLocation();
            }
            MyDebug.WriteLine("Started requesting advertising");
            // The first request goes out at once instead of waiting for the first tick.
            NetworkRefresh();
        }
        /// <summary>
        /// 间隔
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerTick(object sender, System.EventArgs e)
        {
            MyDebug.WriteLine("Started requesting advertising");
            NetworkRefresh();
        }
        /// <summary>
        /// 广告轮询
        /// </summary>
        private void Advertisingpriority()
        {
            // Used when extra.adf is not zero; AdsManager picks from the whole list, given
            // extra.adf.
            ration = AdsManager.Advertisingpriority(rations, extra.adf);
            CallsNetWorks();
        }
        /// <summary>
        /// 轮询
        /// </summary>
        private void NetworkRefresh()
        {
            // Builds the slide first so AdReplace can start it, then stops the timer with the
            // interval kept. AdReplace, CallsNetWorks or AdBlank restart it.
            StoryBoardAD();
            SettimerInterval(Seconds, false);
            // tempCountry fixes the country used in this cycle's tracking URLs, even if geocoding
            // changes Country meanwhile.
            PriveVoConfig.tempCountry = PriveVoConfig.Country;
            // A changed cache string means a new configuration: it is parsed, rations and extra
            // are replaced and AdsManager starts over.
            if (getinfo != OfflineCache)
            {
                getinfo = OfflineCache;
                GetDataModel();
                Improve_clickfree();
                rations = _DataModel.rations;
                extra = _DataModel.extra;
                AdsManager = new AdsManager();
            }
            // A non-zero adf selects priority picking; zero cycles through rations with
            // AdsManager.NetworkRefresh.
            if (extra.adf != 0)
            {
                Improve_clickfree();
                Advertisingpriority();
            }
            else
            {
                if (rations.Count != 0)
                {
                    ration = AdsManager.NetworkRefresh(ref rations);
                    CallsNetWorks();
                }
                else {
                    // An empty list clears both fields and removes the older view if there are
                    // two. The timer stays stopped, so rotation ends here.
                    ration = null;
                    rations = null;
                    RemoveAd(0);
                }
            }

        }
        /// <summary>
        /// 一键优化点击省流量
        /// </summary>
        private void Improve_clickfree()
        {
            // With improve_click on, the current ration is cleared.
            if (extra.improve_click)
            {
                ration = null;
            }
        }
        /// <summary>
        /// 展示优先级
        /// </summary>
        internal void PriorityRefresh(rationsModel model)
        {
            try
            {
                // Called with the ration that just failed. AdsManager returns the next one and
                // sets blanknum, and if there is a replacement the newer view (children[1]) is
                // removed first. Any exception falls back to a normal NetworkRefresh.
                prevration = model;
                ration = AdsManager.PriorityRefresh(rations, out blanknum);

                if (ration != null)
                    RemoveAd(1);
                CallsNetWorks();
            }
            catch (Exception)
            {
                NetworkRefresh();
            }

        }
        /// <summary>
        /// 调用
        /// </summary>
        private void CallsNetWorks()
        {
            // With a ration, AdsAdapter.GetAdResponse takes over, and type is copied first.
            // Without one, AdBlank runs only if a failed ration exists and every ration counted as
            // blank; otherwise the next try is in 2 seconds. Example: 3 rations, blanknum 3 and
            // prevration set lead to AdBlank.
            if (ration != null)
            {
                type = ration.type;
                AdsAdapter.GetAdResponse(this, ration);
            }
            else
            {
                if (prevration != null && rations.Count == blanknum) AdBlank(); else SettimerInterval(2, true);
            }
        }
        /// <summary>
        /// 添加控件
        /// </summary>
        /// <param name="ui"></param>
        internal void AddControl(UIElement ui)
        {
            _theCanvas.Children.Add(ui);
        }
        /// <summary>
        /// 移除控件
        /// </summary>
        /// <param name="ui"></param>
        internal void RemoveControl(UIElement ui)
        {
            _theCanvas.Children.Remove(ui);
        }
        /// <summary>
        /// 广告显示
        /// </summary>
        internal void AdReplace()
        {
            // Runs once a new view is ready: it starts the slide if enabled, drops the older view,
            // applies Showheight, reports the impression and resumes the timer. Custom network
            // types only raise the view event; other types also send the impression URL.
            if (extra.transition != 0)
                sb.Begin();
            RemoveAd(0);
            if (Showheight != 0)
                base.Height = Showheight;
            if (!Common.Common.CustomNetWork(type))
                AdImpression();
            else
                impressionevent();
            StartTimer();

        }

        /// <summary>
        /// 移除control
        /// </summary>
        /// <param name="type">0：移除第一个，1：移除第二个</param>
        private void RemoveAd(int type)
        {
            UIElementCollection children = _theCanvas.Children;
            // With one child or none, nothing is removed, so the only visible ad stays.
            if (children.Count > 1)
            {
                if (type > 0)
                {
                    children.Remove(children[1]);
                }
                else
                {
                    children.Remove(children[0]);
                }
            }
        }
        /// <summary>
        /// 启动timer
        /// </summary>
        internal void StartTimer()
        {
            // After a click, improve_click retries in 2 seconds; otherwise the cooldown since the
            // click still applies. Example: Seconds 30 and a return after 12.7 s give (int)12 and
            // an 18 s interval; after 40 s a new ad is requested at once and clickTime is reset.
            if (IsClickStatus)
            {
                IsClickStatus = false;
                if (extra.improve_click)
                {
                    SettimerInterval(2, true);
                }
                else
                {
                    var span = DateTime.Now - clickTime;
                    if (span.TotalSeconds > Seconds)
                    {
                        clickTime = DateTime.Now;
                        NetworkRefresh();
                    }
                    else
                    {
                        SettimerInterval(Seconds - (int)span.TotalSeconds, true);
                    }
                }
            }
            else
                timer.Start();
        }
        /// <summary>
        /// 停止timer
        /// </summary>
        internal void StopTimer()
        {
            timer.Stop();
        }
        /// <summary>
        /// 设置启动间隔
        /// </summary>
        /// <param name="seconds"></param>
        /// <param name="enable"></param>
        internal void SettimerInterval(int seconds, bool enable)
        {
            // Stopping first makes the new interval count from now; when enable is false the timer
            // stays stopped.
            timer.Stop();
            timer.Interval = new TimeSpan(0, 0, seconds);
            if (enable)
                timer.Start();
        }
        #region 获取位置信息
        /// <summary>
        /// 获取位置信息
        /// </summary>
        private void GetLocation()
        {
            try
            {
                // Queued on the dispatcher, so the watcher is created on the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(() => StartLocationService());
            }
            catch (System.Exception)
            {
            }

        }
        /// <summary>
        /// 获取位置信息
        /// </summary>
        private void StartLocationService()
        {
            watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High);
            // PositionChanged fires only after a move of at least 20 metres.
            watcher.MovementThreshold = 20;
            watcher.PositionChanged += watcher_PositionChanged;
            watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);
            if (watcher.Status != GeoPositionStatus.Ready)
            {
                StopTimer();
                watcher.Start();
            }
        }

        /// <summary>
        /// The first status change of any kind sets IsLocation_on, and the audience report is sent
        /// from here only if that first status is Ready.
        /// </summary>
        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            if (watcher.Status == GeoPositionStatus.Ready && !IsLocation_on)
            {
                AdAudience();
            }
            IsLocation_on = true;
        }

        void watcher_PositionChanged(object sender,
        GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            MyPositionChanged(e);
        }

        /// <summary>
        /// Stores the coordinates, requests reverse geocoding and stops the watcher after the first
        /// known position; an unknown location leaves everything unchanged.
        /// </summary>
        private void MyPositionChanged
        (GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            GeoPosition<GeoCoordinate> position = e.Position;
            double nLatitude = 35.05148;
            double nLongitude = 114.51181;
            if (!position.Location.IsUnknown)
            {
                nLatitude = position.Location.Latitude;
                nLongitude = position.Location.Longitude;
                PriveVoConfig.Latitude = nLatitude.ToString();
                PriveVoConfig.Longitude = nLongitude.ToString();
                string url = string.Format(PriveVoConfig.urlGeocode, nLatitude.ToString(), nLongitude.ToString());
                var client = new WebClient();
                client.DownloadStringAsync(new Uri(url));
                client.DownloadStringCompleted -= Location_DownloadStringCompleted;
                client.DownloadStringCompleted += Location_DownloadStringCompleted;
                watcher.Stop();
            }

        }
        /// <summary>
        /// Reads a geocoding reply with status, results and address_components. Only results whose
        /// first type is locality are used, and each component is matched by its first type.
        /// </summary>
        private void Location_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null && e.Result != null)
            {
                if (e.Result != null)
                {
                    string json = e.Result.Replace("\n", "").Trim();
                    _GoogleGpsResult = new GoogleGpsResult();
                    _GoogleGpsResult = Common.Common.GetJsonToModel<GoogleGpsResult>(json);
                    if (_GoogleGpsResult.status == "OK")
                    {
                        foreach (resultsModel info in _GoogleGpsResult.results)
                        {
                            if (info.types[0].ToLower() == "locality")
                            {
                                foreach (address_componentsModel model in info.address_components)
                                {
                                    if (model.types[0].ToLower() == "administrative_area_level_1")
                                    {
                                        PriveVoConfig.Province = model.long_name;
                                    }
                                    if (model.types[0].ToLower() == "locality")
                                    {
                                        PriveVoConfig.City = model.long_name;
                                    }
                                    if (model.types[0].ToLower() == "country")
                                    {
                                        // A new country code changes the OfflineCache key, so a
                                        // configuration for it is loaded: from the offline file
                                        // when that is in use, otherwise by a new download from
                                        // the full domain list.
                                        if (model.short_name != PriveVoConfig.Country)
                                        {
                                            PriveVoConfig.Country = model.short_name;
                                            //使用离线文件时根据定位信息显示相关的广告
                                            if (IsOffLineFile)
                                            {
                                                GetOfflineFileShowAd();
                                            }
                                            //否则根据定位信息重新获取广告配置
                                            else
                                            {
                                                IsGetInfoSuccess = true;
                                                Deployment.Current.Dispatcher.BeginInvoke(() => GetINFO());
                                            }
                                        }
                                        // Stops scanning this result after the country, so a
                                        // province or city listed after it is not read.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            // Runs even when the lookup failed. The one-time guard in AdAudience stops duplicates.
            if (IsLocation_on)
                AdAudience();
        }
        #endregion

        /// <summary>
        /// 请求
        /// </summary>
        internal void AdRequest()
        {
            try
            {
                // Logs a request for the current ration, which must be set; the tick count makes
                // each URL unique, and the response is not read.
                request = string.Format(PriveVoConfig.urlRequest, AppID, ration.nid, ration.type, DeviceInformation.GetDeviceID, PriveVoConfig.Client, ((int)AdType).ToString(),
                PriveVoConfig.tempCountry) + "&random=" + DateTime.Now.Ticks.ToString();
                var web = new WebClient();
                web.DownloadStringAsync(new Uri(request));
            }
            catch (System.Exception)
            {
                AdRequest();
            }
        }
        /// <summary>
        /// 点击
        /// </summary>
        internal void AdClick()
        {
            try
            {
                var web = new WebClient();
                string url;
                // Pauses rotation and records the click time for the cooldown in StartTimer.
                StopTimer();
                IsClickStatus = true;
                clickTime = DateTime.Now;
                // Custom network types use exclick, and some of them also send an MD5 hash of
                // country, AppID, nid, both type values and device ID in header c. Other types use
                // urlClick.
                if (Common.Common.CustomNetWork(type))
                {
                    if (Common.Common.ClickNetWork(type))
                        web.Headers["c"] = MD5Core.GetHashString(PriveVoConfig.tempCountry + AppID + ration.nid + type + ration.type + DeviceInformation.GetDeviceID + "YOUR_CLICK_SIGN_KEY");
                    url = exclick + "&random=" + DateTime.Now.Ticks.ToString();
                }
                else
                {
                    url = string.Format(PriveVoConfig.urlClick, AppID, PriveVoConfig.Version, ration.nid, ration.type, DeviceInformation.GetDeviceID, PriveVoConfig.Client, ((int)AdType).ToString(),
                PriveVoConfig.tempCountry) + "&random=" + DateTime.Now.Ticks.ToString();
                }
                MyDebug.WriteLine("Click on the ads");
                web.DownloadStringAsync(new Uri(url));
                // The click event is raised once the request has started, not when it completes.
                if (WelrovoClickEvent != null)
                    WelrovoClickEvent(this, new System.EventArgs());
            }
            catch (System.Exception)
            {
                AdClick();
            }
        }
        /// <summary>
        /// 展示
        /// </summary>
        private void AdImpression()
        {
            try
            {
                // Uses the same fields as AdRequest; the view event is raised right after the
                // request starts.
                string impression = string.Format(PriveVoConfig.urlImpression, AppID, ration.nid, ration.type, DeviceInformation.GetDeviceID,
               PriveVoConfig.Client, ((int)AdType).ToString(), PriveVoConfig.tempCountry) + "&random=" + DateTime.Now.Ticks.ToString();
                var web = new WebClient();
                web.DownloadStringAsync(new Uri(impression));
                impressionevent();
            }
            catch (System.Exception)
            {
                AdImpression();
            }
        }

        /// <summary>
        /// 展示
        /// </summary>
        internal void impressionevent()
        {
            MyDebug.WriteLine("Impression advertising");
            if (WelrovoViewEvent != null)
                WelrovoViewEvent(this, new DescriptionEventArgs(AdType, DescriptionEventArgs.AdStatus.ADSUCCEED));
        }
        /// <summary>
        /// 广告请求失败
        /// </summary>
        private void AdBlank()
        {
            try
            {
                string mNid = null;
                // For the WelrovoAd, RecommendAd and ExchangeAd types a non-null nid wins over
                // prevration.nid; prevration must not be null, which CallsNetWorks checks before
                // calling.
                if (nid != null && (type == (int)PriveVoNetwork.WelrovoAd || type == (int)PriveVoNetwork.RecommendAd || type == (int)PriveVoNetwork.ExchangeAd))
                    mNid = nid;
                else
                    mNid = prevration.nid;
                string url = string.Format(PriveVoConfig.urlNull, AppID, mNid, prevration.type, DeviceInformation.GetDeviceID, PriveVoConfig.Client,
                ((int)AdType).ToString(), PriveVoConfig.tempCountry) + "&random=" + DateTime.Now.Ticks.ToString();
                var web = new WebClient();
                web.DownloadStringAsync(new Uri(url));
                if (WelrovoViewEvent != null)
                    WelrovoViewEvent(this, new DescriptionEventArgs(AdType, DescriptionEventArgs.AdStatus.ADFAILURE));
                // Retries rotation after 2 seconds.
                SettimerInterval(2, true);
            }
            catch (Exception)
            {
                AdBlank();
            }

        }

        /// <summary>
        /// 主动发起视觉接口请求
        /// </summary>
        private void AdAudience()
        {
            try
            {
                if (!IsAudience)
                {
                    // Sends device, carrier, AdsManager width x height, memory, country,
                    // province,city and longitude,latitude; before geocoding finishes these hold
                    // whatever PriveVoConfig already has.
                    string url = string.Format(PriveVoConfig.urlAudience, AppID, DeviceInformation.GetDeviceID, PriveVoConfig.SDKVersion,
               PriveVoConfig.UserVersion + "", PriveVoConfig.NetWorkType, HttpUtility.UrlEncode(NetWorkInformation.MobileOperator),
                HttpUtility.UrlEncode(DeviceInformation.Manufacturer), HttpUtility.UrlEncode(DeviceInformation.Name), AdsManager.ActualWidth + "x" + AdsManager.ActualHeight, "", "",
                DeviceInformation.TotalMemory, PriveVoConfig.Country.ToLower(), PriveVoConfig.Province + "," + PriveVoConfig.City, PriveVoConfig.Longitude + "," + PriveVoConfig.Latitude);
                    var web = new WebClient();
                    web.DownloadStringAsync(new Uri(url));
                    IsAudience = true;
                }
            }
            catch (System.Exception)
            {
                AdAudience();
            }
        }

        /// <summary>
        /// web请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="key"></param>
        private void SendServerCall(string url, string key)
        {
            // Sends a GET with key in the mogostat header; the response is ignored.
            var web = new WebClient();
            web.Headers["mogostat"] = key;
            web.DownloadStringAsync(new Uri(url));
        }

        /// <summary>
        /// 动画
        /// </summary>
        private void StoryBoardAD()
        {
            try
            {
                // A new TranslateTransform at 0,0 clears any offset left by the previous slide,
                // and the storyboard targets this new transform.
                TranslateTransform trans = new TranslateTransform();
                trans.X = 0;
                trans.Y = 0;
                _theCanvas.RenderTransform = trans;
                // A transition of 8 or more picks a random slide: 3, 4, 5 or 6.
                int transitiontype = extra.transition;
                if (transitiontype == 8 || transitiontype > 8)
                {
                    Random r = new Random();
                    transitiontype =
                    r.Next(3, 7);
                }
                if (transitiontype != 0)
                {
                    // Each slide lasts 0.7 s and ends at offset 0. Example: transition 5 starts
                    // the canvas at X -480, one control width to the left.
                    duration = new Duration(TimeSpan.FromSeconds(.7));
                    remove = new DoubleAnimation();
                    remove.Duration = duration;
                    sb = new Storyboard();
                    switch (transitiontype)
                    {
                        // Starts 72 px, one control height, lower and moves up.
                        case 3://上

                            sb.SetValue(FrameworkElement.NameProperty, "up");
                            remove.From = 72;
                            remove.To = 0;
                            Storyboard.SetTargetProperty(remove, new PropertyPath("Y"));
                            break;
                        case 4://下
                            sb.SetValue(FrameworkElement.NameProperty, "down");
                            remove.From = -72;
                            remove.To = 0;
                            Storyboard.SetTargetProperty(remove, new PropertyPath("Y"));
                            break;
                        case 5://左
                            sb.SetValue(FrameworkElement.NameProperty, "left");
                            remove.From = -480;
                            remove.To = 0;
                            Storyboard.SetTargetProperty(remove, new PropertyPath("X"));
                            break;
                        case 6://右
                            sb.SetValue(FrameworkElement.NameProperty, "right");
                            remove.From = 480;
                            remove.To = 0;
                            Storyboard.SetTargetProperty(remove, new PropertyPath("X"));
                            break;
                    }

                    Storyboard.SetTarget(remove, _theCanvas.RenderTransform);
                    sb.Children.Add(remove);
                    // Stored in the canvas resources under one key, replacing the previous
                    // storyboard.
                    if (_theCanvas.Resources.Contains("ADAnimation"))
                        _theCanvas.Resources.Remove("ADAnimation");
                    _theCanvas.Resources.Add("ADAnimation", sb);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
