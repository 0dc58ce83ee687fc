/*
 * Requests, renders and handles taps on one ad of the network kind named by the ration, on behalf
 * of a PriveVoView. handle builds a request URL from PriveVoConfig and view values,
 * StartServiceCall downloads it, and the completion handler parses the JSON into adcontent for
 * ShowAD, which adds a hidden image, grid or WebBrowser to the view. When the image opens or the
 * page loads, the control is shown, the view's AdReplace is called and the tap handler is bound.
 * Failures go to Error, which returns control to the view, and finish unbinds handlers and clears
 * per-ad state.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using pridaTo.Model;
using pridaTo.Common;
using System.Windows.Threading;
using System.Runtime.Serialization.Json;
using Microsoft.Phone.Tasks;
using System.Device.Location;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
namespace pridaTo
{
    /// <summary>
    /// Fields such as adcontent, image, grid and webb carry the current ad between the download
    /// callback, the load callbacks and click. Each new ad overwrites them, so one instance serves
    /// one ad at a time.
    /// </summary>
    internal class CustomAdapter : AdsAdapter
    {
        private PriveVoView _PriveVoView;

        /// <summary>
        /// The ration decides which request handle sends. The field initializer below runs first
        /// and is then overwritten, so a null ration stays null and Error falls back to the view's
        /// timer.
        /// </summary>
        internal CustomAdapter(PriveVoView PriveVoView,rationsModel ration)
        {
            
            _ration = ration;
            _PriveVoView = PriveVoView;
        }
        private rationsModel _ration = new rationsModel();

        /// <summary>
        /// A type that matches no case sends no request and calls neither Error nor the view, so
        /// the view gets no result from this adapter.
        /// </summary>
        internal override void handle()
        {
            switch (_ration.type)
            {
                case (int)PriveVoNetwork.CustomAd:
                    //广告自定义
                    GetAdResponseCustom();
                    break;
                case (int)PriveVoNetwork.ExchangeAd:
                    //交换广告
                    GetAdResponseExchange();
                    break;
                case (int)PriveVoNetwork.PremiumAd:
                    //高级广告
                    GetAdResponsePremium();
                    break;
                case (int)PriveVoNetwork.RecommendAd:
                    //推荐广告
                    GetAdResponseRecommend();
                    break;
                case (int)PriveVoNetwork.WelrovoAd:
                    //自有广告
                    GetAdResponseWelrovo();
                    break;
                default:

                    break;
            }
        }
        /// <summary>
        /// Undoes BindingButtonEvent and the web browser subscriptions, then resets the flags so a
        /// later ad can report its click again. With adcontent cleared, a late tap throws inside
        /// click's try and does nothing.
        /// </summary>
        internal override void finish()
        {
            _PriveVoView.MouseLeftButtonUp -= new MouseButtonEventHandler(AdButtonClick);
            if (webb != null)
            {
                webb.NavigationFailed -= new System.Windows.Navigation.NavigationFailedEventHandler(webb_NavigationFailed);
                webb.LoadCompleted -= new System.Windows.Navigation.LoadCompletedEventHandler(webb_LoadCompleted);
            }
            isClick = false;
            isShow = false;
            adcontent = null;
        }
        /// <summary>
        /// Width and height of the ad area. This default is replaced by Common.GetAdSizeType when a
        /// request is sent.
        /// </summary>
        private double[] screen = { 480, 72 };
        /// <summary>
        /// isClick limits the view's AdClick to one call per ad until finish. isShow records
        /// whether a tap actually launched a task.
        /// </summary>
        private bool isClick = false;
        private bool isShow = false;
        internal override void click()
        {
            try
            {
                // Any exception here, including a null adcontent or a malformed redirect_url, is
                // swallowed by the catch below, so a bad tap launches nothing and reports nothing.
                switch ((PriveVoClicked)adcontent.link_type)
                {
                    case PriveVoClicked.OpenWeb:
                        //打开网页
                        webBrowserTask = new WebBrowserTask();
                        webBrowserTask.Uri = new Uri(adcontent.redirect_url);
                        webBrowserTask.Show();
                        isShow = true;
                        break;
                    case PriveVoClicked.DownloadApp:
                        //打开市场应用
                        string processurl = adcontent.redirect_url;
                        string _GUID;
                        // The store id is the part after the last slash, e.g. "x/y/abc" gives
                        // "abc"; a value without a slash is used whole. If it does not parse as a
                        // GUID, no task is shown and the click is not reported.
                        if (processurl.Contains("/"))
                        {
                            int intindex = processurl.LastIndexOf("/") + 1;
                            _GUID = adcontent.redirect_url.Substring(intindex, processurl.Length - intindex);
                        }
                        else
                        {
                            _GUID = processurl;
                        }
                        Guid guid;
                        if (Guid.TryParse(_GUID, out guid))
                        {
                            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                            marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                            marketplaceDetailTask.ContentIdentifier = guid.ToString();
                            marketplaceDetailTask.Show();
                            isShow = true;
                        }
                        break;
                    case PriveVoClicked.CallTell:
                        //打电话
                        if (adcontent.redirect_url.ToLower().Contains("tel://"))
                        {
                            PhoneCallTask phoneCallTask = new PhoneCallTask();
                            phoneCallTask.PhoneNumber = System.Text.RegularExpressions.Regex.Replace(adcontent.redirect_url, "tel://", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            phoneCallTask.Show();
                            isShow = true;
                        }
                        break;
                    // PlayVadio and PlayMedia run the same steps: the launcher plays redirect_url
                    // with only a stop control.
                    case PriveVoClicked.PlayVadio://播放音频 播放视频
                        mpl = new Microsoft.Phone.Tasks.MediaPlayerLauncher();
                        mpl.Location = Microsoft.Phone.Tasks.MediaLocationType.Data;
                        mpl.Media = new Uri(adcontent.redirect_url, UriKind.RelativeOrAbsolute);
                        mpl.Location = Microsoft.Phone.Tasks.MediaLocationType.Data;
                        mpl.Controls = Microsoft.Phone.Tasks.MediaPlaybackControls.Stop;
                        mpl.Show();
                        isShow = true;
                        break;
                    case PriveVoClicked.PlayMedia:
                        //脱机状态下播放媒体
                        mpl = new Microsoft.Phone.Tasks.MediaPlayerLauncher();
                        mpl.Location = Microsoft.Phone.Tasks.MediaLocationType.Data;
                        mpl.Media = new Uri(adcontent.redirect_url, UriKind.RelativeOrAbsolute);
                        mpl.Location = Microsoft.Phone.Tasks.MediaLocationType.Data;
                        mpl.Controls = Microsoft.Phone.Tasks.MediaPlaybackControls.Stop;
                        mpl.Show();
                        isShow = true;
                        break;
                    case PriveVoClicked.OpenMaps:
                        //打开地图
                        int index = adcontent.redirect_url.LastIndexOf("=") + 1;
                        string gps = adcontent.redirect_url.Substring(index, adcontent.redirect_url.Length - index);
                        string[] str = gps.Split(',');
                        BingMapsTask bimap = new BingMapsTask();
                        try
                        {
                            bimap.Center = new GeoCoordinate(Convert.ToDouble(str[1]), Convert.ToDouble(str[0]));
                        }
                        catch
                        {
                            bimap.Center = new GeoCoordinate(Convert.ToDouble(str[0]), Convert.ToDouble(str[1]));
                        }
                        bimap.ZoomLevel = 5;
                        bimap.Show();
                        isShow = true;
                        break;
                    default:

                        break;
                }
                // The view hears about a click only once per ad, and only if some task was shown.
                if (!isClick && isShow)
                {
                    isClick = true;
                    _PriveVoView.AdClick();
                }
            }
            catch
            {

            }
        }

        #region 视频、音频播放

        /// <summary>
        /// Calls FrameworkDispatcher.Update, which XNA types such as MediaPlayer need in order to
        /// raise their events outside an XNA game loop.
        /// </summary>
        void songtimer_Tick(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();

        }



        /// <summary>
        /// Restarts the view's timer once playback is stopped or paused.
        /// </summary>
        void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
            if (MediaPlayer.State == MediaState.Stopped || MediaPlayer.State == MediaState.Paused)
            {
                _PriveVoView.StartTimer();
            }
        }

        #endregion
        private Microsoft.Phone.Tasks.WebBrowserTask webBrowserTask;
        private Color c;
        private Image image;
        private Grid grid;
        PriveVoModel adcontent = null;
        private WebBrowser webb;
        /// <summary>
        /// Tap handler attached by BindingButtonEvent. The extra catch keeps any exception from
        /// click from reaching the view's input handling.
        /// </summary>
        private void AdButtonClick(object sender, MouseButtonEventArgs e)
        {
            try
            {

                click();
            }
            catch { }
        }




        /// <summary>
        /// URL of the current request. Each GetAdResponse method fills it, GetAdResponseAsync
        /// appends to it, and StartServiceCall sends it.
        /// </summary>
        string strrequestUrl;
        private void GetAdResponseWelrovo()
        {
            // Arguments fill the template's slots in order. The area slot is sent empty, and nid
            // comes from the ration.
            strrequestUrl = string.Format(PriveVoConfig.urlWelrovo, _PriveVoView.AppID, ((int)_PriveVoView.AdType).ToString(), PriveVoConfig.tempCountry,PriveVoConfig.Client,DeviceInformation.GetDeviceID,"",_ration.nid);
            GetAdResponseAsync();
        }

        private void GetAdResponseCustom()
        {
            strrequestUrl = string.Format(PriveVoConfig.urlCustom, _PriveVoView.AppID, _ration.nid, PriveVoConfig.Version, PriveVoConfig.Client, PriveVoConfig.tempCountry, ((int)_PriveVoView.AdType).ToString());
            GetAdResponseAsync();
        }


        private void GetAdResponseRecommend()
        {
            // Recommend and Premium share one slot layout, so their argument lists are identical
            // apart from the template.
            strrequestUrl = string.Format(PriveVoConfig.urlRecommend, _PriveVoView.AppID, _ration.nid, DeviceInformation.GetDeviceID, PriveVoConfig.Client, ((int)_PriveVoView.AdType).ToString(), PriveVoConfig.Version, PriveVoConfig.tempCountry, PriveVoConfig.NetWorkType);
            GetAdResponseAsync();
        }

        private void GetAdResponsePremium()
        {
            strrequestUrl = string.Format(PriveVoConfig.urlPremium, _PriveVoView.AppID, _ration.nid, DeviceInformation.GetDeviceID, PriveVoConfig.Client, ((int)_PriveVoView.AdType).ToString(), PriveVoConfig.Version, PriveVoConfig.tempCountry, PriveVoConfig.NetWorkType);
            GetAdResponseAsync();
        }

        private void GetAdResponseExchange()
        {
            strrequestUrl = string.Format(PriveVoConfig.urlExchange, _PriveVoView.AppID, ((int)_PriveVoView.AdType).ToString(), PriveVoConfig.tempCountry, PriveVoConfig.Client, DeviceInformation.GetDeviceID,PriveVoConfig.NetWorkType);
            GetAdResponseAsync();
        }

        internal void GetAdResponseAsync()
        {
            // Appending the current tick count makes each request URL unique, so a cached response
            // is not reused.
            strrequestUrl += "&redom=" + DateTime.Now.Ticks.ToString();
            StartServiceCall();
            // The download result arrives later through its completion event, so ShowAD lays out
            // with this size rather than the default.
            screen = Common.Common.GetAdSizeType();
        }

        private void StartServiceCall()
        {
            try
            {
                WebClient webclient = new WebClient();
                string latitude = null;
                // Location is added as "&ll=longitude,latitude" only when both values are set,
                // e.g. "&ll=116.4,39.9". Otherwise latitude stays null and adds nothing to the
                // URL.
                if (!string.IsNullOrEmpty(PriveVoConfig.Longitude) && !string.IsNullOrEmpty(PriveVoConfig.Latitude))
                {
                    latitude = "&ll=" + PriveVoConfig.Longitude + "," + PriveVoConfig.Latitude;
                }
                // Premium requests carry an MD5 header "c" over appid, ration type, country,
                // client, network type, device id and nid, followed by a fixed key. The order of
                // the parts is part of the hashed text, so reordering them changes the value.
                if (_ration.type == (int)PriveVoNetwork.PremiumAd)
                {
                    webclient.Headers["c"]
                    = MD5.MD5Core.GetHashString(_PriveVoView.AppID
                    + _ration.type
                    + PriveVoConfig.tempCountry
                    + PriveVoConfig.Client
                    + PriveVoConfig.NetWorkType
                    + DeviceInformation.GetDeviceID
                    +_ration.nid
                    + "YOUR_REQUEST_SIGNING_KEY");

                }
                // Subscribed before the call starts so the completion is not missed. A fresh
                // WebClient per request means the handler is never attached twice.
                webclient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
                webclient.DownloadStringAsync(new Uri(strrequestUrl + latitude));
            }
            catch
            {
                // Synchronous failures, such as an invalid Uri, take the same path as a failed
                // download.
                Error();
            }
        }

        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Error();
            }
            else
            {
                HandleClientResultString(e.Result);
            }
        }

        void Error()
        {
            // A failed ad hands its ration back to the view's PriorityRefresh. Without a ration,
            // the view's timer is set instead through SettimerInterval(2, true).
            if (_ration != null)
                _PriveVoView.PriorityRefresh(_ration);
            else
                _PriveVoView.SettimerInterval(2, true);
        }
        private void HandleClientResultString(string downloadedString)
        {
            // A response that is empty or only whitespace counts as a failure.
            if (string.IsNullOrEmpty(downloadedString.Trim()))
            {
                Error();
                return;
            }
            // Only the first 20 characters are checked, or the whole string if it is shorter. An
            // HTML page starting "<!DOCTYPE html>" is rejected, while a JSON body that mentions
            // the phrase further in is not.
            int intIsDocType = downloadedString.Length > 20 ? 20 : downloadedString.Length;
            if (downloadedString.Substring(0, intIsDocType).Contains("!DOCTYPE html"))
            {
                Error();
                return;
            }
            adcontent = new PriveVoModel();
            // The model created above is replaced at once. When parsing yields null, the response
            // is treated as a failure.
            adcontent = Common.Common.GetJsonToModel<PriveVoModel>(downloadedString);
            if (adcontent != null)
            {
                // The metrics URL and cid go to the view before rendering, so they are set even if
                // the image or page later fails to load.
                _PriveVoView.exclick = adcontent.metrics_url;
                _PriveVoView.nid = adcontent.cid;
                ShowAD();
            }
            else
            {
                Error();
            }
        }

        private void ShowAD()
        {
            // Every branch adds its control collapsed. It is revealed in replaceAD or
            // webb_LoadCompleted, which also tell the view to swap ads.
            switch ((PriveVoADShow)adcontent.ad_type)
            {
                case PriveVoADShow.ImageTitle:
                    #region 图片文字广告
                    image = new Image();
                    grid = new Grid();
                    grid.Height = screen[1];
                    grid.Width = screen[0];
                    // Column 0 is a fixed 72 pixels for the icon. Column 1 is sized to its
                    // content; the 8 has no effect for an Auto length.
                    grid.ColumnDefinitions.Insert(0, new ColumnDefinition { Width = new GridLength(72, GridUnitType.Pixel) });
                    grid.ColumnDefinitions.Insert(1, new ColumnDefinition { Width = new GridLength(8, GridUnitType.Auto) });
                    c = new Color()
                    {
                        R = (byte)PriveVoView.extra.background_color_rgb.red,
                        G = (byte)PriveVoView.extra.background_color_rgb.green,
                        B = (byte)PriveVoView.extra.background_color_rgb.blue,
                        A = (byte)PriveVoConfig.alpha

                    };

                    grid.Background = new SolidColorBrush(c);
                    Border BorderImage = new Border();
                    BorderImage.Margin = new Thickness(5);
                    BorderImage.SetValue(Grid.ColumnProperty, 0);

                    BorderImage.SetValue(FrameworkElement.DataContextProperty, image);
                    image.Width = 60;
                    image.Height = 60;
                    // Rewrites a "_38x38" image name to its "_60x60" variant to match the 60-pixel
                    // image.
                    image.Source = new BitmapImage(new Uri(adcontent.img_url.Replace("_38x38", "_60x60") + "?&redom=" + DateTime.Now.Ticks.ToString()));
                    image.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);
                    image.ImageOpened += new EventHandler<RoutedEventArgs>(image_ImageOpened);
                    BorderImage.Child = image;
                    TextBlock textBlock = new TextBlock();
                    textBlock.SetValue(Grid.ColumnProperty, 1);
                    textBlock.SetValue(Grid.ColumnSpanProperty, 2);

                    grid.SetValue(FrameworkElement.DataContextProperty, textBlock);
                    // Color is a struct, so the brush above keeps the background color while c is
                    // reused for the text.
                    c.R = (byte)PriveVoView.extra.text_color_rgb.red;
                    c.G = (byte)PriveVoView.extra.text_color_rgb.green;
                    c.B = (byte)PriveVoView.extra.text_color_rgb.blue;
                    c.A = (byte)PriveVoConfig.alpha;
                    textBlock.Foreground = new SolidColorBrush(c);
                    textBlock.Text = adcontent.ad_text;
                    textBlock.TextWrapping = TextWrapping.Wrap;
                    textBlock.TextAlignment = TextAlignment.Left;
                    textBlock.Width = 400;

                    textBlock.FontSize = 22;
                    textBlock.VerticalAlignment = VerticalAlignment.Center;


                    grid.Children.Add(BorderImage);
                    grid.Children.Add(textBlock);
                    grid.Visibility = Visibility.Collapsed;
                    _PriveVoView.AddControl(grid);
                    break;
                    #endregion
                case PriveVoADShow.Images:
                    #region 图片广告
                    image = new Image();
                    image.Width = screen[0];
                    image.Height = screen[1];
                    image.Stretch = Stretch.Fill;
                    image.Margin = new Thickness(0);


                    // img_url1 is used when present, and img_url is the fallback when it is empty.
                    image.Source = new BitmapImage(new Uri(string.IsNullOrEmpty(adcontent.img_url1) ? adcontent.img_url + "?&random=" + DateTime.Now.Ticks.ToString() : adcontent.img_url1 + "?&random=" + DateTime.Now.Ticks.ToString()));
                    image.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);
                    image.ImageOpened += new EventHandler<RoutedEventArgs>(image_ImageOpened);
                    image.Visibility = Visibility.Collapsed;
                    _PriveVoView.AddControl(image);
                    break;
                    #endregion
                case PriveVoADShow.HTML5:
                    #region html

                    string strHTML = null;
                    c = new Color()
                    {
                        R = (byte)PriveVoView.extra.background_color_rgb.red,
                        G = (byte)PriveVoView.extra.background_color_rgb.green,
                        B = (byte)PriveVoView.extra.background_color_rgb.blue,

                    };


                    // Alpha is left at 0 in both colors. For example, red 255, green 0, blue 0
                    // prints as "#00FF0000" and becomes "#FF0000" after Remove(1, 2).
                    Color c1 = new Color()
                    {
                        R = (byte)PriveVoView.extra.text_color_rgb.red,
                        G = (byte)PriveVoView.extra.text_color_rgb.green,
                        B = (byte)PriveVoView.extra.text_color_rgb.blue,

                    };
                    webb = new WebBrowser();
                    webb.Background = new SolidColorBrush(Colors.Black);
                    // A color's text is #AARRGGBB; HTML reads #RRGGBB.
                    strHTML = "<html><body bgcolor=\"" + c.ToString().Remove(1, 2) +  "\"><p><font color=\"" + c1.ToString().Remove(1, 2) + "\">";
                    strHTML += adcontent.ad_text;
                    strHTML += "</font></p></body></html>";
                    webb.NavigateToString(Common.Common.ConvertExtendedASCII(strHTML));
                    webb.Width = screen[0];
                    webb.Height = screen[1];
                    webb.Visibility = Visibility.Collapsed;
                    // Removing before adding keeps a single LoadCompleted subscription.
                    webb.LoadCompleted -= webb_LoadCompleted;
                    webb.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(webb_LoadCompleted);
                    _PriveVoView.AddControl(webb);

                    break;
                    #endregion
                case PriveVoADShow.GIF:
                    #region GIF
                    try
                    {
                        webb = new WebBrowser();
                        // Wraps the image in a page whose viewport and img tag are both sized to
                        // screen, so the GIF plays inside a WebBrowser.
                        strHTML = "<html><head>"
                        + "<meta name=\"viewport\" content=\" width=" + screen[0] + ", height=" + screen[1]
                        + ", initial-scale=1.5, user-scalable=yes\"/><title>priveVo Ad</title></head>"
                        + "<p style=\"text-align:left\" /><body style=\"margin:0px 0px\">" + "<img src=\""
                        + (string.IsNullOrEmpty(adcontent.img_url1) ? adcontent.img_url + "?&random=" + DateTime.Now.Ticks.ToString() : adcontent.img_url1 + "?&random=" + DateTime.Now.Ticks.ToString())
                        + "\" width=\"" + screen[0] + "\" height=\"" + screen[1] + "\" style=\"vertical-align:middle\"/></body></html>";

                        webb.Width = screen[0];
                        webb.Height = screen[1];
                        webb.Visibility = Visibility.Collapsed;
                        webb.NavigateToString(strHTML);
                        webb.NavigationFailed -= new System.Windows.Navigation.NavigationFailedEventHandler(webb_NavigationFailed);
                        webb.NavigationFailed += new System.Windows.Navigation.NavigationFailedEventHandler(webb_NavigationFailed);
                        webb.LoadCompleted -= new System.Windows.Navigation.LoadCompletedEventHandler(webb_LoadCompleted);
                        webb.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(webb_LoadCompleted);
                        _PriveVoView.AddControl(webb);
                    }
                    catch
                    {
                        // An error while building the browser or page reports failure instead of
                        // adding a control.
                        Error();
                    }
                    break;
                    #endregion
            }
            // Set on every path through the switch, including an ad_type that no branch matched.
            PriveVoView.Showheight = screen[1];
        }

        /// <summary>
        /// A failed image download counts as a failed ad.
        /// </summary>
        void image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            Error();
        }

        private void image_ImageOpened(object sender, RoutedEventArgs e)
        {
            replaceAD();
        }
        private void replaceAD()
        {
            // ImageTitle reveals the whole grid; the Images branch reveals the image itself.
            if (adcontent.ad_type == (int)PriveVoADShow.ImageTitle)
                grid.Visibility = Visibility.Visible;
            else
                image.Visibility = Visibility.Visible;
            _PriveVoView.AdReplace();
            BindingButtonEvent();
        }
        void webb_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {

            // The check is needed because both web branches share this handler, while the image
            // branches never subscribe it.
            if (adcontent.ad_type == (int)PriveVoADShow.HTML5 || adcontent.ad_type == (int)PriveVoADShow.GIF)
            {
                webb.Visibility = Visibility.Visible;
                _PriveVoView.AdReplace();
                BindingButtonEvent();
            }
        }
        private MediaPlayerLauncher mpl;
        void webb_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            Error();
        }

        /// <summary>
        /// Removing and then adding keeps one subscription. Delegates to the same method on the
        /// same instance compare equal, so repeated load events do not make one tap call click
        /// several times.
        /// </summary>
        private void BindingButtonEvent()
        {
            _PriveVoView.MouseLeftButtonUp -= new MouseButtonEventHandler(AdButtonClick);
            _PriveVoView.MouseLeftButtonUp += new MouseButtonEventHandler(AdButtonClick);
        }
    }
}
