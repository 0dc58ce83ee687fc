/*
 * Shows banners from the SmartMad SDK inside the ad view. handle() reads the application id and ad
 * space id of the type-26 entry from the view's configuration JSON, registers the application id
 * with AdView, and adds an AdView sized to the screen width. The SDK's event decides the outcome:
 * success records the banner height, replaces the previous ad and binds taps to click(), while any
 * other code hands control back to the view through Error(). Closing the SDK's fullscreen view
 * restarts the view's timer, and finish() detaches the event and tap handlers and drops the
 * AdView.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using pridaTo.Common;
using pridaTo.Model;
using SmartMad.Ads.WindowsPhone7.WPF;

namespace pridaTo
{
    using global::SmartMad.Ads.WindowsPhone7;
    /// <summary>
    /// SmartMad广告平台适配器
    /// </summary>
    class SmartMadAdapter : AdsAdapter
    {
        private AdView adview;
        private rationsModel _ration;
        private PriveVoView _PriveVoView;
        /// <summary>
        /// Limits AdClick reporting to once per shown ad; finish() resets it.
        /// </summary>
        private bool isClick = false;
        internal SmartMadAdapter(PriveVoView PriveVoView, rationsModel ration)
        {
            _ration = ration;
            _PriveVoView = PriveVoView;
        }
        internal override void handle()
        {
            try
            {
                // Set the Id, which you copied from the webpage http://www.smartmad.com
                string regkey = Common.Common.RegKey(_PriveVoView.getinfo, "\"type\":26,\"nname\":\".*\",\"weight\":\\d{1,3},\"priority\":\\d,\"key\":\\{\"AppID\":\".+\",\"AdSpaceID\":\"\\d{8}\"}");
                // The pattern above accepts only an eight-digit AdSpaceID. A failed match makes
                // RegKey throw, and an unparsable key gives a null model that throws on the next
                // line; either way the catch below calls Error().
                SmartModel model = Common.Common.GetJsonToModel<SmartModel>(regkey);
                // SetApplicationID is a static call on AdView and is made before the control is
                // created.
                AdView.SetApplicationID(model.AppID);

                // Create the AdView in code
                // The AdView control is responsible for
                // connecting to the Smart Mad advertising system and
                // displaying the received advertising banners.
                // (The AdView has a width of 480 x height 80 by default)

                adview = new AdView
                {
                    AdPositionID = model.AdSpaceID,       // identify the ad control by this ID
                    IsDebugMode = _ration.testmodel,
                    AdAnimation = AdAnimationType.AdAnimationRotate,
                    AdSize = GetAdSizeType(),
                    AdInterval = 700
                };
                adview.AdViewEvent -= new AdView.AdViewEventChanged(adview_AdViewEvent);
                adview.AdViewEvent += new AdView.AdViewEventChanged(adview_AdViewEvent);
                adview.AdViewFullscreenEvent -= new AdView.AdViewFullscreenEventChanged(adview_AdViewFullscreenEvent);
                adview.AdViewFullscreenEvent += new AdView.AdViewFullscreenEventChanged(adview_AdViewFullscreenEvent);
                // The control is added at once, but AdReplace runs only after the SDK reports
                // adLoadedSuccess.
                _PriveVoView.AddControl(adview);
            }
            catch
            {
                // adview is null if construction failed, so its handlers are unhooked only when it
                // was actually built.
                if (adview != null)
                {
                    adview.AdViewEvent -= new AdView.AdViewEventChanged(adview_AdViewEvent);
                    adview.AdViewFullscreenEvent -= new AdView.AdViewFullscreenEventChanged(adview_AdViewFullscreenEvent);
                }
                Error();
            }
        }

        /// <summary>
        /// Same fallback as SmaatoAdapter.Error: PriorityRefresh with the ration if there is one,
        /// otherwise SettimerInterval(2, true).
        /// </summary>
        private void Error()
        {
            if (_ration != null)
                _PriveVoView.PriorityRefresh(_ration);
            else
                _PriveVoView.SettimerInterval(2, true);
        }

        internal override void finish()
        {
            if (adview != null)
            {
                adview.AdViewEvent -= new AdView.AdViewEventChanged(adview_AdViewEvent);
                adview.AdViewFullscreenEvent -= new AdView.AdViewFullscreenEventChanged(adview_AdViewFullscreenEvent);
            }
            _PriveVoView.MouseLeftButtonUp -= new MouseButtonEventHandler(AdButtonClick);
            isClick = false;
            adview = null;
        }

        internal override void click()
        {
            // Only AdClick is reported here; this adapter opens no page itself.
            if (!isClick)
            {
                isClick = true;
                _PriveVoView.AdClick();
            }
        }

        private void AdButtonClick(object sender, MouseButtonEventArgs e)
        {
            click();
        }
        /// <summary>
        /// 判断容器大小
        /// </summary>
        private AdSizeType GetAdSizeType()
        {
            // Same width thresholds as Common.GetAdSizeType; a width of 480 is below 640 but not
            // below 480, giving AdSize480x72.
            if (AdsManager.ActualWidth < 240)
            {
                return AdSizeType.AdSize176x27;
            }
            else if (AdsManager.ActualWidth < 320)
            {
                return AdSizeType.AdSize240x36;
            }
            else if (AdsManager.ActualWidth < 360)
            {
                return AdSizeType.AdSize320x48;
            }
            else if (AdsManager.ActualWidth < 480)
            {
                return AdSizeType.AdSize360x54;
            }
            else if (AdsManager.ActualWidth < 640)
            {
                return AdSizeType.AdSize480x72;
            }
            else
            {
                return AdSizeType.AdSize640x96;
            }
        }
        /// <summary>
        /// 事件
        /// </summary>
        private void adview_AdViewEvent(object sender, AdViewEventArgs args)
        {
            if (args.code == AdViewEventCode.adLoadedSuccess)
            {
                // Showheight is static on PriveVoView and takes the control's rendered height once
                // the SDK reports a loaded banner.
                PriveVoView.Showheight = adview.ActualHeight;
                _PriveVoView.AdReplace();
                BindingButtonEvent();
            }
            else
            {
                // 当前广告平台无法完成该次广告请求,应当转为SDK轮播
                Error();
            }
        }

        private void adview_AdViewFullscreenEvent(object sender, AdViewFullscreenEventArgs args)
        {
            // Only leaving fullscreen restarts the timer; entering fullscreen does nothing here.
            if (!args.fullscreen)
                _PriveVoView.StartTimer();
        }
        private void BindingButtonEvent()//广告的点击事件
        {
            // Taps are hooked only after a banner has loaded, so earlier taps are not reported as
            // clicks.
            _PriveVoView.MouseLeftButtonUp -= new MouseButtonEventHandler(AdButtonClick);
            _PriveVoView.MouseLeftButtonUp += new MouseButtonEventHandler(AdButtonClick);
        }
    }
}
