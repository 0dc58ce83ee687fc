using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using Microsoft.Phone.Net.NetworkInformation;
using PhoneHost;
using ShouJiLingShengKu_Client_ChaoLiu;
using Xunit;

namespace Tests.Ringtone
{
    /// <summary>The ringtone client's jobs, driven as a user would on the phone stand-in.</summary>
    public class RingtoneTests
    {
        const string App = "ShouJiLingShengKu_Client_ChaoLiu";
        const string NoNetwork = "没有找到可用的网络";

        /// <summary>Launches with no favourites and waits for the first page of the default list.</summary>
        static Phone Start()
        {
            // Favourites are emptied before launch, so the favourites tests start from nothing.
            Favourites("");
            var phone = TestPhone.Launch(App);
            // The #101011 footer appears below page 1 of the list (page 2's is #101012), so its
            // arrival means the first page is in. The short wait lets the screen settle.
            Assert.True(phone.WaitFor("#101011"));
            phone.Wait(50);
            phone.Screen();
            TestPhone.Requests();
            return phone;
        }

        /// <summary>
        /// When content is given, the file is rewritten first, since FileMode.Create truncates it.
        /// Either way the file's text is read back, so a null content only reads.
        /// </summary>
        static string Favourites(string content = null)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (content != null)
                    using (var w = new StreamWriter(store.OpenFile("MyFavite.txt", FileMode.Create))) w.Write(content);
                using (var r = new StreamReader(store.OpenFile("MyFavite.txt", FileMode.Open))) return r.ReadToEnd();
            }
        }

        static string[] Rows(string screen)
        {
            // Each row is a StackPanel whose id is 5555555 followed by the row's tone id, with the
            // name as its first Button. For example, StackPanel #55555552 followed by Button
            // "森林溪水" yields 森林溪水. Names come back in screen order.
            return Regex.Matches(screen, "StackPanel #5555555\\d+\\s+Button \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();
        }

        static void Relist(Phone phone, string category, string row)
        {
            // Tapping a category replaces the list. Waiting for a row known to be in it tells when
            // the reply has arrived.
            phone.Tap(category);
            Assert.True(phone.WaitFor(row));
            phone.Wait(50);
        }

        /// <summary>The screens until they match (a reply's message box comes a moment after the tap).</summary>
        static string Shows(Phone phone, string pattern)
        {
            string screen = "";
            // Up to 100 rounds of 50 ms, about five seconds. The screens are joined because each
            // read returns only what is new. If the pattern never shows, the joined text is
            // returned for the caller's assertion to fail on.
            for (int i = 0; i < 100 && !Regex.IsMatch(screen, pattern); i++)
            {
                phone.Wait(50);
                screen += phone.Screen();
            }
            return screen;
        }

        /// <summary>Playback restarts at every end; back (ok) stops it so no player is left looping.</summary>
        static void Leave(Phone phone)
        {
            // With no answer set, the exit prompt is answered OK, so the app must close.
            phone.Back();
            Assert.True(phone.Closed);
        }

        [Fact]
        public void StartListsTheFirstPageWithEveryFieldAndTheMoreFooter()
        {
            // Reads the request log before launch, since Start would already have loaded page 1
            // and cleared the log.
            TestPhone.Requests();
            var phone = TestPhone.Launch(App);
            Assert.True(phone.WaitFor("#101011"));
            phone.Wait(50);
            var screen = phone.Screen();
            // Page 1 with type -1 is the default list.
            Assert.Contains(TestPhone.Requests(), r => r.Contains("/list.ashx?page=1&type=-1 -> 200"));
            Assert.Equal(10, Rows(screen).Length);
            Assert.Matches("Button \"清晨鸟鸣\"\\s+StackPanel\\s+TextBlock \"大小:3.9KB\"\\s+TextBlock \"格式:mp3\"\\s+TextBlock \"自然之声\"\\s+TextBlock \"人气:\\d+\"", screen);
            // After the tenth row's hidden panel comes the footer, with its hidden busy bar and
            // the 更多 link.
            Assert.Matches("#777777710 \\[collapsed\\]\\s+StackPanel\\s+StackPanel #101011\\s+ProgressBar #pbar101011 value 0 \\(busy\\) \\[collapsed\\]\\s+HyperlinkButton \"更多\"", screen);
        }

        [Fact]
        public void CategoriesListTheirOwnTonesOnTheResultItem()
        {
            var phone = Start();
            Relist(phone, "分类9", "火车汽笛");
            var page = (Default)phone.CurrentPage;
            // Listing a category makes the tab's second item, the results, the default one.
            Assert.Same(page.Tab.Items[1], page.Tab.DefaultItem);
            Assert.Equal(new[] { "闹钟铃", "钟声", "火车汽笛" }, Rows(phone.Screen()));
            Relist(phone, "分类3", "海浪声");
            var screen = phone.Screen();
            Assert.Equal(new[] { "清晨鸟鸣", "森林溪水", "海浪声" }, Rows(screen));
            // 分类3 has only three tones on one page, so there is no 更多 footer.
            Assert.DoesNotContain("更多", screen);
            var requests = TestPhone.Requests();
            // Category n is sent as type=T_n.
            Assert.Contains(requests, r => r.Contains("type=T_9 -> 200"));
            Assert.Contains(requests, r => r.Contains("type=T_3 -> 200"));
        }

        [Fact]
        public void SearchMatchesNameOrSingerAndAnswersEmptyAndUnmatchedKeywords()
        {
            var phone = Start();
            phone.Tap("搜索");
            // An empty keyword is answered at once with a prompt, with no wait for any reply.
            Assert.Contains("message box: 请输入关键字", phone.Screen());
            phone.Type("KeyText", "小胖");
            phone.Tap("搜索");
            Assert.True(phone.WaitFor("心跳"));
            phone.Wait(50);
            // None of these four names contains 小胖, so the match comes from another field of the
            // tone.
            Assert.Equal(new[] { "欢快口哨", "猫咪叫", "童谣", "心跳" }, Rows(phone.Screen()));
            phone.Type("KeyText", "夜曲");
            phone.Tap("搜索");
            Assert.True(phone.WaitFor("蟋蟀夜曲"));
            phone.Wait(50);
            Assert.Equal(new[] { "萨克斯夜曲", "蟋蟀夜曲" }, Rows(phone.Screen()));

            phone.Type("KeyText", "没有这个");
            phone.Tap("搜索");
            // Shows is used here because the message box follows the reply.
            var screen = Shows(phone, "没有搜索结果");
            Assert.Contains("message box: 对不起......  没有搜索结果", screen);
            // An unmatched search leaves no rows from the earlier result on screen.
            Assert.Empty(Rows(screen));
            // The keyword is sent whole: spaces and '&' are part of it, not the end of the query.
            phone.Type("KeyText", "小胖 & 猫");
            phone.Tap("搜索");
            screen = Shows(phone, "没有搜索结果");
            Assert.Contains("message box: 对不起......  没有搜索结果", screen);
            Assert.Empty(Rows(screen));
            phone.Type("KeyText", "");
            phone.Tap("搜索");
            Assert.Contains("message box: 请输入关键字", phone.Screen());
        }

        [Fact]
        public void OpeningARowDownloadsPlaysAndCountsItAndTappingAgainClosesIt()
        {
            var phone = Start();
            // Reads the popularity count shown for 森林溪水 before opening it. [^人]+ skips from the
            // name to its first 人气 field.
            int shown = int.Parse(Regex.Match(phone.Screen(), "森林溪水\"[^人]+人气:(\\d+)").Groups[1].Value);
            phone.Tap("森林溪水");
            // The bar, reset after the download, follows the playing tone.
            Assert.True(phone.WaitFor("MediaElement #MediaElement1 Playing"));
            // (?!0\s) accepts any bar value except 0, so a match means the bar has moved since the
            // reset.
            var screen = Shows(phone, "ProgressBar #66666662 value (?!0\\s)");
            Assert.Matches("StackPanel #77777772\\s+ProgressBar #66666662 value (?!0\\s)", screen);
            var requests = TestPhone.Requests();
            // Opening a row sends a digg for its id and downloads its tone, 8064 bytes, into
            // cache.mp3.
            Assert.Contains(requests, r => r.Contains("/digg.ashx?id=2 -> 200"));
            Assert.Contains(requests, r => r.Contains("/tones/tone2.mp3 -> 200"));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile("cache.mp3", FileMode.Open, FileAccess.Read))
                Assert.Equal(8064, file.Length);

            // A second tap on the open row collapses its panel and closes the player.
            phone.Tap("森林溪水");
            screen = phone.Screen();
            Assert.Contains("#77777772 [collapsed]", screen);
            Assert.Contains("MediaElement #MediaElement1 Closed", screen);
            Relist(phone, "分类3", "森林溪水");
            // After relisting, the count is one higher: a shown 人气:41 must now read 人气:42.
            Assert.Contains("人气:" + (shown + 1), phone.Screen());
        }

        [Fact]
        public void OpeningAnotherRowBeforeADownloadEndsLoadsOnlyThatRowsTone()
        {
            var phone = Start();
            var page = (Default)phone.CurrentPage;
            var loaded = new List<long>();
            // Records cache.mp3's length each time the player starts opening a file.
            TestPhone.Ui(() => page.MediaElement1.CurrentStateChanged += (s, e) =>
            {
                if (page.MediaElement1.CurrentState == MediaElementState.Opening)
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    using (var file = store.OpenFile("cache.mp3", FileMode.Open, FileAccess.Read))
                        loaded.Add(file.Length);
            });
            // Both taps run in one UI-thread call, so the second row opens before the first row's
            // download can finish.
            TestPhone.Ui(() => { phone.Tap("海浪声"); phone.Tap("八音盒"); });
            Assert.True(phone.WaitFor("MediaElement #MediaElement1 Playing"));
            phone.Wait(300);
            // The player opened once only, with the 4032-byte file of the second row; the first
            // row's download never reached it.
            Assert.Equal(new long[] { 4032 }, loaded);
            Leave(phone);
        }

        [Fact]
        public void AFailedListReplySaysSoAndTheAppCarriesOn()
        {
            var phone = Start();
            string url = Helper.InterfaceUrl;
            // Any page and type now go to gone.ashx, a path whose reply fails.
            Helper.InterfaceUrl = "http://ringtone.example/gone.ashx?page={0}&type={1}";
            try
            {
                phone.Tap("分类3");
                var screen = Shows(phone, "数据请求错误");
                Assert.Contains("message box: Sorry  数据请求错误,请重试.", screen);
                // The main progress bar is hidden again after the failure.
                Assert.Contains("ProgressBar #MainProgressBar value 0 (busy) [collapsed]", phone.Screen());
            }
            finally
            {
                Helper.InterfaceUrl = url;
            }
            // With the address restored, the same category lists again.
            Relist(phone, "分类3", "海浪声");
        }

        [Fact]
        public void FavouritesAreAddedNewestFirstListedAndDeletedOnlyOnOk()
        {
            var phone = Start();
            phone.Tap("收藏");
            // An empty favourites list is reported in a message box rather than shown.
            Assert.Contains("message box: 收藏列表为空", phone.Screen());
            Relist(phone, "分类3", "海浪声");
            phone.Tap("清晨鸟鸣");
            // imgs/i12.png is the favourite button of the row just opened.
            phone.Tap("imgs/i12.png");
            phone.Tap("海浪声");
            phone.Tap("imgs/i12.png");
            Assert.Equal(2, Regex.Matches(phone.Screen(), "message box: 收藏成功").Count);
            // Records are split on the full-width '｜'. The newest, 海浪声, comes first.
            var records = Favourites().Split('｜');
            Assert.Equal(2, records.Length);
            Assert.Contains("海浪声", records[0]);
            Assert.Contains("清晨鸟鸣", records[1]);

            phone.Tap("收藏");
            Assert.Equal(new[] { "海浪声", "清晨鸟鸣" }, Rows(phone.Screen()));
            phone.Tap("海浪声");
            phone.Tap("imgs/i12.png");
            // A tone already in the list is refused.
            Assert.Contains("message box: 收藏错误  此铃声已在收藏列表中", phone.Screen());
            // The next confirmation is answered Cancel, so the delete that follows must leave the
            // file as it was.
            phone.Answer(false);
            phone.Tap("imgs/del.png");
            Assert.Contains("确认删除\"海浪声\"吗？ -> Cancel", phone.Screen());
            Assert.Equal(string.Join("｜", records), Favourites());
            // This time the prompt is answered OK, and only the first record, 海浪声, goes.
            phone.Tap("imgs/del.png");
            Assert.Equal(records[1], Favourites());
            Assert.Equal(new[] { "清晨鸟鸣" }, Rows(phone.Screen()));
        }

        [Fact]
        public void DeletingAFavouriteRemovesOneEqualRecordAndKeepsTheOrder()
        {
            // With two equal records only the first goes. A record that is not there returns false
            // and changes nothing.
            Favourites("A｜B｜A");
            Assert.True(Helper.DeleteMyFavorite("A"));
            Assert.Equal("B｜A", Favourites());
            Assert.False(Helper.DeleteMyFavorite("C"));
            Assert.Equal("B｜A", Favourites());
        }

        [Fact]
        public void SetAsRingtoneIsRefusedBeforeADownloadAndSavesTheCacheAfterOne()
        {
            var phone = Start();
            try
            {
                DeviceNetworkInformation.IsNetworkAvailable = false;
                // With no network, opening a row reports it and downloads nothing, so
                // imgs/i13.png, the set-as-ringtone button, is refused.
                phone.Tap("八音盒");
                Assert.Contains(NoNetwork, phone.Screen());
                phone.Tap("imgs/i13.png");
                Assert.Contains("message box: 请稍等，数据还未加载完毕。", phone.Screen());
            }
            finally
            {
                DeviceNetworkInformation.IsNetworkAvailable = true;
            }
            // This tap closes the still-open 八音盒 row. 雨夜钢琴 then opens and downloads its tone.
            phone.Tap("八音盒");
            phone.Tap("雨夜钢琴");
            Assert.True(phone.WaitFor("MediaElement #MediaElement1 Playing"));
            phone.Tap("imgs/i13.png");
            var screen = phone.Screen();
            // The task gets the tone's name plus .mp3 and the cached file's isostore path, and the
            // app reports success.
            Assert.Contains("> SaveRingtoneTask: 雨夜钢琴.mp3 isostore:/cache.mp3", screen);
            Assert.Contains("> message box: 铃声保存成功！", screen);
            // Another row's set waits for that row's own download, not the tone already loaded.
            TestPhone.Ui(() => { phone.Tap("八音盒"); phone.Tap("imgs/i13.png"); });
            screen = phone.Screen();
            Assert.Contains("message box: 请稍等，数据还未加载完毕。", screen);
            Assert.DoesNotContain("SaveRingtoneTask", screen);
            Leave(phone);
        }

        [Fact]
        public void MoreAddsPagesBelowMovesTheFooterAndDropsItOnTheLastPage()
        {
            var phone = Start();
            // Each 更多 asks for the next page and adds its rows below, so there are 10 + 10 = 20
            // rows now.
            phone.Tap("更多");
            Assert.True(phone.WaitFor("#101012"));
            phone.Wait(50);
            var screen = phone.Screen();
            Assert.Equal(20, Rows(screen).Length);
            Assert.DoesNotContain("#101011", screen);
            // The footer has moved from #101011 to #101012, below row 20.
            Assert.Matches("#777777720 \\[collapsed\\]\\s+StackPanel\\s+StackPanel #101012", screen);
            phone.Tap("更多");
            Assert.True(phone.WaitFor("心跳"));
            phone.Wait(50);
            screen = phone.Screen();
            // Page 3 holds five rows, making 10 + 10 + 5 = 25. As the last page it gets no footer,
            // and page 4 is never asked for.
            Assert.Equal(25, Rows(screen).Length);
            Assert.DoesNotContain("#10101", screen);
            Assert.DoesNotContain("更多", screen);
            var requests = TestPhone.Requests();
            foreach (var page in new[] { 2, 3 })
                Assert.Contains(requests, r => r.Contains("/list.ashx?page=" + page + "&type=-1 -> 200"));
            Assert.DoesNotContain(requests, r => r.Contains("/list.ashx?page=4"));
        }

        [Fact]
        public void BackAsksFirstCancelStaysOkLeaves()
        {
            var phone = Start();
            // The next prompt is answered Cancel, so back keeps the app open.
            phone.Answer(false);
            phone.Back();
            Assert.False(phone.Closed);
            Assert.Contains("message box: 提醒: 您确定要退出<<手机铃声库>>吗？ -> Cancel", phone.Screen());
            Leave(phone);
            // Leave's prompt took the default answer, OK.
            Assert.Contains("-> OK", phone.Screen());
        }

        [Fact]
        public void WithoutANetworkNothingLoadsAndListsSaySo()
        {
            TestPhone.Requests();
            // The network is off before launch, so not even page 1 is fetched.
            DeviceNetworkInformation.IsNetworkAvailable = false;
            try
            {
                var phone = TestPhone.Launch(App);
                phone.Screen();
                phone.Tap("分类3");
                Assert.Contains(NoNetwork, phone.Screen());
                phone.Type("KeyText", "小胖");
                phone.Tap("搜索");
                var screen = phone.Screen();
                Assert.Contains(NoNetwork, screen);
                Assert.Empty(Rows(screen));
                // No request reached the ringtone service's host.
                Assert.DoesNotContain(TestPhone.Requests(), r => r.Contains("ringtone.example"));
            }
            finally
            {
                DeviceNetworkInformation.IsNetworkAvailable = true;
            }
        }
    }
}
