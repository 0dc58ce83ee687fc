/*
 * Runs the SDK's network workflow over shared static state. WorkFlowStart brings the SDK online:
 * InitializeOnline serializes a RequestOnline object, EnDnManager encrypts it, RequestStart posts
 * it to the "online" path, and OnlineCompleted reads the decrypted reply. A successful reply may
 * chain an "ads" request, whose reply GetAdListCompleted loads the first ad's banner page into
 * WBBanner. Once that page loads, the display is reported to "banner/show" and handled by
 * ShowBannerCompleted. CalnoNo_NextAD requests further ads at most once per 15 seconds. Failures
 * are retried on a timer from a shrinking list of delays, and cases that give up raise SDKExit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Prironor.calnoNo.WindowsPhone.Tools.JSInterActions;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public sealed class RequestController
    {

        #region 属性

        /// <summary>
        /// This is the time of the last ad request, and CalnoNo_NextAD uses it for its 15-second
        /// gate. It stays null until the first ad request or the first CalnoNo_NextAD call.
        /// </summary>
        private static DateTime? PreviousRequest = null;         // 每次请求的最大时间差.
        /// <summary>
        /// Retry delays in seconds, consumed from the front and never refilled. WorkFlowStart uses
        /// up the 1 without starting the timer, so the retries ReTryOnline schedules wait 30, 60,
        /// 90 and 120 seconds; a fifth failure finds the list empty and exits the SDK.
        /// </summary>
        private static List<int> ReTryInterval = new List<int> { 1, 30, 60, 90, 120 };  // 重传的时间间隔
        /// <summary>
        /// A single shared timer; ReTryOnlineTimer_Tick stops it after its first tick, so each
        /// start yields one retry.
        /// </summary>
        private static DispatcherTimer ReTryOnlineTimer = new DispatcherTimer();         // 上线的重传计时器.

        /// <summary>
        /// Online_Begin and Online_Finished make WorkFlowStart return early. OnlineCompleted sets
        /// Finished on success and sets Disabled again on code 5 or an unknown code; the ad and
        /// banner handlers do the same when the session has expired.
        /// </summary>
        public static OnlineState IsOnline = OnlineState.Online_Disabled;               // 上线状态.
        public static GPSState GPS = GPSState.GPS_ON;                                  // GPS的状态.
        /// <summary>
        /// Holds the ID of the first ad entry, set only once its banner page has finished loading;
        /// LoadAdAction navigates with it and the banner/show report carries it.
        /// </summary>
        public static string CurrentADID = string.Empty;                                 // 当前的广告ID.
        /// <summary>
        /// It becomes true when the page loads, navigation fails or no ad is filled, and
        /// CalnoNo_NextAD sets it back to false.
        /// </summary>
        public static bool RequestCompleted = false;                                     // 是否已经拿到广告.
        /// <summary>
        /// Resource host taken from the HN field of the latest online reply.
        /// </summary>
        static string _ResourceHost = string.Empty;                                    // 资源URL.
        /// <summary>
        /// Full banner page address: the ad reply's HN followed by the first entry's BU; WBBanner
        /// navigates to it.
        /// </summary>
        static string _CurrentBannerUri = string.Empty;                                  // 当前的Banner的URL.
        /// <summary>
        /// Ad address: the ad reply's HN followed by the first entry's ActionURL.ADDR.
        /// </summary>
        public static string _CurrentADUri = string.Empty;                                   // 当前的广告URL.
        /// <summary>
        /// Host prefix from the HN field of the latest ad reply, used to build both addresses
        /// above.
        /// </summary>
        static string _BannerHost = string.Empty;                                      // Banner请求地址.
        #endregion


        #region 【通信流程】

        /// <summary>
        /// 开始通信流程.
        /// </summary>
        public static void WorkFlowStart()
        {
             // ISNetwork is not a plain check: when offline it also logs, raises the network error
             // and raises SDKExit before this returns.
             if (!ISNetwork())
                 return;
            // 判断是否需要上线.
            switch (IsOnline)
            {
                // An online attempt already in progress or finished ends the call here, which also
                // skips the retry-timer setup.
                case OnlineState.Online_Begin:
                case OnlineState.Online_Finished:
                    return;
                // Disabled, the initial state, starts the online request; the retry timer is then
                // prepared below.
                case OnlineState.Online_Disabled:
                    // 上线.
                    InitializeOnline();
                    break;
            }

            // 上线失败的重试计时器.
            ReTryOnlineTimer.Tick -= new EventHandler(ReTryOnlineTimer_Tick);
            // Removing the handler just before adding it keeps repeated calls from attaching it
            // twice; removing a handler that is not attached does nothing.
            ReTryOnlineTimer.Tick += new EventHandler(ReTryOnlineTimer_Tick);
            // Takes the first delay (1 second) and drops it, but does not start the timer; only
            // ReTryOnline starts it, using the next delay in the list.
            if (ReTryInterval.Count > 0)
            {
                ReTryOnlineTimer.Interval = TimeSpan.FromSeconds(ReTryInterval[0]);
                ReTryInterval.RemoveAt(0);
            }
        }

        /// <summary>
        /// 【重新上线】
        /// </summary>
        /// <param name="sender">ReTryOnlineTimer</param>
        /// <param name="e">Nothing</param>
        private static void ReTryOnlineTimer_Tick(object sender, EventArgs e)
        {
            // Retries going online, then stops the timer so that it fires once; another retry
            // needs another ReTryOnline call.
            InitializeOnline();
            ReTryOnlineTimer.Stop();
        }

        /// <summary>
        /// 【重新上线】
        /// </summary>
        /// <param name="_msg"></param>
        public static void ReTryOnline(object _msg)
        {
            // When offline, no retry is scheduled, because ISNetwork has already raised the exit
            // notification.
            if (!ISNetwork())
                return;


            // Example: after WorkFlowStart has taken the 1, the first failure schedules
            // InitializeOnline in 30 seconds and leaves 60, 90 and 120 for later failures.
            if (ReTryInterval.Count > 0)
            {
                ReTryOnlineTimer.Interval = TimeSpan.FromSeconds(ReTryInterval[0]);
                ReTryOnlineTimer.Start();

                // 去掉重传时间间隔元素.
                ReTryInterval.RemoveAt(0);
            }
            else
            {
                // With the delays used up the SDK gives up and raises SDKExit; the list is never
                // refilled, so every later failure also ends here.
                LogTools.Log("暂时无法链接网络.请检查您的网络设置.");
                NotificationSDKExit();
            }
        }

        /// <summary>
        /// 【综合条件判断是否连接网络.】
        /// </summary>
        /// <returns></returns>
        /// <remark>[判断网络状态.]</remark>
        private static bool ISNetwork()
        {

            // Each step of the workflow calls this first, so every call made while offline raises
            // the network error and SDKExit again.
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                LogTools.Log("暂时无法链接网络.请检查您的网络设置.");
                CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorNetworkError);
                NotificationSDKExit();
                return false;
            }
            return true;
        }


        #endregion

        #region 【获取广告流程】

        /// <summary>
        /// 【上线】
        /// </summary>
        static void InitializeOnline()
        {
            if (!ISNetwork())
                return;

            // A null or empty AppID stops the SDK here: it logs, raises SDKExit and returns
            // without sending anything or scheduling a retry. Otherwise the full RequestOnline is
            // built, with AppName passed both as the package name and as the app name. It is
            // serialized to JSON and handed to EnDnManager.Encrypt together with RequestStart, the
            // "online" path and OnlineCompleted as the reply handler.
            if (string.IsNullOrEmpty(RequestDataController.AppID))
            {
                LogTools.Log("您的AppCode设置错误.");
                NotificationSDKExit();
                return;
            }
            else
            {
                // 上线.
                RequestOnline _RequestOnlineObj = new RequestOnline(
                                            RequestDataController.AppID,
                                            DeviceDataController.DeviceID,
                                            DeviceDataController.SDKVersion,
                                            DeviceDataController.SDKState,
                                            DeviceDataController.FileVersion,
                                            DeviceDataController.Channel,
                                            "MA",
                                            DeviceDataController.AppName,
                                            "AS",
                                            DeviceDataController.ScreenWidth,
                                            DeviceDataController.ScreenHeight,
                                            DeviceDataController.AppName,
                                            DeviceDataController.AppVersion,
                                            DeviceDataController.DeviceName,
                                            DeviceDataController.Manufacturer,
                                            DeviceDataController.Operators,
                                            DeviceDataController.SystemName,
                                            DeviceDataController.SystemVersion,
                                            DeviceDataController.PhoneNumber
                                            );

                // 序列化请求的上线对象.
                string _RequestOnlineStr = JsonTools.Serialization<RequestOnline>(_RequestOnlineObj);


                // 请求发送开始.
                EnDnManager.Encrypt(_RequestOnlineStr, RequestStart, OnlineCompleted, "online");
            }
           
        }

        /// <summary>
        /// 【请求的开始位置】
        /// </summary>
        /// <remark>[加密工具已经用静态，防止加密静态过程中的冲突.]
        ///同时加密过程本身就是线程安全的,后来了的线程会等待前面的线程加密完成.
        ///</remark>
        public static void RequestStart(string EnDnStr, Action<string> _action, string requesturi)
        {
            // Takes the encrypted text, the handler meant to receive the decrypted reply, and a
            // path resolved relative to ConstDataController.BaseUri.
            if (!ISNetwork())
                return;

            // A new client is created for each request, so concurrent requests each keep their own
            // completion handler.
            MtRequestClient _requestClient = new MtRequestClient();


            // The encrypted text is sent as the value of a single field named data.
            object[] objectArray = { "data", EnDnStr };
            _requestClient.SetData(objectArray);

            // GETPOST.
            DownloadStringCompletedHandler _downloadHandler = null;
            // The handler is held in a variable so it can unsubscribe itself first and run only
            // once for this client.
            _requestClient.DownloadStringCompleted += _downloadHandler = (obj, e) =>
            {
                _requestClient.DownloadStringCompleted -= _downloadHandler;
                if (e.Error != null)
                {
                    // A transport error on any path, including ads and banner/show, goes to
                    // ReTryOnline. That consumes a delay and later runs the online step again
                    // rather than repeating the failed request.
                    RequestController.ReTryOnline(e.Error);
                }
                else
                {
                    // An empty reply body ends here, with no handler call, no retry and no error
                    // event.
                    if (!string.IsNullOrEmpty(e.Result))
                    {
                        // 【开始解密日志对象】
                        EnDnManager.Decrypt(e.Result, _action);
                    }
                }
            };
            _requestClient.DownloadStringAsync(new Uri(ConstDataController.BaseUri, requesturi));
        }

        /// <summary>
        /// 上线成功.
        /// </summary>
        /// <remark>[上线成功的处理]
        ///①如果上线的返回码不是成功,则在可重试的次数内重新开始上线计时过程.
        ///② 如果返回成功,且步骤为在线广告,则执行AdRequest.
        ///</remark>
        static void OnlineCompleted(string onlineJson)
        {
            // 反序列化返回的上线对象.
            ResponseOnline _responseOnline = JsonTools.DeSerialize<ResponseOnline>(onlineJson);

            // Stored before the reply code is checked, so a failed reply also replaces the
            // resource host.
            _ResourceHost = _responseOnline.HN;


            // RList is read only to decide whether the FV value is saved.
            RL rl = _responseOnline.RList; // 应该存在
            // Example: CF "1" with STEP "1" marks the SDK online and sends the first ad request.
            // CF "1" with any other STEP marks it online and leaves ad requests to CalnoNo_NextAD.
            switch (_responseOnline.CF)
            {
                case "1": //成功.
                    LogTools.Log("上线成功.");
                    // Finished makes later WorkFlowStart calls return without going online again.
                    IsOnline = OnlineState.Online_Finished;

                    // 启动GPS更新计时器.
                    RequestDataController.GPSRefreshInterval_Start();

                    if (rl != null)
                    {
                        // The returned FV is saved in isolated storage under the key FV.
                        IsolatedStorageTools.SetIsolatedSetting<string>("FV", _responseOnline.FV);
                    }
                    // 判断是否为在线广告.
                    if (_responseOnline.STEP.Equals("1"))
                    {
                        // 开启广告请求的步骤.
                        string adRequestStr = string.Empty;

                        // 包装下一步的请求对象.
                        RequestAD _requestAdObj = new RequestAD();
                        // 序列化请求的上线对象.
                        adRequestStr = JsonTools.Serialization<RequestAD>(_requestAdObj);
                        // Setting this here makes CalnoNo_NextAD's 15-second gate count from this
                        // first ad request.
                        PreviousRequest = DateTime.Now;
                        // Follows the same encrypt, send and decrypt chain as going online, using
                        // the path ads with GetAdListCompleted receiving the reply.
                        EnDnManager.Encrypt(adRequestStr, RequestStart, GetAdListCompleted, "ads");
                    }
                    break;
                // A rejected AppCode raises SDKExit before the error event and leaves IsOnline as
                // it was, so no retry follows.
                case "3":
                    LogTools.Log("您的AppCode设置错误.");
                    NotificationSDKExit();
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorInvalidRequest);
                    break;
                // A parameter problem only raises the error; the state is unchanged and nothing is
                // retried.
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                // Code 5 resets the state to Disabled and exits the SDK without a retry.
                case "5":
                    IsOnline = OnlineState.Online_Disabled;
                    LogTools.Log("您的位置目前不在国内.您可以切换Admob继续使用广告服务.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorIPIllegal);
                    // 不用刷新.退出SDK.
                    NotificationSDKExit();
                    break;
                // Any other code resets the state and schedules a retry with the next delay, or
                // exits when no delay is left.
                default:
                    IsOnline = OnlineState.Online_Disabled;
                    ReTryOnline(_responseOnline.MSG);
                    break;
            }
        }

        /// <summary>
        /// 【开始收集广告请求】
        /// </summary>
        /// <param name="responseADJson">广告请求返回的Json</param>
        /// <remarks>
        /// 【广告请求失败的处理】
        /// ①返回码为2,则认为Session ID 过期了.重新上线.
        /// ②返回码为4,则认为参数有问题,上报错误.
        /// ③返回码正确,但没有广告,上报无广告填充.
        /// 【广告请求成功的处理】
        /// ④拿到返回的JSON,开始加载Banner.
        /// </remarks>
        static void GetAdListCompleted(string responseADJson)
        {
            // 缓存显示Banner的Json数据包
            string _showBannerJson = string.Empty;

            // 拿到ADID,ADURL.
            ResponseAD _ResponseAdList = JsonTools.DeSerialize<ResponseAD>(responseADJson);
            // Taken from every ad reply, whatever its code, and used as the prefix for the banner
            // and ad addresses.
            _BannerHost = _ResponseAdList.HN;
            // Stays a new, blank entry when the reply's IDList is empty; only the first entry is
            // ever used.
            IDL _ADFirst = new IDL();
            switch (_ResponseAdList.CF)
            {
                case "1": //处理正确.               
                    // Only a success reply with STEP "2" is handled; any other STEP loads nothing
                    // and leaves RequestCompleted unchanged.
                    if (_ResponseAdList.STEP.Equals("2"))
                    {
                        // Counts each accepted ad reply, before it is known whether an ad is
                        // present.
                        LogTools.BannerRequestCount++;

                        // The checks below search the raw reply text for BU, ID and AA rather than
                        // reading fields of the parsed entry. A BU match also sets
                        // ConstDataController.CurrentBannerUri.
                        if (_ResponseAdList.IDList.Length > 0)
                            _ADFirst = _ResponseAdList.IDList[0];
                        // Banner 资源.
                        if (responseADJson.Contains("BU")) _CurrentBannerUri = ConstDataController.CurrentBannerUri = _BannerHost + _ADFirst.BU;

                        // 广告ID和广告Uri.必须存在这2个参数.
                        if (responseADJson.Contains("ID") && responseADJson.Contains("AA"))
                        {
                            // The ad address is built before loading, while the ad ID is taken
                            // only once the page has loaded.
                            _CurrentADUri = _BannerHost + _ADFirst.ActionURL.ADDR;
                            LogTools.Log("取得一条新的广告.");
                            // Raised as soon as an ad is found, before its banner page has loaded.
                            CalnoNoEventHandlers.CalnoNoNow();
                            LoadCompletedEventHandler _tempLoadHandler = null;
                            // A one-shot handler: detaching itself first keeps a later page load
                            // in the same control from rerunning this ad's reporting.
                            ConstDataController.WBBanner.LoadCompleted += _tempLoadHandler = (oo, ee) =>
                            {
                                ConstDataController.WBBanner.LoadCompleted -= _tempLoadHandler;
                                RequestCompleted = true;
                                CurrentADID = _ADFirst.ID;
                                // ConstDataController's own ad ID copy is cleared here, while this
                                // class's copy is set.
                                ConstDataController.CurrentADID = string.Empty;
                                //上报.
                                CalnoNoEventHandlers.LoadCompleted();



                                // 构造显示Banner的请求对象.
                                RequestBannerShow _bannerShowObj = new RequestBannerShow(CurrentADID);
                                _showBannerJson = JsonTools.Serialization<RequestBannerShow>(_bannerShowObj);
                                // The display is reported only after the page has loaded, and the
                                // reply goes to ShowBannerCompleted.
                                EnDnManager.Encrypt(_showBannerJson, RequestStart, ShowBannerCompleted, "banner/show");


                                // [显示的时候才开始计算时间.]
                                ConstDataController.GetBorder();
                            };

                            NavigationFailedEventHandler _tempFailed = null;
                            // On a failed navigation both one-shot handlers are removed, so the
                            // load handler cannot fire later for this ad; the request is still
                            // marked complete and the banner is hidden.
                            ConstDataController.WBBanner.NavigationFailed += _tempFailed = (failedo, failede) =>
                            {
                                // 去掉本次事件注册.
                                ConstDataController.WBBanner.NavigationFailed -= _tempFailed;
                                ConstDataController.WBBanner.LoadCompleted -= _tempLoadHandler;
                                RequestCompleted = true;
                                ConstDataController.WBBanner.Visibility = Visibility.Collapsed;
                                JSInterActions.JSInterActionManager.DisposeResource();
                            };

                            // Resources from the previous banner's script interaction are disposed
                            // first, and both handlers are attached before Navigate so that
                            // neither event is missed.
                            JSInterActions.JSInterActionManager.DisposeResource();
                            // 开始加载资源Html文件.开始倒计时.
                            ConstDataController.WBBanner.Navigate(new Uri(_CurrentBannerUri, UriKind.RelativeOrAbsolute));

                        }
                        else
                        {
                            // A reply without ID and AA counts as no fill: the request is marked
                            // complete and the NoAdFill error is raised.
                            LogTools.Log("暂时没有广告.");
                            RequestCompleted = true;
                            CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorNoAdFill);
                        }
                    }
                    break;
                // Code 2 means the session expired: the state is reset and a retry is scheduled,
                // so the next online attempt waits for the next delay.
                case "2":
                    IsOnline = OnlineState.Online_Disabled;
                    ReTryOnline(_ResponseAdList.MSG);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                // Unknown codes are ignored, which leaves RequestCompleted as it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// 【显示Banner的回调】
        /// </summary>
        /// <param name="bannerShowJson">序列化的上报对象.返回的包.</param>
        /// <remark>[显示Banner的回调]
        /// ①返回码为2,则认为Session ID 过期了.重新上线.
        /// </remark>
        static void ShowBannerCompleted(string bannerShowJson)
        {
            // [显示的时候才开始计算时间.]
            ConstDataController.GetBorder();

            ResponseData resListBannerShow = JsonTools.DeSerialize<ResponseData>(bannerShowJson);
            switch (resListBannerShow.CF)
            {
                case "1":
                    // Only STEP "3" counts as a shown banner.
                    if (resListBannerShow.STEP.Equals("3"))
                    {
                        LogTools.BannerShowCount++;
                    }
                    break;
                // A session expiry after showing is handled as in GetAdListCompleted: the state is
                // reset to Disabled and a retry is scheduled.
                case "2":
                    IsOnline = OnlineState.Online_Disabled;
                    ReTryOnline(resListBannerShow.MSG);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 【下一次广告】

        /// <summary>
        /// 下一次广告
        /// </summary>
        public static bool CalnoNo_NextAD()
        {
            // An offline call returns false before touching the timing state.
            if (!ISNetwork())
                return false;

            // 请求计时任务.
            if (PreviousRequest == null)
            {
                // The first call made before any ad request only starts the clock and returns
                // false; a request needs another call at least 15 seconds later.
                PreviousRequest = DateTime.Now;
                return false;
            }

            // 请求间隔时间最少为15秒.
            if ((DateTime.Now - PreviousRequest.Value).TotalSeconds >= 15)
            {
                PreviousRequest = DateTime.Now;

                // 开启广告请求的步骤.
                string adRequestStr = string.Empty;

                // 包装下一步的请求对象.
                RequestAD _requestAdObj = new RequestAD();
                // 序列化请求的上线对象.
                adRequestStr = JsonTools.Serialization<RequestAD>(_requestAdObj);

                // 准备请求.
                RequestCompleted = false;

                // RequestCompleted, cleared just above, is set again by the load, failure or
                // no-fill paths in GetAdListCompleted. True means only that the request was
                // started, not that an ad arrived, and IsOnline is not checked here.
                EnDnManager.Encrypt(adRequestStr, RequestStart, GetAdListCompleted, "ads");
                return true;
            }
            else
            {
                LogTools.Log("对不起，广告刷新过快，请稍后再尝试.");
                return false;
            }
        }

        #endregion

        #region 【资源文件通知】

        /// <summary>
        /// 资源完成的通知事件.订阅和退订是线程安全的.
        /// </summary>
        public static event EventHandler<ResourceEventArgs> ResourceCompleted;

        /// <summary>
        /// 事件通知方法
        /// </summary>
        private static void NotificationResource(BitmapImage bitmap, string flag)
        {
            // The event is raised only when subscribers exist, and always with a null sender.
            if (ResourceCompleted != null)
            {
                ResourceCompleted(null, new ResourceEventArgs(bitmap, flag));
            }
        }

        #endregion

        #region SDKExit

        /// <summary>
        /// 通知的模式.
        /// 
        /// [加入订阅列表的方法]
        ///    SDK退出事件源的消息添加.
        ///    SDKExit += new EventHandler(SDKExitMethod);
        /// 
        /// [准备接收通知的方法]
        ///     public void SDKExitMethod(object sender, EventArgs e)
        ///     {
        ///     //Do something.
        ///     }
        /// </summary>
        public static event EventHandler SDKExit;

        private static void NotificationSDKExit()
        {
            // SDKExit is raised with a null sender and empty arguments, only when someone has
            // subscribed; ISNetwork, InitializeOnline, ReTryOnline and OnlineCompleted call this.
            if (SDKExit != null)
            {
                SDKExit(null, new EventArgs());
            }
        }

        #endregion
    }
}
