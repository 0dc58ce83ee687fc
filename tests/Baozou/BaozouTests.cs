using System.IO.IsolatedStorage;
using System.Linq;
using Baozou;
using PhoneHost;
using Xunit;

namespace Tests.Baozou
{
    /// <summary>The comic reader's jobs, driven as a user would on the phone stand-in.</summary>
    public class BaozouTests
    {
        static Phone OpenLatest()
        {
            var phone = TestPhone.Launch("Baozou");
            TestPhone.Requests();
            phone.Tap("最新");
            Assert.True(phone.WaitFor("picture 40x30"));
            phone.Wait(300);
            return phone;
        }

        static string Title(Phone phone) { return ((Test1)phone.CurrentPage).txtTitle.Text; }

        [Fact]
        public void StartShowsTheTilesAndMakesThePictureFolder()
        {
            var phone = TestPhone.Launch("Baozou");
            var screen = phone.Screen();
            Assert.Contains("HubTile #NewHeng \"最新\"", screen);
            Assert.Contains("HubTile #OffLine \"离线漫画\"", screen);
            Assert.Contains("HubTile #about \"应用介绍\"", screen);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.True(store.DirectoryExists("myPicture"));
        }

        [Fact]
        public void LatestDownloadsThreeAtATimeSavesThemAndFlicksThroughListingPages()
        {
            var phone = OpenLatest();
            var requests = TestPhone.Requests();
            Assert.Contains(requests, r => r.Contains("latest.json?page=1"));
            Assert.Equal(3, requests.Count(r => r.Contains("/pictures/")));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (var id in new[] { 5112, 5111, 5110 })
                    Assert.True(store.FileExists("myPicture/" + id + ".jpg"));
            Assert.False(string.IsNullOrEmpty(((Test1)phone.CurrentPage).txtTag.Text));

            var first = Title(phone);
            phone.Flick("image1", 180);
            phone.Wait(200);
            var second = Title(phone);
            Assert.NotEqual(first, second);
            phone.Flick("image1", 0);
            phone.Wait(200);
            Assert.Equal(first, Title(phone));

            // Past the batch the next batch is asked for; when the listing runs out, its next page.
            for (int i = 0; i < 3; i++) phone.Flick("image1", 180);
            phone.Wait(1000);
            requests = TestPhone.Requests();
            Assert.Contains(requests, r => r.Contains("latest.json?page=2"));
            Assert.DoesNotContain(requests, r => r.Contains(".gif"));
        }

        [Fact]
        public void PictureGesturesReachTheirHandlers()
        {
            var phone = OpenLatest();
            var scale = ((Test1)phone.CurrentPage).imgScale;
            phone.Drag("image1", 10, 5);
            Assert.Equal(10, scale.TranslateX);
            Assert.Equal(5, scale.TranslateY);
            phone.Tap("image1");
            Assert.Equal(0, scale.TranslateX);
            phone.DoubleTap("image1");
            Assert.Equal(0, scale.ScaleX);
            phone.Pinch("image1");
            var screen = phone.Screen();
            Assert.Contains("message box: 放", screen);
            Assert.Contains("message box: 缩", screen);
        }

        [Fact]
        public void OfflineListsEverySavedPicture()
        {
            var phone = OpenLatest();
            phone.Back();
            phone.Tap("离线漫画");
            phone.Wait(300);
            int saved;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                saved = store.GetFileNames("myPicture/*.jpg").Length;
            var list = ((Page1)phone.CurrentPage).list;
            Assert.True(saved >= 3);
            Assert.Equal(saved, list.Items.Count);
        }

        [Fact]
        public void AboutShowsTheText()
        {
            var phone = TestPhone.Launch("Baozou");
            phone.Tap("应用介绍");
            Assert.True(phone.WaitFor("十分感谢使用本应用"));
        }
    }
}
