/*
 * Tests the banner view's work flow against the ad server: going online, fetching the ad list, and
 * loading and showing a banner. It also covers the timer, retry, session expiry, no-fill and error
 * branches. Each test begins with Sdk.Launch or Sdk.Reset to return the SDK's statics to their
 * starting state. Several tests reach private members by reflection (the view's _ADTimer and
 * RequestController's GetAdListCompleted) to shorten waits or inject a server reply. Sdk.Clock
 * moves the last ad request back in time, so the fifteen-second gap before the next ad need not
 * pass in real time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Net.NetworkInformation;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Tools;
using Prironor.calnoNo.WindowsPhone.Views;
using Servers;
using Xunit;

namespace Tests.calnoNo
{
    /// <summary>The banner view of the example: online, ads, banner, refresh, and the branches they rest on.</summary>
    public class CalnoNoViewTests : IDisposable
    {
        public void Dispose() { Sdk.Reset(); }

        [Fact]
        public void LoadedViewGoesOnlineFetchesAnAdAndShowsItsBanner()
        {
            var phone = Sdk.Launch();
            Assert.True(Sdk.Wait("banner/show"));
            // The view's first load makes four server requests in order: online, the ad list, the
            // banner page and its show report.
            Assert.Equal("online ads banner banner/show", Sdk.Seen);
            // Either of the two ads the server offers may come first.
            Assert.Contains(Sdk.Banner(phone), new[] { "Fresh coffee, half price today", "New racing game, free trial" });
            Assert.Equal(new[] { "received", "loaded" }, Sdk.Events);
            Assert.Equal("MA", (string)CalnoNoServer.LastOnline["MA"]); // the platform type the online request is given
        }

        [Fact]
        public void AutoModeTimerAsksForTheNextAdOnlyFifteenSecondsAfterTheLast()
        {
            var phone = Sdk.Launch();
            Assert.True(Sdk.Wait("banner/show"));
            string first = Sdk.Banner(phone);
            int begun = 0;
            TestPhone.Ui(() =>
            {
                // Counting completions of the three storyboards shows how many banner change
                // animations ran.
                var view = (CalnoNoView)phone.CurrentPage.FindName("calnoNoView1");
                foreach (var name in new[] { "New_AD1", "New_AD2", "New_AD3" })
                    ((Storyboard)view.Resources[name]).Completed += (s, e) => begun++;
                // The auto mode timer is private, and cutting its interval to 100 ms lets it tick
                // several times within the 500 ms wait.
                var timer = (DispatcherTimer)typeof(CalnoNoView).GetField("_ADTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
                timer.Interval = TimeSpan.FromMilliseconds(100);
            });
            phone.Wait(500);
            // Ticks less than fifteen seconds after the last request ask the server for nothing.
            Assert.Equal("online ads banner banner/show", Sdk.Seen);

            // Moving the last request fifteen seconds back lets the next tick fetch a new ad.
            Sdk.Clock(15);
            Assert.True(Sdk.Wait("banner/show", 2));
            phone.Wait(300);
            Assert.Equal("online ads banner banner/show ads banner banner/show", Sdk.Seen);
            Assert.NotEqual(first, Sdk.Banner(phone));
            // Only one new ad round and one animation run although the timer keeps ticking,
            // because the new request restarts the fifteen-second count.
            Assert.Equal(1, begun);
        }

        [Fact]
        public void UnknownAppCodeEndsTheSdkRemovingTheViewAndNoNetworkEndsItAtOnce()
        {
            // The server does not know this app code, so online is answered as an invalid request,
            // after which the SDK exits and the view is removed from the page.
            var phone = Sdk.Launch("no-such-app");
            Assert.True(Sdk.WaitEvent("exit"));
            phone.Wait(100);
            Assert.DoesNotContain("CalnoNoView", phone.Screen());
            Assert.Equal("online", Sdk.Seen);
            // Here exit comes before the error event, whereas with no network the order is
            // reversed and nothing reaches the server.
            Assert.Equal(new[] { "exit", "kAErrorInvalidRequest" }, Sdk.Events);

            DeviceNetworkInformation.IsNetworkAvailable = false;
            try
            {
                // No wait is needed, since both events are expected by the time Launch returns.
                Sdk.Launch();
                Assert.Equal("", Sdk.Seen);
                Assert.Equal(new[] { "kAErrorNetworkError", "exit" }, Sdk.Events);
            }
            finally
            {
                // Restoring the network in finally keeps later tests online even if an assertion
                // fails.
                DeviceNetworkInformation.IsNetworkAvailable = true;
            }
        }

        [Fact]
        public void ExpiredSessionGoesOnlineAgainAndFetchesAFreshAd()
        {
            // Two one-second retry intervals replace the default list.
            Sdk.Launch(null, 1, 1);
            Assert.True(Sdk.Wait("banner/show"));
            // The server now treats the current session as expired, so the next ad list request
            // fails with a server error.
            CalnoNoServer.ExpireSessions();
            Sdk.Clock(15);
            TestPhone.Ui(() => RequestController.CalnoNo_NextAD());
            Assert.True(Sdk.Wait("banner/show", 2));
            // After the failed ads request, the SDK goes online again and repeats the ad list,
            // banner and show steps.
            Assert.Equal("online ads banner banner/show ads online ads banner banner/show", Sdk.Seen);
            Assert.Contains("kAErrorServerError", Sdk.Events);
        }

        [Fact]
        public void NoFillIsReportedAndNoBannerIsFetched()
        {
            CalnoNoServer.NoFill = true;
            try
            {
                var phone = Sdk.Launch();
                // No fill is reported as an error event, and the SDK requests no banner.
                Assert.True(Sdk.WaitEvent("kAErrorNoAdFill"));
                phone.Wait(300);
                Assert.Equal("online ads", Sdk.Seen);
                // RequestCompleted is set even though no ad came back.
                Assert.True(RequestController.RequestCompleted);
            }
            finally
            {
                // NoFill is static server state, so clearing it in finally protects later tests.
                CalnoNoServer.NoFill = false;
            }
        }

        [Fact]
        public void FailedOnlineRetriesAfterThirtySixtyNinetyAndHundredTwentySecondsThenExits()
        {
            Sdk.Reset();
            RequestController.WorkFlowStart(); // no app code: the SDK exits, the retry timer is set up
            var waits = new double[4];
            for (int i = 0; i < 4; i++)
            {
                // Each failure arms the retry timer with the next entry of the default list, so
                // the four calls read 30, 60, 90 and 120 seconds.
                RequestController.ReTryOnline("failed");
                Assert.True(Sdk.RetryTimer.IsEnabled);
                waits[i] = Sdk.RetryTimer.Interval.TotalSeconds;
            }
            // Stopping the timer keeps it from sending an online request during later tests.
            Sdk.RetryTimer.Stop();
            Assert.Equal(new double[] { 30, 60, 90, 120 }, waits);
            Assert.Equal(new[] { "exit" }, Sdk.Events);
            // With the intervals used up, a fifth failure raises exit a second time.
            RequestController.ReTryOnline("failed");
            Assert.Equal(new[] { "exit", "exit" }, Sdk.Events);
        }

        [Fact]
        public void BannerThatFailsToLoadIsNotReportedWhenTheNextAdLoads()
        {
            var phone = Sdk.Launch();
            Assert.True(Sdk.Wait("banner/show"));
            // an ad whose banner page the server does not have
            string reply = "{\"STEP\":\"2\",\"CF\":\"1\",\"MSG\":\"ok\",\"HN\":\"http://ad.adservice.example/page/\",\"IDL\":[{\"ID\":\"1009\",\"BU\":\"banner?id=1009\",\"AA\":{\"ADDR\":\"ad?id=1009\"}}]}";
            // GetAdListCompleted is private and static, and invoking it with this reply injects an
            // ad list as if the server had sent it.
            TestPhone.Ui(() => typeof(RequestController).GetMethod("GetAdListCompleted", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { reply }));
            // The server sees the banner request, but because it lacks the page, no banner/show
            // follows.
            Assert.True(Sdk.Wait("banner", 2));
            phone.Wait(300);

            Sdk.Clock(15);
            TestPhone.Ui(() => RequestController.CalnoNo_NextAD());
            Assert.True(Sdk.Wait("banner/show", 2));
            phone.Wait(500);
            // The missing banner adds only a banner entry, and the next ad then runs the full ads,
            // banner and show sequence.
            Assert.Equal("online ads banner banner/show banner ads banner banner/show", Sdk.Seen);
            // The failed banner still raised received but neither loaded nor an error event, and
            // the next ad's received and loaded follow it.
            Assert.Equal(new[] { "received", "loaded", "received", "received", "loaded" }, Sdk.Events);
        }

        [Fact]
        public void StartingAgainBeforeGoingOnlineSendsOneRegistrationPerRetry()
        {
            // The app code is unknown and the retries are one second each, so every online attempt
            // fails and schedules another.
            var phone = Sdk.Launch("no-such-app", 1, 1, 1);
            Assert.True(Sdk.WaitEvent("exit"));
            // The restart sends one online and the retry one more, for three in all, with no
            // duplicate from the restart.
            TestPhone.Ui(() => RequestController.WorkFlowStart());
            Assert.True(Sdk.Wait("online", 2));
            TestPhone.Ui(() => RequestController.ReTryOnline("failed"));
            Assert.True(Sdk.Wait("online", 3));
            // The extra second gives any further online request time to arrive before the count is
            // checked.
            phone.Wait(1000);
            Assert.Equal("online online online", Sdk.Seen);
        }

        [Fact]
        public void PageShownAgainAfterTheRetriesAreSpentGoesOnlineAndEndsAgain()
        {
            var phone = Sdk.Launch("no-such-app", 1);
            Assert.True(Sdk.WaitEvent("exit"));
            // Navigating to the page again makes a fresh view start the work flow, even though the
            // retries are spent.
            TestPhone.Ui(() => ((Frame)Application.Current.RootVisual).Navigate(new Uri("/CalnoNoPage.xaml", UriKind.Relative)));
            Assert.True(Sdk.Wait("online", 2));
            phone.Wait(300);
            Assert.Contains("calnoNo example", phone.Screen());
            Assert.DoesNotContain("CalnoNoView", phone.Screen());
            // Each start ends the same way, with exit followed by the invalid request error.
            Assert.Equal(new[] { "exit", "kAErrorInvalidRequest", "exit", "kAErrorInvalidRequest" }, Sdk.Events);
        }

        [Fact]
        public void PostedFormValuesReachTheServerAsWritten()
        {
            Sdk.Reset();
            string data = null;
            // Encrypt is repeated until its output contains '-', so the form value is sure to
            // carry a character that differs between URL-safe and plain base64.
            while (data == null || !data.Contains("-"))
                EnDnManager.Encrypt("{\"AI\":\"calnono-example\",\"SID\":\"form\"}", (text, action, uri) => data = text, null, "online");
            data = data.Replace('-', '+').Replace('_', '/'); // the same text in plain base64, which the server reads too
            string reply = null;
            // The dictionary is sent as form data, and a '+' in it must reach the server unaltered
            // for decryption to succeed there.
            var client = new MtRequestClient(new Dictionary<string, object> { { "data", data } });
            // A transport error becomes the reply text, so the wait ends and the assertion shows
            // the message.
            client.DownloadStringCompleted += (s, e) => { if (e.Error != null) reply = e.Error.Message; else EnDnManager.Decrypt(e.Result, r => reply = r); };
            client.DownloadStringAsync(new Uri(ConstDataController.BaseUri, "online"));
            Assert.True(TestPhone.Until(() => reply != null, 10000));
            // CF 1 is the value the server's successful replies carry, as in the ad list reply
            // injected above.
            Assert.Contains("\"CF\":\"1\"", reply);
        }
    }
}
