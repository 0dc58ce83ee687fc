/*
 * Drives the example app's PriveVoPage through TestPhone and judges PriveVoView from outside. It
 * looks at which configuration hosts are asked, what lands in the IsolatedStorage settings, what
 * the ad servers queue in PriveVoServers.Received, and what the screen dump shows. Open writes a
 * cached configuration before Launch starts the app. Launch drains both request queues first, so
 * each test reads only its own traffic. Dispose detaches the view's timer tick and empties its
 * rations through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Examples;
using PhoneHost;
using pridaTo;
using pridaTo.Common;
using pridaTo.Model;
using Servers;
using Xunit;
using static Tests.TestPhone;

namespace Tests.pridaTo
{
    /// <summary>
    /// PriveVoView's jobs on the example page against the stand-in ad servers. The view keeps its
    /// country in statics and its configuration in the app's settings, so each test starts from the
    /// US with no cached configuration and the phone's location off.
    /// </summary>
    public class PriveVoViewTests : IDisposable
    {
        /// <summary>
        /// JSON fragment spliced into every cached extra block; its white text colour is what the
        /// HTML test expects to find as #FFFFFF.
        /// </summary>
        const string Colors = "\"background_color_rgb\":{\"red\":0,\"green\":0,\"blue\":0},\"text_color_rgb\":{\"red\":255,\"green\":255,\"blue\":255}";
        /// <summary>
        /// All four configuration hosts in the comma-separated form PRIVEVO_DOWN takes; setting
        /// this makes every configuration fetch fail.
        /// </summary>
        const string ConfigHosts = "cfg.adserver.com,cfg.adserver.org,cfg.adserver.net,cfg.adserver.mobi";

        public PriveVoViewTests()
        {
            // These statics outlive a test, and the location test sets them to a Chinese region,
            // so every test resets them.
            PriveVoConfig.Country = "US";
            PriveVoConfig.Province = PriveVoConfig.City = PriveVoConfig.Latitude = PriveVoConfig.Longitude = null;
            // PHONE_LOCATION off keeps the view in the US; only the location test supplies
            // coordinates.
            Environment.SetEnvironmentVariable("PHONE_LOCATION", "off");
            // With both caches cleared the view starts with no configuration, so tests that need
            // one write it through Open.
            Settings[Cache("US")] = Settings[Cache("CN")] = null;
        }

        /// <summary>
        /// Launch assigns this field even where a test shadows it with a local of the same name, so
        /// Dispose always reaches the last page opened.
        /// </summary>
        Phone phone;

        /// <summary>The page outlives the test: its view stops rotating and has no network left to take, so it asks no server again.</summary>
        public void Dispose()
        {
            // Environment variables are process-wide, so they are cleared before the next test
            // runs.
            Environment.SetEnvironmentVariable("PRIVEVO_DOWN", null);
            Environment.SetEnvironmentVariable("PHONE_LOCATION", null);
            var view = View(phone);
            // timer and rations are private fields reached by name, so renaming either breaks
            // Dispose for every test.
            Func<string, FieldInfo> field = name => typeof(PriveVoView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            var timer = (DispatcherTimer)field("timer").GetValue(view);
            Ui(() =>
            {
                // The handler is rebuilt as a delegate on this view instance, because removal
                // needs an equal delegate. It runs on the UI thread, where the timer fires.
                timer.Tick -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), view, "OnTimerTick");
                // An empty list leaves no network to pick if a tick or ad callback still arrives.
                field("rations").SetValue(view, new List<rationsModel>());
            });
            // Waits up to three seconds for the canvas to settle to at most one child.
            Until(() => Ui(() => Canvas(view).Children.Count) <= 1, 3000);
        }

        static IsolatedStorageSettings Settings { get { return IsolatedStorageSettings.ApplicationSettings; } }

        /// <summary>
        /// One key per country and app id, so the US and CN caches never overwrite each other.
        /// </summary>
        static string Cache(string country) { return "priveVo_OfflineCache_" + country + "_exampleappid0001"; }

        static string Ration(string nid, int type, int weight, int priority = 1, string key = null)
        {
            // key is inserted raw, so callers pass it already as JSON: a quoted string or an
            // object.
            return "{\"nid\":\"" + nid + "\",\"type\":" + type + ",\"nname\":\"n\",\"weight\":" + weight + ",\"priority\":" + priority + (key == null ? "" : ",\"key\":" + key) + "}";
        }

        /// <summary>The example page with this configuration cached for the US and current at the server (it answers ["empty"]).</summary>
        Phone Open(string extra, params string[] rations)
        {
            // Written before Launch so the view finds it at start; the rations strings are joined
            // into the array as given.
            Settings[Cache("US")] = "{\"extra\":{" + Colors + ",\"timestamp\":\"20130601110000\"," + extra + "},\"rations\":[" + string.Join(",", rations) + "]}";
            return Launch();
        }

        Phone Launch()
        {
            // Both queues are drained before the launch, so later reads hold only this start's
            // traffic.
            Received();
            TestPhone.Requests();
            return phone = TestPhone.Launch("Examples", "/PriveVoPage.xaml");
        }

        /// <summary>What the ad servers got since the last call: kind, query, " c=" sign header.</summary>
        static List<string> Received()
        {
            var list = new List<string>();
            string line;
            while (PriveVoServers.Received.TryDequeue(out line)) list.Add(Uri.UnescapeDataString(line));
            return list;
        }

        static PriveVoView View(Phone phone) { return ((PriveVoPage)phone.CurrentPage).priveVoView1; }

        /// <summary>
        /// The view's first visual child is the canvas that holds the ad content and its slide
        /// transform.
        /// </summary>
        static Canvas Canvas(PriveVoView view) { return Ui(() => (Canvas)VisualTreeHelper.GetChild(view, 0)); }

        static bool Until(Func<bool> done, int ms = 6000) { return TestPhone.Until(done, ms); }

        [Fact]
        public void ConfigurationIsFetchedFromAHostCachedAndShownAtOnceOnTheNextStart()
        {
            var phone = Launch();
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            // A start with no cache fetches once from a single cfg host, with no timestamp because
            // there is nothing to compare.
            Assert.Single(TestPhone.Requests(), r => r.StartsWith("[cfg.adserver.") && r.Contains("/getinfo.ashx?appid=exampleappid0001") && !r.Contains("timestamp"));
            Assert.Contains("\"timestamp\":\"20130601110000\"", (string)Settings[Cache("US")]);

            // Quick mode: the cached configuration rotates though no configuration host answers.
            Environment.SetEnvironmentVariable("PRIVEVO_DOWN", ConfigHosts);
            phone = Launch();
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            Assert.Contains(Received(), r => r.StartsWith("smaato "));
            Assert.Contains(TestPhone.Requests(), r => r.Contains("/getinfo.ashx?") && r.Contains("&timestamp=20130601110000"));
        }

        [Fact]
        public void EveryHostFailingInTurnLeadsToTheOfflineFileBannerForTheCountry()
        {
            Environment.SetEnvironmentVariable("PRIVEVO_DOWN", ConfigHosts);
            var phone = Launch();
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            var fetches = TestPhone.Requests().Where(r => r.Contains("/getinfo.ashx")).ToList();
            // Each of the four hosts is tried once, each answering 503, before the view falls
            // back.
            Assert.Equal(4, fetches.Count);
            Assert.Equal(4, fetches.Select(r => r.Split(']')[0]).Distinct().Count());
            Assert.All(fetches, r => Assert.EndsWith("-> 503", r));
            // banner_en holds cus2 and rec1; banner_cn cus1 and wel1.
            Assert.Contains(Received(), r => r.Contains("nid=cus2") || r.Contains("nid=rec1"));
            Assert.Contains("\"nid\":\"rec1\"", (string)Settings[Cache("US")]);
        }

        [Fact]
        public void AnUnreadableCachedConfigurationIsFetchedAfresh()
        {
            // An unparseable cache is treated as no cache: the view fetches without a timestamp
            // and overwrites the entry.
            Settings[Cache("US")] = "not a configuration";
            Launch();
            Assert.True(Until(() => TestPhone.Requests().Any(r => r.Contains("/getinfo.ashx?") && !r.Contains("timestamp"))));
            Assert.True(Until(() => ((string)Settings[Cache("US")]).Contains("\"timestamp\":\"20130601110000\""), 2000));
        }

        [Fact]
        public void ACachedConfigurationWithoutRationsLeavesTheViewRunning()
        {
            // An extra block without a rations array; the view must still send its timestamped
            // check and stay on screen.
            Settings[Cache("US")] = "{\"extra\":{" + Colors + ",\"timestamp\":\"20130601110000\",\"cycle_time\":30,\"adf\":0}}";
            var phone = Launch();
            Assert.True(Until(() => TestPhone.Requests().Any(r => r.Contains("/getinfo.ashx?") && r.Contains("&timestamp=20130601110000"))));
            phone.Wait(500);
            Assert.Contains("PriveVoView #priveVoView1", phone.Screen());
        }

        [Fact]
        public void RotationByWeightTakesTheOtherNetworkAfterTheCycleSlidingItInAtTheShownHeight()
        {
            // Equal weights of 50 and a 2-second cycle, so the second pick can only be the other
            // ration.
            var phone = Open("\"cycle_time\":2,\"transition\":3,\"adf\":0", Ration("wel1", 48, 50), Ration("rec1", 54, 50));
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            var shown = DateTime.Now;
            var view = View(phone);
            var canvas = Canvas(view);
            var slide = Ui(() => (TranslateTransform)canvas.RenderTransform);
            // The first ad starts 72 pixels down, and the storyboard named up slides it to 0
            // within two seconds.
            Assert.Equal(72, slide.Y);
            Assert.Equal("up", Ui(() => ((Storyboard)canvas.Resources["ADAnimation"]).GetValue(FrameworkElement.NameProperty)));
            Assert.True(Until(() => slide.Y == 0, 2000));

            string first = Received().Single(r => r.StartsWith("WelrovoAD ") || r.StartsWith("Recommend ")).Split(' ')[0];
            // A host width of 400 makes the view resize to a height of 54.
            Application.Current.Host.Content.Width = 400;
            Assert.True(Until(() => Ui(() => view.Height) == 54));
            // More than 1.5 seconds have passed, so the request read below belongs to the next
            // cycle, not the first load.
            Assert.True(DateTime.Now - shown > TimeSpan.FromSeconds(1.5));
            Assert.StartsWith(first == "WelrovoAD" ? "Recommend " : "WelrovoAD ", Assert.Single(Received(), r => r.StartsWith("WelrovoAD ") || r.StartsWith("Recommend ")));
        }

        [Fact]
        public void PriorityFillTakesThePreferredNetworkAndOnAFailedAdTheNextByPriority()
        {
            // Only the smaato host is down. smaato1 is requested but never gets an impression,
            // then the fill moves to rec1 and never reaches wel1.
            Environment.SetEnvironmentVariable("PRIVEVO_DOWN", "soma.smaato.net");
            var phone = Open("\"cycle_time\":30,\"adf\":35", Ration("wel1", 48, 30, 3), Ration("rec1", 54, 30, 2),
                Ration("smaato1", 35, 40, 1, "{\"PublisherId\":\"923000001\",\"AdSpaceId\":\"650000001\"}"));
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            var received = Received();
            Assert.Contains(received, r => r.StartsWith("request ") && r.Contains("nid=smaato1"));
            Assert.DoesNotContain(received, r => r.StartsWith("impression "));
            Assert.Contains(received, r => r.StartsWith("Recommend ") && r.Contains("nid=rec1"));
            Assert.DoesNotContain(received, r => r.StartsWith("WelrovoAD "));
        }

        [Fact]
        public void CustomServerAdsShowInEachLayout()
        {
            // Four equally weighted rations on a 1-second cycle. The screen is polled for up to
            // ten seconds until all four layouts have been seen, and the ones seen go into the
            // failure message.
            var phone = Open("\"cycle_time\":1,\"adf\":0", Ration("cus1", 9, 25), Ration("wel1", 48, 25), Ration("pre1", 27, 25), Ration("rec1", 54, 25));
            var layouts = new[] { "TextBlock \"Example Store: new arrivals every day\"", "WebBrowser \"Call us today: 400-000-0000\"", "#theCanvas\n          WebBrowser\n", "#theCanvas\n          Image picture 480x72" };
            var seen = new HashSet<string>();
            Assert.True(Until(() => { var s = phone.Screen(); seen.UnionWith(layouts.Where(s.Contains)); return seen.Count == 4; }, 10000), string.Join(", ", seen));
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
        }

        [Fact]
        public void WhenEveryNetworkComesBackBlankTheLastIsReportedBlankAndTheViewFails()
        {
            // Both rations come back blank, so the view reports ADFAILURE after asking each once.
            var phone = Open("\"cycle_time\":30,\"adf\":0", Ration("none1", 48, 50, 1), Ration("none2", 54, 50, 2));
            Assert.True(phone.WaitFor("ad ADFAILURE"));
            var received = Received();
            var asked = received.Where(r => r.StartsWith("WelrovoAD ") || r.StartsWith("Recommend ")).ToList();
            Assert.Equal(2, asked.Count);
            // The single blank report must name whichever ration was asked second, with its type.
            string last = asked[1].Contains("nid=none1") ? "nid=none1&type=48" : "nid=none2&type=54";
            Assert.Contains(last, received.Single(r => r.StartsWith("blank ")));
        }

        [Fact]
        public void TheHtmlAdWritesTheConfiguredTextColorAsHtmlReadsIt()
        {
            var phone = Open("\"cycle_time\":30,\"adf\":0", Ration("wel1", 48, 100));
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            var browser = Ui(() => Canvas(View(phone)).Children.OfType<Microsoft.Phone.Controls.WebBrowser>().Single());
            // The WebBrowser's private page field holds the HTML written into it; 255,255,255 must
            // appear as #FFFFFF.
            var page = (string)typeof(Microsoft.Phone.Controls.WebBrowser).GetField("page", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(browser);
            Assert.Contains("<font color=\"#FFFFFF\">", page);
        }

        [Theory]
        [InlineData("cus1", 9, "WebBrowserTask: http://www.example.com/store")]
        [InlineData("cus2", 48, "MarketplaceDetailTask: Applications 5b3c2e7a-0d1f-4c9e-9a61-2f8e4d7c1a00")]
        [InlineData("wel1", 27, "PhoneCallTask: 4000000000")]
        [InlineData("pre1", 54, "MediaPlayerLauncher: http://cus.adserver.example/media/trailer.mp4")]
        [InlineData("rec1", 48, "BingMapsTask: 39.9087,116.3974 zoom 5")]
        public void TappingTheAdReportsTheClickAndOpensItsLauncher(string nid, int type, string launcher)
        {
            // With weight 100 the single ration is the only ad shown.
            var phone = Open("\"cycle_time\":30,\"adf\":0", Ration(nid, type, 100));
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            phone.Tap("priveVoView1");
            var screen = phone.Screen();
            // The screen dump lists the opened launcher on a line starting with "> ", next to the
            // page's status text.
            Assert.Contains("> " + launcher + "\n", screen);
            Assert.Contains("TextBlock #adStatus \"ad clicked\"", screen);
            string click = null;
            // The click report arrives asynchronously, so the queue is polled for up to two
            // seconds.
            Assert.True(Until(() => (click = Received().FirstOrDefault(r => r.StartsWith("click "))) != null, 2000));
            Assert.Contains("nid=" + nid + "&type=" + type, click);
            // Only the own-server networks (not the custom one) sign their clicks.
            Assert.Equal(type != 9, click.Contains(" c="));
        }

        [Fact]
        public void RotationStopsWhileALauncherIsOpenAndResumesOnReturn()
        {
            var phone = Open("\"cycle_time\":2,\"adf\":0", Ration("rec1", 54, 100));
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            phone.Tap("priveVoView1");
            // Three seconds is past the 2-second cycle, yet only the request from before the tap
            // is there, so rotation pauses while the launcher is open.
            phone.Wait(3000);
            Assert.Single(Received(), r => r.StartsWith("Recommend "));
            phone.Back();
            // After Back, a new request comes within 1.5 seconds, so rotation has resumed.
            Assert.True(Until(() => Received().Any(r => r.StartsWith("Recommend ")), 1500));
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
        }

        [Fact]
        public void TappingTheCalnoNoBannerOpensItsAdPageAndRotationResumesWhenItCloses()
        {
            // The calnoNo SDK asks for one ad per 15 seconds a process; a new app process starts afresh.
            calnoNo.Sdk.Reset();
            // The SDK's rate limit is why the first success may take up to 15 seconds.
            var phone = Open("\"cycle_time\":2,\"adf\":0", Ration("calno1", 57, 100, 1, "\"calnono-example\""));
            Assert.True(phone.WaitFor("ad ADSUCCEED", 15000));
            // The banner's WebBrowser sits inside the SDK's BannerHost, so its name is read from
            // the screen dump and tapped.
            phone.Tap(Regex.Match(phone.Screen(), "#BannerHost\\s+WebBrowser \"([^\"]+)\"").Groups[1].Value);
            Assert.True(phone.WaitFor("app bar: back | refresh"));
            Assert.True(Until(() => Received().Any(r => r.StartsWith("click ") && r.Contains("nid=calno1&type=57")), 2000));
            phone.Wait(2500);
            // For 2.5 seconds with the ad page open, past the 2-second cycle, no new ad request is
            // made.
            Assert.DoesNotContain(Received(), r => r.StartsWith("request "));
            phone.Back();
            Assert.True(phone.WaitFor("PriveVoView #priveVoView1"));
            // Once the page closes, rotation resumes with calno1 requested again.
            Assert.True(Until(() => Received().Any(r => r.StartsWith("request ") && r.Contains("nid=calno1")), 2000));
        }

        [Fact]
        public void FinishingTheCalnoNoAdapterBeforeItsAdLoadsStopsItsFallbackTimer()
        {
            calnoNo.Sdk.Reset();
            // NoFill keeps the ad from loading, so the fallback timer is still running when finish
            // is called. NoFill is static, so the finally block restores it.
            CalnoNoServer.NoFill = true;
            try
            {
                // The current adapter is a private static of AdsAdapter. The test waits for a new
                // CalnoNoAdapter rather than one left by an earlier test.
                Func<object> adapter = () => typeof(AdsAdapter).GetField("adapter", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                var before = adapter();
                Open("\"cycle_time\":30,\"adf\":0", Ration("calno1", 57, 100, 1, "\"calnono-example\""));
                Assert.True(Until(() => adapter() is CalnoNoAdapter && adapter() != before));
                var fallback = (DispatcherTimer)typeof(CalnoNoAdapter).GetField("timeoutTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(adapter());
                Assert.True(Ui(() => fallback.IsEnabled));
                // finish is called on the UI thread, where the timer lives, and must leave
                // timeoutTimer disabled.
                Ui(() => ((CalnoNoAdapter)adapter()).finish());
                Assert.False(Ui(() => fallback.IsEnabled));
            }
            finally
            {
                CalnoNoServer.NoFill = false;
            }
        }

        [Fact]
        public void ImproveClickBringsTheNextAdTwoSecondsAfterTheReturn()
        {
            // With a 30-second cycle, a request within 3.5 seconds of returning can only come from
            // improve_click.
            var phone = Open("\"cycle_time\":30,\"improve_click\":true,\"adf\":0", Ration("rec1", 54, 100));
            Assert.True(phone.WaitFor("ad ADSUCCEED"));
            phone.Tap("priveVoView1");
            // Drains the tap's reports so only requests after Back count.
            Received();
            phone.Back();
            Assert.True(Until(() => Received().Any(r => r.StartsWith("Recommend ")), 3500));
        }

        [Fact]
        public void LocationSetsTheRegionSwitchesToTheCountrysConfigurationKeepingEachCountrysCacheAndReportsTheAudienceOnce()
        {
            // Coordinates in Beijing: the view must reverse-geocode them, take CN as its country
            // and fetch that configuration.
            Environment.SetEnvironmentVariable("PHONE_LOCATION", "39.9042,116.4074");
            var phone = Launch();
            Assert.True(Until(() => Received().Any(r => r.StartsWith("getinfo ") && r.Contains("country=CN"))));
            Assert.Equal(new[] { "北京市", "北京市", "CN" }, new[] { PriveVoConfig.Province, PriveVoConfig.City, PriveVoConfig.Country });
            // The CN configuration holds nine rations, so reaching that count shows the switch
            // took place.
            Assert.True(Until(() => Ui(() => View(phone)._DataModel.rations.Count) == 9));
            Assert.Contains("\"timestamp\":\"20130601110000\"", (string)Settings[Cache("US")]);
            Assert.Contains("\"timestamp\":\"20130601120000\"", (string)Settings[Cache("CN")]);
            // Half a second more lets a duplicate audience report arrive before the count is
            // checked.
            phone.Wait(500);
            var requests = TestPhone.Requests();
            Assert.Contains(requests, r => r.Contains("/geocode/json?latlng=39.9042,116.4074"));
            var audience = requests.Where(r => r.Contains("/Audiance.ashx")).ToList();
            Assert.Single(audience);
            // The report carries lower-case cn, the escaped province and city, then longitude
            // before latitude.
            Assert.Contains("&cn=cn&lc=" + Uri.EscapeDataString("北京市") + "," + Uri.EscapeDataString("北京市") + "&ll=116.4074,39.9042", audience[0]);
        }

        [Fact]
        public void SmaatoSmartMadAndCalnoNoEachShowInTurnWithTheirRequestAndImpressionReports()
        {
            // The calnoNo SDK asks for one ad per 15 seconds a process; a new app process starts afresh.
            calnoNo.Sdk.Reset();
            // Three networks at weights 33, 33 and 34 on a 1-second cycle, each of which must
            // reach the screen within 15 seconds.
            var phone = Open("\"cycle_time\":1,\"adf\":0", Ration("smad1", 26, 33, 1, "{\"AppID\":\"examplesmartmad1\",\"AdSpaceID\":\"90000001\"}"),
                Ration("smaato1", 35, 33, 2, "{\"PublisherId\":\"923000001\",\"AdSpaceId\":\"650000001\"}"), Ration("calno1", 57, 34, 3, "\"calnono-example\""));
            var networks = new[] { "AdView\n            TextBlock \"SmartMad ad\"", "#theCanvas\n          WebBrowser\n", "CalnoNoView" };
            var seen = new HashSet<string>();
            Assert.True(Until(() => { var s = phone.Screen(); seen.UnionWith(networks.Where(s.Contains)); return seen.Count == 3; }, 15000), string.Join(", ", seen));
            var received = new List<string>();
            // The trailing & keeps one nid from matching a longer nid that starts with it.
            Func<string, string, bool> got = (kind, nid) => received.Any(r => r.StartsWith(kind + " ") && r.Contains("nid=" + nid + "&"));
            Assert.True(Until(() =>
            {
                // Received empties the queue, so each poll appends to the list rather than
                // replacing it.
                received.AddRange(Received());
                return new[] { "smad1", "smaato1", "calno1" }.All(nid => got("request", nid) && got("impression", nid));
            }, 2000));
        }
    }
}
