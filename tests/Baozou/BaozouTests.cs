using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Baozou;
using Microsoft.Phone.Controls;
using PhoneHost;
using Xunit;

namespace Tests.Baozou
{
    /// <summary>The comic reader's jobs, driven as a user would on the phone stand-in.</summary>
    public class BaozouTests
    {
        /// <summary>
        /// The Requests() call comes before the tap, so a test's next Requests() includes listing
        /// page 1 and the first batch of pictures. The 300 ms wait gives that batch time to be
        /// saved before tests count files and requests.
        /// </summary>
        static Phone OpenLatest()
        {
            var phone = TestPhone.Launch("Baozou");
            TestPhone.Requests();
            phone.Tap("最新");
            Assert.True(phone.WaitFor("picture 40x30"));
            phone.Wait(300);
            return phone;
        }

        /// <summary>
        /// Tests compare this title before and after a flick to tell which picture is shown.
        /// </summary>
        static string Title(Phone phone) { return ((Test1)phone.CurrentPage).txtTitle.Text; }

        [Fact]
        public void StartShowsTheTilesAndMakesThePictureFolder()
        {
            var phone = TestPhone.Launch("Baozou");
            var screen = phone.Screen();
            Assert.Contains("HubTile #NewHeng \"最新\"", screen);
            Assert.Contains("HubTile #OffLine \"离线漫画\"", screen);
            Assert.Contains("HubTile #about \"应用介绍\"", screen);
            // The myPicture folder exists right after launch, before any picture has been
            // downloaded.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.True(store.DirectoryExists("myPicture"));
        }

        [Fact]
        public void LatestDownloadsThreeAtATimeSavesThemAndFlicksThroughListingPages()
        {
            var phone = OpenLatest();
            var requests = TestPhone.Requests();
            Assert.Contains(requests, r => r.Contains("latest.json?page=1"));
            // One listing page and exactly three picture downloads, each saved as
            // myPicture/<id>.jpg.
            Assert.Equal(3, requests.Count(r => r.Contains("/pictures/")));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (var id in new[] { 5112, 5111, 5110 })
                    Assert.True(store.FileExists("myPicture/" + id + ".jpg"));
            Assert.False(string.IsNullOrEmpty(((Test1)phone.CurrentPage).txtTag.Text));

            var first = Title(phone);
            phone.Flick("image1", 180);
            phone.Wait(200);
            var second = Title(phone);
            // After one forward flick the title must change, and one flick back must restore the
            // first.
            Assert.NotEqual(first, second);
            phone.Flick("image1", 0);
            phone.Wait(200);
            Assert.Equal(first, Title(phone));

            // Past the batch the next batch is asked for; when the listing runs out, its next page.
            for (int i = 0; i < 3; i++) phone.Flick("image1", 180);
            // Three more forward flicks pass the end of the batch. The second listing page must
            // have been asked for within the wait, and no .gif was ever fetched.
            phone.Wait(1000);
            requests = TestPhone.Requests();
            Assert.Contains(requests, r => r.Contains("latest.json?page=2"));
            Assert.DoesNotContain(requests, r => r.Contains(".gif"));
        }

