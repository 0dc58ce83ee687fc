using System;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Net.NetworkInformation;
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
            Assert.Equal("online ads banner banner/show", Sdk.Seen);
            Assert.Contains(Sdk.Banner(phone), new[] { "Fresh coffee, half price today", "New racing game, free trial" });
            Assert.Equal(new[] { "received", "loaded" }, Sdk.Events);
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
                var view = (CalnoNoView)phone.CurrentPage.FindName("calnoNoView1");
                foreach (var name in new[] { "New_AD1", "New_AD2", "New_AD3" })
                    ((Storyboard)view.Resources[name]).Completed += (s, e) => begun++;
                var timer = (DispatcherTimer)typeof(CalnoNoView).GetField("_ADTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
                timer.Interval = TimeSpan.FromMilliseconds(100);
            });
            phone.Wait(500);
            Assert.Equal("online ads banner banner/show", Sdk.Seen);

            Sdk.Clock(15);
            Assert.True(Sdk.Wait("banner/show", 2));
            phone.Wait(300);
            Assert.Equal("online ads banner banner/show ads banner banner/show", Sdk.Seen);
            Assert.NotEqual(first, Sdk.Banner(phone));
            Assert.Equal(1, begun);
        }

        [Fact]
        public void UnknownAppCodeEndsTheSdkRemovingTheViewAndNoNetworkEndsItAtOnce()
        {
            var phone = Sdk.Launch("no-such-app");
            Assert.True(Sdk.WaitEvent("exit"));
            phone.Wait(100);
            Assert.DoesNotContain("CalnoNoView", phone.Screen());
            Assert.Equal("online", Sdk.Seen);
            Assert.Equal(new[] { "exit", "kAErrorInvalidRequest" }, Sdk.Events);

            DeviceNetworkInformation.IsNetworkAvailable = false;
            try
            {
                Sdk.Launch();
                Assert.Equal("", Sdk.Seen);
                Assert.Equal(new[] { "kAErrorNetworkError", "exit" }, Sdk.Events);
            }
            finally
            {
                DeviceNetworkInformation.IsNetworkAvailable = true;
            }
        }

        [Fact]
        public void ExpiredSessionGoesOnlineAgainAndFetchesAFreshAd()
        {
            Sdk.Launch(null, 1, 1);
            Assert.True(Sdk.Wait("banner/show"));
            CalnoNoServer.ExpireSessions();
            Sdk.Clock(15);
            TestPhone.Ui(() => RequestController.CalnoNo_NextAD());
            Assert.True(Sdk.Wait("banner/show", 2));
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
                Assert.True(Sdk.WaitEvent("kAErrorNoAdFill"));
                phone.Wait(300);
                Assert.Equal("online ads", Sdk.Seen);
                Assert.True(RequestController.RequestCompleted);
            }
            finally
            {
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
                RequestController.ReTryOnline("failed");
                Assert.True(Sdk.RetryTimer.IsEnabled);
                waits[i] = Sdk.RetryTimer.Interval.TotalSeconds;
            }
            Sdk.RetryTimer.Stop();
            Assert.Equal(new double[] { 30, 60, 90, 120 }, waits);
            Assert.Equal(new[] { "exit" }, Sdk.Events);
            RequestController.ReTryOnline("failed");
            Assert.Equal(new[] { "exit", "exit" }, Sdk.Events);
        }
    }
}
