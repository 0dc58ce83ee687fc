/*
 * Shows a Smaato image banner by fetching it over HTTP and rendering it in a WebBrowser inside the
 * ad view. handle() first loads a hidden page whose script reports the browser's user agent
 * through ScriptNotify. That handler reads the publisher and ad space ids from the view's
 * configuration JSON and sends them, with the encoded user agent, to the request URL; xmlprocess
 * then parses the XML reply. A successful IMG ad with a LINK action becomes an HTML page sized to
 * screen, and when that page finishes loading the browser is revealed, the previous ad is replaced
 * and taps are hooked to click(). Any failure along the way ends in Error(), which hands control
 * back to the view's rotation.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using pridaTo.Model;

namespace pridaTo
{
    using System.Net;
    using Microsoft.Phone.Tasks;
    using pridaTo.Common;

    class SmaatoAdapter : AdsAdapter
    {

        rationsModel _ration;
        PriveVoView _PriveVoView;
        WebClient client;
        WebBrowserTask webBrowserTask;
        /// <summary>
        /// This field first holds the hidden user-agent browser and is later replaced by the
        /// browser that shows the banner.
        /// </summary>
        WebBrowser webb;

        /// <summary>
        /// ImageURL is the banner image, AdURL an optional beacon image loaded beside it, and Link
        /// the target that click() opens.
        /// </summary>
        string ImageURL;
        string AdURL;
        string Link;
        /// <summary>
        /// isClick limits AdClick reporting to once until finish() resets it; isShow marks that a
        /// banner page was built and is cleared once that page has loaded.
        /// </summary>
        bool isClick = false;
        bool isShow = false;
        /// <summary>
        /// Banner size in pixels, width then height, used for the viewport, the image and the
        /// browser.
        /// </summary>
        double[] screen = new double[2] { 480, 72 };

        internal SmaatoAdapter(PriveVoView PriveVoView, rationsModel ration)
        {
            _PriveVoView = PriveVoView;
            _ration = ration;
        }

        internal override void handle()
        {
            webb = new WebBrowser();
            webb.ScriptNotify -= new EventHandler<NotifyEventArgs>(webb_ScriptNotify);
            webb.ScriptNotify += new EventHandler<NotifyEventArgs>(webb_ScriptNotify);
            string html = @"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01 Transitional//EN"">
                        <html>
                        <head>
                        <script language=""JavaScript"" type=""text/JavaScript"">
                        function printUA() {
	                        window.external.notify(navigator.userAgent);
                        }
                        </script>
                        </head>
                        <body onload=""printUA();""></body>
                        </html>";
            webb.IsScriptEnabled = true;
            webb.Visibility = Visibility.Collapsed;
            // The browser navigates only inside the visual tree; ScriptNotify takes it out again.
            _PriveVoView.AddControl(webb);
            webb.NavigateToString(html);
        }

        internal override void finish()
        {
            _PriveVoView.MouseLeftButtonUp -= new MouseButtonEventHandler(AdButtonClick);
            isClick = false;
            isShow = false;
        }

        internal override void click()
        {
            // The view is told about a click only once per shown ad, but every tap opens Link
            // again in the phone's browser.
            if (!isClick)
            {
                isClick = true;
                _PriveVoView.AdClick();
            }
            
            webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri(this.Link);
            webBrowserTask.Show();
        }

        void webb_ScriptNotify(object sender, NotifyEventArgs e)
        {
            // The hidden browser is no longer needed once it has reported the user agent.
            _PriveVoView.RemoveControl(webb);
            try
            {
                // The pattern locates the type-35 entry in the view's configuration JSON, and
                // RegKey cuts out its key object holding PublisherId and AdSpaceId.
                string regkey = Common.Common.RegKey(_PriveVoView.getinfo, "\"type\":35,\"nname\":\".*\",\"weight\":\\d{1,3},\"priority\":\\d,\"key\":\\{\"PublisherId\":\"\\d+\",\"AdSpaceId\":\"\\d+\"}");
                SmaatoModel model = Common.Common.GetJsonToModel<SmaatoModel>(regkey);
                string ua = e.Value;
                string url = "http://soma.smaato.net/oapi/reqAd.jsp?";
                string enua = System.Net.HttpUtility.UrlEncode(ua);
                // The user agent is URL-encoded for the device parameter; the reply is handed to
                // xmlprocess as XML text.
                string query = "adspace=" + model.AdSpaceId+"&pub=" 
                    + model.PublisherId + "&beacon=true&device=" + enua + "&format=IMG&response=XML";
                client = new WebClient();
                client.DownloadStringAsync(new Uri(url + query));
                client.DownloadStringCompleted -= new System.Net.DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
                client.DownloadStringCompleted += new System.Net.DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
            }
            catch
            {
                Error();
            }
        }

        void client_DownloadStringCompleted(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
            try
            {
                // A transport error and any exception while processing the reply both fall back to
                // Error().
                if (e.Error == null)
                {
                    xmlprocess(e.Result);
                }
                else
                {
                    Error();
                }
            }
            catch
            {
                Error();
            }
        }

        void xmlprocess(string str)
        {
            try
            {
                XElement xele = XElement.Parse(str);

                // Reply elements are looked up in this namespace; if an element is missing, .Value
                // throws and the catch calls Error().
                XNamespace nameSpace = "http://soma.smaato.com/oapi/";

                string status = xele.Element(nameSpace + "status").Value;
                // Only a success status with an ad of type IMG whose action type is LINK produces
                // a banner; every other reply leaves isShow false.
                if (status == "success")
                {
                    xele = xele.Element(nameSpace + "ads").Element(nameSpace + "ad");

                    XAttribute xa1 = xele.Attribute("type");

                    if (xa1.Value == "IMG")
                    {
                        xa1 = xele.Element(nameSpace + "action").Attribute("type");
                        if (xa1.Value == "LINK")
                        {
                            this.ImageURL = xele.Element(nameSpace + "link").Value;
                            this.Link = xele.Element(nameSpace + "action").Attribute("target").Value;
                            // The beacon is optional; without one, AdURL is left unset.
                            if (xele.Element(nameSpace + "beacons") != null && xele.Element(nameSpace + "beacons").Element(nameSpace + "beacon") != null)
                                this.AdURL = xele.Element(nameSpace + "beacons").Element(nameSpace + "beacon").Value;
                            // A new browser replaces the user-agent browser in webb. Its page
                            // embeds the HTML-encoded image and beacon URLs, and the browser is
                            // sized to screen.
                            webb = new WebBrowser();

                            // 加载图片
                            string scripta = "<html><head><meta name=\"viewport\" content=\" width=" + screen[0] + ", height=" + screen[1] +
                                ", initial-scale=1.5, user-scalable=yes\"/><title>priveVo Ad</title></head><body style=\"margin:0px 0px;text-align:center\"><p><img src=\"" + System.Net.HttpUtility.HtmlEncode(ImageURL) + "\" border=\"0\" alt=\"\" width=\"" + screen[0]
                                + "\" height=\"" + screen[1] + "\" /><img border=\"0\" src=\"" + System.Net.HttpUtility.HtmlEncode(AdURL) + "\" alt=\"\" /></p></body></html>";
                            webb.Width = screen[0];
                            webb.Height = screen[1];
                            webb.NavigateToString(scripta);
                            // Showheight is a static member of PriveVoView, so this sets the value
                            // shared by all views, not only _PriveVoView.
                            PriveVoView.Showheight = screen[1];
                            webb.LoadCompleted -= new System.Windows.Navigation.LoadCompletedEventHandler(webb_LoadCompleted);
                            webb.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(webb_LoadCompleted);
                            // The browser stays collapsed until LoadCompleted, so a partly loaded
                            // page is not shown in place of the current ad.
                            webb.Visibility = Visibility.Collapsed;
                            _PriveVoView.AddControl(webb);
                            isShow = true;
                        }
                    }
                }
                if (!isShow)
                {
                    Error();
                }
            }
            catch
            {
                Error();
            }
        }

        /// <summary>
        /// With a ration, the view moves on to another ration through PriorityRefresh; without one,
        /// SettimerInterval(2, true) is called on the view.
        /// </summary>
        private void Error()
        {
            if (_ration != null)
                _PriveVoView.PriorityRefresh(_ration);
            else
                _PriveVoView.SettimerInterval(2, true);
        }

        void webb_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // LoadCompleted can fire for later navigations too; clearing isShow makes the reveal,
            // AdReplace and click binding happen only once per banner.
            if (isShow)
            {
                webb.Visibility = Visibility.Visible;
                _PriveVoView.AdReplace();
                BindingButtonEvent();
                isShow = false;
            }
        }

        private void AdButtonClick(object sender, EventArgs e)
        {
            click();
        }

        private void BindingButtonEvent()//广告的点击事件
        {
            // Removing before adding keeps at most one subscription, even if the binding runs more
            // than once.
            _PriveVoView.MouseLeftButtonUp -= new MouseButtonEventHandler(AdButtonClick);
            _PriveVoView.MouseLeftButtonUp += new MouseButtonEventHandler(AdButtonClick);
        }

    }
}
