/*
 * Page that shows an ad in a single WebBrowser kept on ConstDataController, which is moved into
 * this page's ContentPanel on first load. On load the page wires the browser's load, failure and
 * script-notify events and navigates to the current ad URI. After the first completed load of a
 * new ad ID it sends an encrypted "ad/show" request, and script messages are routed to
 * JSInterActionManager. Leaving through the back key or the app-bar back button plays an unload
 * storyboard, sends "ad/finish" if the show was billed, then detaches and resets the browser and
 * navigates back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Net.NetworkInformation;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;
using Prironor.calnoNo.WindowsPhone.Tools;

namespace Prironor.calnoNo.WindowsPhone.Views
{
    public partial class ADView : PhoneApplicationPage
    {
        /// <summary>
        /// Ad ID taken from the "ADID" query parameter; it is used in the show and finish requests
        /// and in log lines.
        /// </summary>
        string CurrentADID = string.Empty;
        /// <summary>
        /// Set on load only when the ad ID differs from the one last stored on ConstDataController,
        /// and cleared on the first completed load, so a new ad is reported once.
        /// </summary>
        bool CanShowCompleted = false;
        /// <summary>
        /// Loaded can fire again when the page is shown again, so wiring and navigation happen only
        /// on the first call.
        /// </summary>
        bool ISFirst = true;
        Uri currentUri = null;
        /// <summary>
        /// Set only when the server confirms the show (CF "1", STEP "4"); "ad/finish" is sent on
        /// leaving only in that case.
        /// </summary>
        bool ShowCompleted = false;
        /// <summary>
        /// Stops a second back press from starting the unload sequence twice.
        /// </summary>
        bool Unloading = false;

        public ADView()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(ADView_Loaded);
        }

        void ADView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ISFirst)
            {
                ISFirst = false;
                
                SB_Loaded.Stop();
                SB_Loaded.Begin();

                // An element can have only one parent panel, so the shared browser is detached
                // from any earlier parent before this page adds it.
                if (ConstDataController.WBADView.Parent != null)
                    (ConstDataController.WBADView.Parent as Panel).Children.Clear();
                ConstDataController.ResetADView();
                // Without an ad URI there is nothing to show, so the page backs out before any
                // browser handlers are attached.
                if (string.IsNullOrEmpty(ConstDataController.CurrentADUri))
                {
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
                    return;
                }
                // Every completed navigation, refreshes included, hides the progress bar and
                // raises ContentLoad. The show report goes out only on the first one, because
                // CanShowCompleted is cleared here.
                ConstDataController.WBADView.LoadCompleted += new LoadCompletedEventHandler((_, __) => 
                {
                    progressBar.IsIndeterminate = false;
                    progressBar.Visibility = Visibility.Collapsed;
                    CalnoNoEventHandlers.ContentLoad();
                    if (CanShowCompleted)
                    {
                        CanShowCompleted = false;
                        RequestADShow request = new RequestADShow(CurrentADID);
                        string value = JsonTools.Serialization<RequestADShow>(request);
                        EnDnManager.Encrypt(value, RequestController.RequestStart, this.ADShowCompleted, "ad/show");
                    }
                });
                ConstDataController.WBADView.NavigationFailed += new NavigationFailedEventHandler((_, __) =>
                {
                    progressBar.IsIndeterminate = false;
                    progressBar.Visibility = Visibility.Collapsed;
                });
                // Script sends "name;urlencodedValue;callbackID". For example, "cmd;x%3D1;7" calls
                // CallSDK with name cmd, value x=1 and callback 7. Messages with fewer than three
                // parts or an empty name are dropped.
                ConstDataController.WBADView.ScriptNotify += new EventHandler<NotifyEventArgs>((_, notifyArgs) =>
                {
                    if (string.IsNullOrEmpty(notifyArgs.Value))
                        return;

                    string[] parts = notifyArgs.Value.Split(new char[] { ';' });
                    if (parts.Length < 3)
                        return;

                    string value = System.Net.HttpUtility.UrlDecode(parts[1]);
                    if (!string.IsNullOrEmpty(parts[0]))
                        Tools.JSInterActions.JSInterActionManager.CallSDK(parts[0], value, ConstDataController.WBADView, parts[2]);
                });
                currentUri = new Uri(ConstDataController.CurrentADUri);

                // When ADID is absent, TryGetValue sets CurrentADID to null.
                this.NavigationContext.QueryString.TryGetValue("ADID", out CurrentADID);

                // Comparing with the stored ID means that reopening the same ad sends no second
                // show report.
                if (ConstDataController.CurrentADID != CurrentADID)
                    CanShowCompleted = true;
                else
                    CanShowCompleted = false;

                ConstDataController.CurrentADID = CurrentADID;

                ConstDataController.WBADView.Navigate(currentUri);
                progressBar.Visibility = Visibility.Visible;
                progressBar.IsIndeterminate = true;

                // Added after Navigate starts; the unload handler removes it again.
                ContentPanel.Children.Add(ConstDataController.WBADView);

                ConstDataController.WBADView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Logs and raises a network error when no network is available, and returns whether one
        /// is.
        /// </summary>
        private static bool ISNetwork()
        {
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                LogTools.Log("暂时无法链接网络.请检查您的网络设置.");
                CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorNetworkError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the "ad/show" reply. Success with STEP "4" counts the show, fires the click
        /// event and enables the finish report on exit. CF "2" disables the online state and
        /// retries with MSG, and CF "4" reports a parameter problem as a server error.
        /// </summary>
        private void ADShowCompleted(object _obj)
        {
            ResponseData res = JsonTools.DeSerialize<ResponseData>(_obj.ToString());

            #region response
            switch (res.CF)
            {
                case "1":
                    if (res.STEP.Equals("4"))
                    {
                        LogTools.ADShowCount++;
                        CalnoNoEventHandlers.CalnoNoClick();
                        LogTools.Log("本轮广告展示计费成功，广告ID：" + CurrentADID + "当前时间：" + DateTime.Now.ToLongTimeString());
                        ShowCompleted = true;
                    }
                    break;
                case "2":
                    RequestController.IsOnline = Models.OnlineState.Online_Disabled;
                    RequestController.ReTryOnline(res.MSG);
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    LogTools.Log("您的Session ID 已经失效.即将重新上线.");
                    break;
                case "4":
                    LogTools.Log("您的参数可能设置有问题.");
                    CalnoNoEventHandlers.CalnoNoError(ErrorCode.kAErrorServerError);
                    break;
                default:
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Handles the "ad/finish" reply with the same CF codes as ADShowCompleted, but on success
        /// it only logs, and only when STEP is "5".
        /// </summary>
        private void ADShowFinishedCompleted(object _obj)
        {
            ResponseData res = JsonTools.DeSerialize<ResponseData>(_obj.ToString());

            #region response
            switch (res.CF)
            {
                case "1":
                    if (res.STEP.Equals("5"))
                    {
                        LogTools.Log("本轮广告展示结束，广告ID：" + CurrentADID + "当前时间：" + DateTime.Now.ToLongTimeString());
                    }
                    break;
                case "2":
                    RequestController.IsOnline = Models.OnlineState.Online_Disabled;
                    RequestController.ReTryOnline(res.MSG);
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
            #endregion
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Raised on every navigation away from this page, whatever its cause.
            CalnoNoEventHandlers.ContentUnloading();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the page open while the unload storyboard plays; the storyboard's
            // completion handler then navigates back itself.
            e.Cancel = true;
            this.ADUnloadedAnimation();
        }

        private void ADUnloadedAnimation()
        {
            if (Unloading)
                return;
            Unloading = true;
            if (ShowCompleted)
            {
                RequestADShowFinished finReq = new RequestADShowFinished(CurrentADID);
                string reqValue = JsonTools.Serialization<RequestADShowFinished>(finReq);
                // Sent before the storyboard starts; the reply arrives later through
                // ADShowFinishedCompleted.
                EnDnManager.Encrypt(reqValue, RequestController.RequestStart, this.ADShowFinishedCompleted, "ad/finish");
            }

            SB_UnLoaded.Stop();
            SB_UnLoaded.Begin();

            // Declared before it is assigned so the delegate can unsubscribe itself; without that,
            // handlers would build up on SB_UnLoaded.
            EventHandler unloadedHandler = null;
            unloadedHandler = new EventHandler(delegate(object e, EventArgs __) 
            {
                SB_UnLoaded.Completed -= unloadedHandler;

                ContentPanel.Children.Remove(ConstDataController.WBADView);
                ConstDataController.WBADView.Visibility = Visibility.Collapsed;
                // Resets the shared browser for the next ad page, matching the reset done on load.
                ConstDataController.ResetADView();
                CalnoNoEventHandlers.ContentUnloaded();
                SB_UnLoaded.Stop();
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
            });
            SB_UnLoaded.Completed += unloadedHandler;
        }

        private void AppBarBack_Click(object sender, EventArgs e)
        {
            ADUnloadedAnimation();
        }

        private void AppBarRefresh_Click(object sender, EventArgs e)
        {
            // Reloads the ad and falls back to ConstDataController.CurrentADUri when currentUri
            // was never set. The load handler hides the progress bar again but sends no new show
            // report.
            if (currentUri != null)
            {
                ConstDataController.WBADView.Navigate(currentUri);
            }
            else
            {
                ConstDataController.WBADView.Navigate(new Uri(ConstDataController.CurrentADUri));
            }
            progressBar.Visibility = Visibility.Visible;
            progressBar.IsIndeterminate = true;
        }
    }
}
