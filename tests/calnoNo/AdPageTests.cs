/*
 * Tests the ad page that a tapped banner opens, and the JavaScript bridge actions that its links
 * call. Each test starts from Sdk.OpenAdPage or Sdk.Launch, so the SDK's statics begin fresh, and
 * Dispose resets them again afterwards. Checks use three sources: the ad server's request log as
 * condensed by Sdk.Seen, the SDK events recorded by Sdk.Events, and the phone's screen text. Tests
 * run one at a time because the assembly disables xUnit parallelization, and all of them share the
 * process-wide SDK state and server log.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prironor.calnoNo.WindowsPhone.Models;
using Prironor.calnoNo.WindowsPhone.Tools.JSInterActions;
using SkiaSharp;
using Xunit;

namespace Tests.calnoNo
{
    /// <summary>The ad page a banner tap opens, and the JS bridge actions its links call.</summary>
    public class AdPageTests : IDisposable
    {
        /// <summary>
        /// xUnit calls Dispose after every test, and Reset ends the app, clears the SDK statics and
        /// empties the request and event logs, so the next test starts clean.
        /// </summary>
        public void Dispose() { Sdk.Reset(); }

        [Fact]
        public void TappedBannerOpensItsAdPageCountingOneClickAndBackReportsTheEnd()
        {
            var phone = Sdk.OpenAdPage();
            // The ad page receives the ad's ID in its ADID query parameter, and it must match the
            // last banner?id that the server saw.
            Assert.Equal(Sdk.AdID, phone.CurrentPage.NavigationContext.QueryString["ADID"]);
            // Refresh reloads the ad page, so the server counts a second ad request, and
            // Wait("ad", 2) needs both of them.
            phone.Tap("refresh");
            Assert.True(Sdk.Wait("ad", 2));
            // Leaving the ad page reports ad/finish to the server before the example page comes
            // back.
            phone.Tap("back");
            Assert.True(Sdk.Wait("ad/finish"));
            Assert.True(phone.WaitFor("calnoNo example"));

            phone.Tap(Sdk.Banner(phone));
            Assert.True(phone.WaitFor("Save the picture"));
            phone.Back();
            Assert.True(phone.WaitFor("calnoNo example"));
            // The second visit adds only one more ad request, and going back from it sends no
            // ad/finish.
            Assert.Equal("online ads banner banner/show ad ad/show ad ad/finish ad", Sdk.Seen);
            // Only one clicked event is expected although the banner is tapped twice, while each
            // of the two ad page exits raises unloaded.
            Assert.Equal(new[] { "received", "loaded", "clicked", "unloaded", "unloaded" }, Sdk.Events);
        }

        [Fact]
        public void AdPageOpenedWithoutAnAdAddressGoesBackWithoutFailing()
        {
            var phone = Sdk.Launch();
            Assert.True(Sdk.Wait("banner/show"));
            // Any exception the app does not handle is captured into failure, so a crash in the ad
            // page shows up as a non-null value.
            Exception failure = null;
            EventHandler<ApplicationUnhandledExceptionEventArgs> caught = (s, e) => failure = e.ExceptionObject;
            Application.Current.UnhandledException += caught;
            try
            {
                // With no current ad address and an empty ADID, the ad page has nothing to load,
                // and it is expected to return to the example page.
                ConstDataController.CurrentADUri = string.Empty;
                TestPhone.Ui(() => ((Frame)Application.Current.RootVisual).Navigate(new Uri("/Prironor.calnoNo.WindowsPhone;component/Views/ADView.xaml?ADID=", UriKind.Relative)));
                Assert.True(phone.WaitFor("calnoNo example"));
                // The pause gives later UI thread work time to throw before failure is checked.
                phone.Wait(300);
                Assert.Null(failure);
            }
            finally
            {
                // Removing the handler in finally stops it from recording exceptions in later
                // tests, since Application.Current outlives each test.
                Application.Current.UnhandledException -= caught;
            }
        }

        [Fact]
        public void SensorsAnswerPrepareThenSendReadingsUntilClosed()
        {
            var phone = Sdk.OpenAdPage();
            phone.Tap("Accelerometer prepare");
            // Prepare answers through the page's callback with prepare set to true, and the screen
            // shows each callback as its name followed by the JSON.
            Assert.True(phone.WaitFor("accelerometer: [{\"prepare\":\"true\"}]"));
            phone.Tap("Accelerometer open");
            // The phone reports the accelerometer reading x 0, y 0, z -1, and that reading is sent
            // back to the page.
            Assert.True(phone.WaitFor("accelerometer: [{\"x\":\"0\",\"y\":\"0\",\"z\":\"-1\"}]"));
            phone.Tap("Accelerometer close");
            // Closing sets the manager's accelerometer reference back to null.
            Assert.Null(JSInterActionManager.accelerometer);

            phone.Tap("Compass prepare");
            Assert.True(phone.WaitFor("compass: [{\"prepare\":\"true\"}]"));
            phone.Tap("Compass open");
            // Only the start of the compass reply is matched, because the heading value is not
            // fixed.
            Assert.True(phone.WaitFor("compass: [{\"heading\":\""));
            phone.Tap("Compass close");
            // The screen is captured right after close and compared again 400 ms later, and an
            // unchanged screen shows that no further compass readings arrived.
            string shown = phone.Screen();
            phone.Wait(400);
            Assert.Equal(shown, phone.Screen());
        }

        [Fact]
        public void AnsweringActionsCallThePageBackWithTheirResults()
        {
            var phone = Sdk.OpenAdPage();
            // Entries come in pairs of link text and the callback text it must produce. Remember
            // this ad has no answer of its own, and its effect is checked by the next pair, which
            // reads the stored ad ID back.
            var answers = new[]
            {
                "SDK version", "version: [{\"version\":\"1.0\"}]",
                "Device info", "deviceInfo: [{\"sid\":\"" + DeviceDataController.DeviceID + "\",\"sdkVersion\":\"1.0\"",
                "Where am I", "location: [{\"lon\":\"116.4074\",\"lat\":\"39.9042\"}]",
                "Remember this ad", "",
                "Remembered ad", "getData: [{\"calnono_ad\": \"" + Sdk.AdID + "\"}]",
                "Take a photo", "camera: [{\"camera\":\"true\",\"img\":\"/9j/",
            };
            // Stepping by two makes i the link and i + 1 its expected answer, and passing the link
            // text as the assertion message makes a failure name the action.
            for (int i = 0; i < answers.Length; i += 2)
            {
                phone.Tap(answers[i]);
                Assert.True(phone.WaitFor(answers[i + 1]), answers[i]);
            }
        }

        [Fact]
        public void LauncherActionsOpenWhatThePageAsksFor()
        {
            var phone = Sdk.OpenAdPage();
            string id = Sdk.AdID;
            // The expected launcher text for each link embeds the current ad ID.
            foreach (var link in new[] { "Visit the site", "Mail us", "Get the app", "Send an SMS", "Call us" })
            {
                phone.Tap(link);
                phone.Back(); // from the launcher back to the app
            }
            phone.Tap("Vibrate");
            // Launcher and device actions are drawn on the screen as lines starting with "> ", so
            // the exact sequence proves each tap produced one line, in order.
            var shown = phone.Screen().Split('\n').Where(l => l.StartsWith("> "));
            Assert.Equal(new[]
            {
                "> WebBrowserTask: http://www.example.com/ad/" + id,
                "> EmailComposeTask: ads@example.com Ad " + id + " Tell me more",
                "> MarketplaceDetailTask: Applications 00000000-0000-0000-0000-00000000" + id,
                "> SmsComposeTask: 10086 AD" + id,
                "> PhoneCallTask: 4008001000 (Ad hotline)",
                "> vibrate: 300 ms",
            }, shown);

            // Saving opens a ViewImage page showing the 160x120 picture and reports success in a
            // message box, which the phone answers with OK.
            phone.Tap("Save the picture");
            Assert.True(phone.WaitFor("Image #image picture 160x120"));
            Assert.Equal("ViewImage", phone.CurrentPage.GetType().Name);
            Assert.Contains("> message box: 图片已保存到图片库 -> OK", phone.Screen());
            // The saved file is named ad.png but holds JPEG data, so the codec reads the format
            // from the bytes rather than from the name.
            using (var saved = SKCodec.Create(SavedPicture("ad.png")))
            {
                Assert.Equal(SKEncodedImageFormat.Jpeg, saved.EncodedFormat);
                Assert.Equal(new SKSizeI(160, 120), saved.Info.Size);
            }
        }

        [Fact]
        public void SavingAPictureThatCannotBeReadSavesNothingAndSaysSo()
        {
            var phone = Sdk.Launch();
            // Calls the save action directly on the UI thread, passing a null first argument and a
            // picture address the server does not have.
            TestPhone.Ui(() => new SaveImgAction().DoAction(null, new JSBody { ADDR = "http://ad.adservice.example/page/res/missing.png" }));
            // The message box appears only after the failed download, so the test polls for up to
            // ten seconds.
            Assert.True(TestPhone.Until(() => phone.Screen().Contains("> message box: 图片读取失败,未能保存 -> OK"), 10000));
            Assert.False(File.Exists(SavedPicture("missing.png")));
        }

        /// <summary>The phone's picture library keeps pictures in a Pictures folder beside the app's isolated storage.</summary>
        static string SavedPicture(string name)
        {
            // LocalApplicationData resolves under XDG_DATA_HOME, which TestPhone's static
            // constructor points at a fresh temp folder for each run.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pictures", name);
        }
    }
}