        [Fact]
        public void FlickingThroughTheListingShowsEachPictureOnceAndStopsAtItsEnd()
        {
            var phone = OpenLatest();
            // Starts with the first picture's title, so nine forward flicks give 1 + 9 = 10
            // titles. Each flick is awaited for up to 5 s, because a flick past a batch waits on
            // downloads.
            var titles = new List<string> { Title(phone) };
            // 12 articles on three listing pages, two of them gifs: ten pictures to flick through.
            for (int i = 0; i < 9; i++)
            {
                var last = Title(phone);
                phone.Flick("image1", 180);
                Assert.True(TestPhone.Until(() => Title(phone) != last, 5000));
                titles.Add(Title(phone));
            }
            // Ten distinct titles means no picture was shown twice.
            Assert.Equal(10, titles.Distinct().Count());
            // Drops the screen log so far, so the check at the end sees only what the flick past
            // the tenth picture produced.
            phone.Screen();
            phone.Flick("image1", 180);
            phone.Wait(1000);
            var requests = TestPhone.Requests();
            var pictures = requests.Where(r => r.Contains("/pictures/")).ToList();
            // Ten picture requests with none repeated: each picture was downloaded exactly once
            // over the whole walk.
            Assert.Equal(10, pictures.Count);
            Assert.Equal(pictures.Count, pictures.Distinct().Count());
            // Pages 1 to 3 hold the twelve articles. Page 4 is asked for once when they run out,
            // page 5 never, and a message box tells the user nothing new was found.
            Assert.Single(requests, r => r.Contains("latest.json?page=4"));
            Assert.DoesNotContain(requests, r => r.Contains("latest.json?page=5"));
            Assert.Contains("message box: 没有抓到新的漫画", phone.Screen());
        }

        [Fact]
        public void FlicksWhileTheNextPageLoadsStartNothingMoreAndSkipNoPicture()
        {
            var phone = OpenLatest();
            // Two forward flicks leave the third picture showing, the last of the first batch.
            phone.Flick("image1", 180);
            phone.Flick("image1", 180);
            // Clears the request log, so the single listing request counted later is the one these
            // flicks cause.
            TestPhone.Requests();
            var page = (Test1)phone.CurrentPage;
            // Past the third picture the next listing page is asked for; a second flick comes before it arrives.
            TestPhone.Ui(() =>
            {
                // Both flicks are raised inside one UI-thread call, so the second reaches the page
                // before the listing reply can be handled.
                var listener = GestureService.Find(page.LayoutRoot);
                listener.RaiseFlick(page.LayoutRoot, 180);
                listener.RaiseFlick(page.LayoutRoot, 180);
            });
            phone.Wait(1000);
            // Only one listing request despite two flicks.
            Assert.Single(TestPhone.Requests(), r => r.Contains("latest.json"));
            var fourth = Title(phone);
            phone.Flick("image1", 180);
            // The fourth and fifth titles are sorted before comparing. The check then holds
            // whichever order they came in, while still requiring both: no picture was skipped.
            Assert.Equal(new[] { "暴走漫画", "食堂" }, new[] { fourth, Title(phone) }.OrderBy(t => t, StringComparer.Ordinal));
        }

        [Fact]
        public void PictureGesturesReachTheirHandlers()
        {
            var phone = OpenLatest();
            // imgScale is the transform the gesture handlers change.
            var scale = ((Test1)phone.CurrentPage).imgScale;
            phone.Drag("image1", 10, 5);
            Assert.Equal(10, scale.TranslateX);
            Assert.Equal(5, scale.TranslateY);
            // A tap returns the translation to zero.
            phone.Tap("image1");
            Assert.Equal(0, scale.TranslateX);
            phone.DoubleTap("image1");
            Assert.Equal(1, scale.ScaleX);
            phone.Drag("image1", 10, 5);
            // After another drag, a hold restores both the scale and the translation.
            phone.Hold("image1");
            Assert.Equal(1, scale.ScaleX);
            Assert.Equal(0, scale.TranslateX);
            // A pinch is checked only through the two message boxes it raises.
            phone.Pinch("image1");
            var screen = phone.Screen();
            Assert.Contains("message box: 放", screen);
            Assert.Contains("message box: 缩", screen);
        }

        [Fact]
        public void OfflineListsEverySavedPicture()
        {
            var phone = OpenLatest();
            // Back returns to the start page, where the offline tile is.
            phone.Back();
            phone.Tap("离线漫画");
            phone.Wait(300);
            int saved;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                saved = store.GetFileNames("myPicture/*.jpg").Length;
            var list = ((Page1)phone.CurrentPage).list;
            // The first batch alone saved three pictures, and the store may hold more from earlier
            // tests. The offline list must show one item per saved .jpg.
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
