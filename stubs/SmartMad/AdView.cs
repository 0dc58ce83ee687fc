// Stand-in for SmartMad's ad SDK for Windows Phone 7: the banner view, a plain ad service that,
// once on the page, reports a loaded ad (or a failure while the phone is offline) and shows a
// placeholder banner of its ad size.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Net.NetworkInformation;

namespace SmartMad.Ads.WindowsPhone7
{
    public enum AdSizeType
    {
        AdSize176x27,
        AdSize240x36,
        AdSize320x48,
        AdSize360x54,
        AdSize480x72,
        AdSize640x96
    }

    public enum AdAnimationType
    {
        AdAnimationRotate
    }

    public enum AdViewEventCode
    {
        adLoadedSuccess,
        adLoadedFailure
    }
}

namespace SmartMad.Ads.WindowsPhone7.WPF
{
    public class AdViewEventArgs : EventArgs
    {
        public AdViewEventCode code;
    }

    public class AdViewFullscreenEventArgs : EventArgs
    {
        public bool fullscreen;
    }

    public class AdView : UserControl
    {
        static string applicationID;
        AdSizeType adSize;
        bool reported;

        public delegate void AdViewEventChanged(object sender, AdViewEventArgs args);

        public delegate void AdViewFullscreenEventChanged(object sender, AdViewFullscreenEventArgs args);

        public event AdViewEventChanged AdViewEvent;

        public event AdViewFullscreenEventChanged AdViewFullscreenEvent;

        public AdView()
        {
            Width = 480;
            Height = 80;
            Loaded += new RoutedEventHandler(AdView_Loaded);
        }

        public static void SetApplicationID(string id)
        {
            applicationID = id;
        }

        public string AdPositionID { get; set; }

        public bool IsDebugMode { get; set; }

        public AdAnimationType AdAnimation { get; set; }

        public int AdInterval { get; set; }

        public AdSizeType AdSize
        {
            get { return adSize; }
            set
            {
                adSize = value;
                string[] size = value.ToString().Substring(6).Split('x');
                Width = double.Parse(size[0]);
                Height = double.Parse(size[1]);
            }
        }

        void AdView_Loaded(object sender, RoutedEventArgs e)
        {
            if (reported) return;
            reported = true;
            // No ad is requested here. Success depends only on the network being up and both IDs
            // being non-empty. The result is raised once per view, on a later dispatcher turn
            // rather than inside Loaded.
            bool loaded = DeviceNetworkInformation.IsNetworkAvailable && !string.IsNullOrEmpty(applicationID) && !string.IsNullOrEmpty(AdPositionID);
            if (loaded) Content = new TextBlock { Text = "SmartMad ad" };
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (AdViewEvent != null)
                    AdViewEvent(this, new AdViewEventArgs { code = loaded ? AdViewEventCode.adLoadedSuccess : AdViewEventCode.adLoadedFailure });
            });
        }
    }
}
