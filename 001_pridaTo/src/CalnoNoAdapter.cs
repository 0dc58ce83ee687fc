/*
 * Runs one calnoNo banner attempt inside a host PriveVoView. handle builds a hidden CalnoNoView,
 * attaches this adapter to the network's static event hub, and starts both the request and a
 * timeout timer. A load completion that beats the timer shows the view, while a timeout or a setup
 * exception goes through Error back to the host. The flags isFailure, isShow and isClick are
 * shared by these handlers and decide which late events still take effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Prironor.calnoNo.WindowsPhone;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Views;
using pridaTo.Common;
using pridaTo.Model;

namespace pridaTo
{
    /// <summary>
    /// Adapter for the calnoNo banner network. It shows the ad only after the load completes and
    /// moves to the next network on a load exception or a 20-second silence.
    /// </summary>
    class CalnoNoAdapter : AdsAdapter
    {
        private CalnoNoView adview;
        private PriveVoView _PriveVoView;
        /// <summary>
        /// Set only by the timeout; while it is true, a late load completion is ignored so the
        /// banner does not appear after failure was reported. handle and finish reset it.
        /// </summary>
        private bool isFailure = false;
        /// <summary>
        /// Once set, click no longer reports to the host; nothing clears it, so one adapter
        /// instance reports at most one click.
        /// </summary>
        private bool isClick = false;
        private bool isShow = false;
        rationsModel _ration = null;
        DispatcherTimer timeoutTimer = new DispatcherTimer();

        internal CalnoNoAdapter(PriveVoView PriveVoView, rationsModel ration)
        {
            this._PriveVoView = PriveVoView;
            _ration = ration;
            // Twenty seconds: if no load completion stops the timer by then, timeoutTimer_Tick
            // treats the attempt as failed.
            timeoutTimer.Interval = new TimeSpan(0,0,20);
            timeoutTimer.Tick -= new EventHandler(timeoutTimer_Tick);
            timeoutTimer.Tick += new EventHandler(timeoutTimer_Tick);
        }

        internal override void handle()
        {
            isFailure = false;
            bool isgps = false;
            // GPS is turned on only when the device name matches that emulator name; on any other
            // device EnabledGPS stays false.
            if ("XDeviceEmulator".Equals(DeviceInformation.Name))
            {
                isgps = true;
            }
            string appcode = null;

            // In test mode a fixed app code replaces the ration's key; otherwise the key object is
            // turned into text with ToString.
            if (_ration.testmodel) appcode = "123456789"; else appcode = this._ration.key.ToString();

            try{

                adview = new CalnoNoView
                {
                    AppCode = appcode,
                    CalnoNoRefreshMode = Prironor.calnoNo.WindowsPhone.Models.RefreshMode.StopRefresh,
                    EnabledDebug = _ration.testmodel,
                    EnabledGPS = isgps,
                    BackgroundMode = Prironor.calnoNo.WindowsPhone.Models.CalnoNoViewBGState.TransparentBG,
                };
                // The handlers go onto the static hub before NewAD starts the request, so a
                // completion raised by the request already has a listener.
                BindingButtonEvent();
                adview.NewAD();
                adview.Visibility = Visibility.Collapsed;
                _PriveVoView.AddControl(adview);
                timeoutTimer.Start();
            }
            catch
            {
                // An exception while building or adding the view undoes the static subscriptions,
                // so the failed attempt gets no further network events, and then falls through to
                // Error.
                CalnoNoEventHandlers.CalnoNoContentLoaded -= new EventHandler(CalnoNoEventHandlers_CalnoNoContentLoaded);
                CalnoNoEventHandlers.CalnoNoLoadCompleted -= new EventHandler(CalnoNoEventHandlers_CalnoNoLoadCompleted);
                CalnoNoEventHandlers.CalnoNoClicked -= new EventHandler(CalnoNoEventHandlers_CalnoNoClicked);
                CalnoNoEventHandlers.CalnoNoContentUnloaded -= new EventHandler(CalnoNoEventHandlers_CalnoNoContentUnloaded);
                Error();
            }
        }

        /// <summary>
        /// The handlers are static. Skipping this detach would deliver every later calnoNo event to
        /// this adapter as well.
        /// </summary>
        internal override void finish()
        {
            _PriveVoView.MouseLeftButtonUp -= new MouseButtonEventHandler(AdButtonClick);
            CalnoNoEventHandlers.CalnoNoContentLoaded -= new EventHandler(CalnoNoEventHandlers_CalnoNoContentLoaded);
            CalnoNoEventHandlers.CalnoNoLoadCompleted -= new EventHandler(CalnoNoEventHandlers_CalnoNoLoadCompleted);
            CalnoNoEventHandlers.CalnoNoClicked -= new EventHandler(CalnoNoEventHandlers_CalnoNoClicked);
            CalnoNoEventHandlers.CalnoNoContentUnloaded -= new EventHandler(CalnoNoEventHandlers_CalnoNoContentUnloaded);
            // Stopping the timer keeps a pending timeout from calling Error after this adapter has
            // finished.
            timeoutTimer.Stop();
            isFailure = false;
            adview = null;
        }
        
        /// <summary>
        /// Both the network's click event and a tap on the host view land here, and isClick lets
        /// only the first of them call AdClick.
        /// </summary>
        internal override void click(){
            if (isClick == false)
            {
                isClick = true;
                _PriveVoView.AdClick();
            }
        }

        /// <summary>
        /// Stops the timer so it cannot tick again, sets isFailure so a completion arriving later
        /// is ignored, and then reports failure through Error.
        /// </summary>
        void timeoutTimer_Tick(object sender, EventArgs e)
        {
            timeoutTimer.Stop();
            isFailure = true;
            Error();
        }

        void CalnoNoEventHandlers_CalnoNoClicked(object sender, EventArgs e)
        {//点击事件
            this.click();
        }


        /// <summary>
        /// Acts only on the first completion that arrives before any timeout. Stopping the timer
        /// first keeps a later Tick from reporting failure for a visible ad. Removing the host
        /// click handler before adding it keeps that handler attached once.
        /// </summary>
        void CalnoNoEventHandlers_CalnoNoLoadCompleted(object sender, EventArgs e)
        {
            if (isFailure == false)
            {
                if (isShow == false)
                {
                    timeoutTimer.Stop();
                    adview.Visibility = Visibility.Visible;
                    PriveVoView.Showheight = 77;
                    _PriveVoView.AdReplace();
                    _PriveVoView.MouseLeftButtonUp -= new MouseButtonEventHandler(AdButtonClick);
                    _PriveVoView.MouseLeftButtonUp += new MouseButtonEventHandler(AdButtonClick);
                    isShow = true;
                }
            }
        }
        void AdButtonClick(object sender, MouseButtonEventArgs e)
        {
            click();
        }

        void BindingButtonEvent()
        {
            CalnoNoEventHandlers.CalnoNoLoadCompleted +=new EventHandler(CalnoNoEventHandlers_CalnoNoLoadCompleted);
            CalnoNoEventHandlers.CalnoNoClicked +=new EventHandler(CalnoNoEventHandlers_CalnoNoClicked);
            CalnoNoEventHandlers.CalnoNoContentLoaded +=new EventHandler(CalnoNoEventHandlers_CalnoNoContentLoaded);
            CalnoNoEventHandlers.CalnoNoContentUnloaded += new EventHandler(CalnoNoEventHandlers_CalnoNoContentUnloaded);
        }
        /// <summary>
        /// Hands the failure back to the host. With a ration, PriorityRefresh receives this same
        /// ration; without one, SettimerInterval(2, true) is called instead.
        /// </summary>
        void Error()
        {
            if (_ration != null)
                _PriveVoView.PriorityRefresh(_ration);
            else
                _PriveVoView.SettimerInterval(2, true);
        }

        /// <summary>
        /// The host's timer is paused while the network's content is loaded and restarted when
        /// ContentUnloaded arrives.
        /// </summary>
        void CalnoNoEventHandlers_CalnoNoContentLoaded(object sender, EventArgs e)
        {
            _PriveVoView.StopTimer();
        }

        void CalnoNoEventHandlers_CalnoNoContentUnloaded(object sender, EventArgs e)
        {
            _PriveVoView.StartTimer();
            
        }

       
    }
}
