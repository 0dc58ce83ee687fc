/*
 * Shows a scrollable list of ringtones and lets the user preview one, add it to or remove it from
 * a favourites store, and save it as a phone ringtone. Lists come from a remote interface page by
 * page, for a category, a search keyword or the initial load, or are built locally from the
 * favourites text read through Helper. A remote reply flows from initData to ResponseCallback on a
 * network thread and then to databind, which queues one CreateControlPanel call per row on the UI
 * thread and adds a "more" footer while pages remain. Opening a row through OnClick downloads its
 * tone into the isolated-storage file cache.mp3 with DownLoadFile, loads it into MediaElement1 and
 * lets Setting hand that file to the phone's save-ringtone task. The handlers share TYPESTRING,
 * the page counters, LastJsonString, CurrentProgressBar and CacheStream, and most of them stop
 * playback before they replace the list.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO;
using Microsoft.Phone.Tasks;
using System.Threading;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using System.Net;


namespace ShouJiLingShengKu_Client_ChaoLiu
{
    public partial class Default : PhoneApplicationPage
    {
        /// <summary>
        /// The progress bar inside the currently opened row. It shows download percent and then
        /// playback position. It is null until OnClick first opens a row.
        /// </summary>
        ProgressBar CurrentProgressBar;
        /// <summary>
        /// Selects what initData requests and how rows behave: "T_" plus a category tag, "S_" plus
        /// a search keyword, or "0" for the favourites list. "0" also adds a delete button to each
        /// row and makes favouriting refuse. It starts as "-1" for the first load.
        /// </summary>
        string TYPESTRING = "-1";

        /// <summary>
        /// The page to request next, starting at 1. Page 1 empties the list, and later pages are
        /// appended below it.
        /// </summary>
        int CurrentPageIndex = 1;
        /// <summary>
        /// Total pages reported by the first element of the last reply. It is reset to 1 whenever a
        /// new list starts.
        /// </summary>
        int TotalPageCount = 1;

        /// <summary>
        /// Raw JSON text of the row OnClick last handled, used to tell a second tap on the same row
        /// from a tap on another row. An empty string means no row is tracked.
        /// </summary>
        string LastJsonString = "";
        /// <summary>
        /// Set once the opened row's downloaded tone has been loaded into the player, and cleared
        /// when a row is opened. Setting refuses to hand the cache file to the phone until then.
        /// </summary>
        bool isDownLoad = false;
        /// <summary>
        /// The tone download in progress, cancelled and forgotten when another tap on a row comes
        /// first, so only the last opened row's tone reaches the cache and the player.
        /// </summary>
        WebClient DownWebClient;
        /// <summary>
        /// The cache file stream the player reads from. It stays open while the player uses it and
        /// is closed before the cache file is rewritten or loaded again.
        /// </summary>
        IsolatedStorageFileStream CacheStream;
        /// <summary>
        /// Set once the position poller runs; one poller serves every later playback.
        /// </summary>
        bool isPolling = false;

        public Default()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Requests CurrentPageIndex for the current TYPESTRING without blocking. The reply is
        /// handled by ResponseCallback.
        /// </summary>
        void initData()
        {
            if (CurrentPageIndex == 1)
            {
                ControlPanel.Children.Clear();
            }
            // The interface format gets the page number first and the type string second.
            // TYPESTRING is URL-encoded before it goes into the address.
            WebRequest request = WebRequest.Create(
            string.Format(Helper.InterfaceUrl, CurrentPageIndex.ToString(), HttpUtility.UrlEncode(TYPESTRING)));
            // The request object is passed as the async state so the callback can end it and read
            // the response.
            request.BeginGetResponse(new AsyncCallback(ResponseCallback), request);
        }

        /// <summary>
        /// Runs on a network thread, so databind must send every UI change through the dispatcher.
        /// A failed request or a reply that is not JSON is reported as a request error.
        /// </summary>
        void ResponseCallback(IAsyncResult result)
        {
            HttpWebRequest request = (HttpWebRequest)result.AsyncState;

            try
            {
                WebResponse response = request.EndGetResponse(result);
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The whole body is read as one string and parsed right here on the
                        // network thread. An exception thrown inside databind is therefore also
                        // caught below.
                        string strContent = reader.ReadToEnd();
                        databind(strContent);
                    }
                }
            }
            catch
            {
                // The message box and the spinner belong to the UI thread, so both are updated
                // through the dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("Sorry\n\n数据请求错误,请重试.\n");
                    MainProgressBar.Visibility = Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// Expects a JSON array whose first element carries the total page count in its "type"
        /// field and whose remaining elements are rows. For example, [{"type":"3"},{row},{row}]
        /// sets TotalPageCount to 3 and adds two rows.
        /// </summary>
        void databind(string result)
        {
            // An empty body means no results. The user is told so and the spinner is hidden.
            if (result == "")
            {
                Deployment.Current.Dispatcher.BeginInvoke(
                    new Action(
                      () =>
                      {
                          MessageBox.Show("对不起......\n\n没有搜索结果");
                          MainProgressBar.Visibility = Visibility.Collapsed;
                      })
                     );
                return;
            }

            JArray jsondata = JArray.Parse(result);

            // A parsed but empty array is reported as a request error rather than as no results.
            if (jsondata.Count == 0)
            {
                Deployment.Current.Dispatcher.BeginInvoke(
                                   new Action(
                                     () =>
                                     {
                                         MessageBox.Show("Sorry\n\n数据请求错误,请重试.\n");
                                         MainProgressBar.Visibility = Visibility.Collapsed;
                                     })
                                    );
                return;
            }

            for (int i = 0; i < jsondata.Count; i++)
            {
                try
                {
                    if (i == 0)
                    {
                        // The count is trimmed and converted. If it is not a number, the catch
                        // below ignores it and TotalPageCount keeps its earlier value, which is 1
                        // after any list reset.
                        TotalPageCount = Convert.ToInt32(jsondata[i]["type"].ToString().Trim());
                    }
                    else
                    {
                        // Each element is turned back into text and held in a new local. That way
                        // every queued lambda captures its own row instead of a shared loop value.
                        string contentString = jsondata[i].ToString();
                        Dispatcher.BeginInvoke(() => { CreateControlPanel(contentString); });
                    }
                }
                catch { }
            }

            // Queued after all the row builders, so the footer lands below this page's rows.
            if (TotalPageCount > 1)
            {
                Dispatcher.BeginInvoke(() => { CreateFootMore(); });
            }

            Dispatcher.BeginInvoke(() => { MainProgressBar.Visibility = Visibility.Collapsed; });

        }

        /// <summary>
        /// Loads page 1 of the category named by the hyperlink's Tag, after checking that some
        /// network is available.
        /// </summary>
        private void Category_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.GetNetStates() == "None")
            {
                MessageBox.Show("Sorry....        没有找到可用的网络\n请确认WIFI、3G、2G(GPRS)\n至少一项可以使用\n");
                return;
            }
            HyperlinkButton btn = (HyperlinkButton)sender;
            // Moves the tab control to its second item, where the list is shown, and scrolls the
            // list back to the top.
            Tab.DefaultItem = Tab.Items[1];
            MainProgressBar.Visibility = Visibility.Visible;
            ScrollViewer1.ScrollToVerticalOffset(0);
            ScrollViewer1.ScrollToHorizontalOffset(0);
            MainProgressBar.Visibility = Visibility.Visible;

            // For example, a Tag of "5" gives the type string "T_5".
            TYPESTRING = "T_" + btn.Tag.ToString();

            CurrentPageIndex = 1;
            TotalPageCount = 1;
            try
            {
                // Stops playback and detaches the player's source, zeroing the row's bar before
                // and after a 100 ms pause on the UI thread. If no row has been opened yet,
                // CurrentProgressBar is null and the exception is swallowed.
                CurrentProgressBar.Value = 0;
                MediaElement1.Stop();
                MediaElement1.Source = null;
                Thread.Sleep(100);
                CurrentProgressBar.Value = 0;
            }
            catch { }

            initData();

        }

        /// <summary>
        /// Builds one list row from the text of a single JSON object and appends it to ControlPanel
        /// in three parts: a grid with the name button and details, a hidden action panel, and a
        /// divider. Panels are named by prefix plus the row id so OnClick can find them; id "12"
        /// gives "777777712" for the action panel. Any parse failure or missing field drops the row
        /// silently.
        /// </summary>
        private void CreateControlPanel(string result)
        {

            try
            {
                // Empty pieces, such as those produced by splitting the favourites text, add
                // nothing.
                if (result == "")
                {
                    return;
                }
                // Wrapping the object in brackets lets it be parsed as a one-element array.
                string json = "[" + result + "]";
                JArray jsondata = JArray.Parse(json);

                // All eight fields are read, even though this method uses only some of them. A
                // missing key gives a null token, and calling ToString on it throws, which skips
                // the row.
                string id = jsondata[0]["id"].ToString().Trim();
                string type = jsondata[0]["type"].ToString().Trim();
                string name = jsondata[0]["name"].ToString().Trim();
                string singer = jsondata[0]["singer"].ToString().Trim();
                string format = jsondata[0]["format"].ToString().Trim();
                string size = jsondata[0]["size"].ToString().Trim();
                string url = jsondata[0]["url"].ToString().Trim();
                string show = jsondata[0]["show"].ToString().Trim();

                Grid itemLayout = new Grid();

                StackPanel sp1 = new StackPanel();
                sp1.Orientation = System.Windows.Controls.Orientation.Vertical;
                sp1.Name = "5555555" + id;
                Button button = new Button();
                button.Content = name;
                // The button keeps the row's raw JSON. OnClick compares this text with
                // LastJsonString and parses it again to find the row's panels.
                button.Tag = result;
                button.Foreground = new SolidColorBrush(Colors.Black);
                button.FontSize = 28;
                button.Style = (Style)Application.Current.Resources["NoBorderButton"];
                button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                button.Margin = new System.Windows.Thickness(-10, 0, 0, 0);
                button.Click += new RoutedEventHandler(OnClick);
                sp1.Children.Add(button);

                StackPanel sp11 = new StackPanel();
                sp11.Orientation = System.Windows.Controls.Orientation.Horizontal;
                sp11.Margin = new System.Windows.Thickness(25, 4, 0, 10);
                TextBlock tb = new TextBlock();
                tb.Width = 150;
                tb.Text = "大小:" + size;
                tb.FontSize = 13;
                tb.Foreground = (SolidColorBrush)Application.Current.Resources["Color3"];
                sp11.Children.Add(tb);

                TextBlock tb22 = new TextBlock();
                tb22.Text = "格式:" + format;
                tb22.Width = 150;
                tb22.FontSize = 13;
                tb22.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                tb22.Foreground = (SolidColorBrush)Application.Current.Resources["Color3"];
                sp11.Children.Add(tb22);
                sp1.Children.Add(sp11);
                itemLayout.Children.Add(sp1);

                // The singer and the popularity text share the grid cell with the name block. They
                // are right-aligned and kept apart vertically by top margins of 35 and 63.
                TextBlock tb1 = new TextBlock();
                tb1.Text = singer;
                tb1.FontSize = 16;
                tb1.Foreground = (SolidColorBrush)Application.Current.Resources["Color1"];

                tb1.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                tb1.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                tb1.Margin = new System.Windows.Thickness(0, 35, 0, 0);

                itemLayout.Children.Add(tb1);


                TextBlock tb2 = new TextBlock();
                tb2.Text = "人气:" + show;
                tb2.FontSize = 13;
                tb2.Foreground = (SolidColorBrush)Application.Current.Resources["Color2"];

                tb2.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                tb2.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                tb2.Margin = new System.Windows.Thickness(0, 63, 0, 0);

                itemLayout.Children.Add(tb2);


                StackPanel sp2 = new StackPanel();
                sp2.Orientation = System.Windows.Controls.Orientation.Vertical;
                sp2.Name = "7777777" + id;
                // The Tag starts as the integer 0. OnClick tests Tag.ToString() against "0", so
                // this value and the strings "0" and "1" that OnClick writes later all work.
                sp2.Tag = 0;//添加一个标记 用于展开与折叠
                AddProgressBarLayout(sp2, id, result);

                // The order matters for layout: details grid, then action panel, then divider, all
                // stacked in ControlPanel.
                ControlPanel.Children.Add(itemLayout);


                ControlPanel.Children.Add(sp2);

                //用于换行


                StackPanel huanhang = new StackPanel();

                // The divider is a fixed 420 by 16 strip painted with an unstretched image.
                huanhang.Width = 420;
                huanhang.Height = 16;
                huanhang.Margin = new System.Windows.Thickness(0, 0, 0, 15);
                ImageBrush imb = new ImageBrush();
                imb.Stretch = Stretch.None;
                BitmapImage bi = new BitmapImage(new Uri("imgs/i14.png", UriKind.Relative));
                bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                imb.ImageSource = bi;
                huanhang.Background = imb;



                ControlPanel.Children.Add(huanhang);


            }
            catch { }

        }

        /// <summary>
        /// Fills a row's action panel with a progress bar and a line of image buttons, and leaves
        /// the panel collapsed until OnClick opens it. The bar's name is "6666666" plus the id,
        /// which is how OnClick finds it and makes it CurrentProgressBar. Every button's Tag holds
        /// the row's JSON so its handler can identify the row.
        /// </summary>
        private void AddProgressBarLayout(StackPanel itemLayout, string id, string json)
        {
            try
            {
                ProgressBar progressBar = new ProgressBar();
                progressBar.Name = "6666666" + id;
                progressBar.Height = 5;
                progressBar.Width = 420;
                progressBar.Margin = new System.Windows.Thickness(6, 10, 0, 0);
                // The red background shows while the tone downloads. DownLoadFile switches the
                // colours once the tone is loaded.
                progressBar.Background = new SolidColorBrush(Colors.Red);
                progressBar.Foreground = (SolidColorBrush)Application.Current.Resources["Color5"];
                itemLayout.Children.Add(progressBar);

                StackPanel itemLayoutTwo = new StackPanel();
                itemLayoutTwo.Orientation = System.Windows.Controls.Orientation.Horizontal;
                itemLayoutTwo.Margin = new System.Windows.Thickness(0, 10, 0, 0);

                // Only rows in the favourites list get the delete button, placed before the other
                // two.
                if (TYPESTRING == "0")
                {
                    Button button1 = new Button();
                    button1.Tag = json;
                    button1.Width = 53;
                    button1.Height = 53;
                    button1.Margin = new System.Windows.Thickness(0, -10, 30, 0);
                    ImageBrush imb1 = new ImageBrush();
                    imb1.Stretch = Stretch.None;
                    BitmapImage bi1 = new BitmapImage(new Uri("imgs/del.png", UriKind.Relative));
                    bi1.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

                    imb1.ImageSource = bi1;
                    button1.Background = imb1;
                    button1.Style = (Style)Application.Current.Resources["NoBorderButton"];
                    button1.Click += new RoutedEventHandler(DeleteFavorite_OnClick);
                    itemLayoutTwo.Children.Add(button1);
                }

                Button button = new Button();
                button.Tag = json;
                button.Width = 120;
                button.Height = 53;
                ImageBrush imb = new ImageBrush();
                imb.Stretch = Stretch.None;
                BitmapImage bi = new BitmapImage(new Uri("imgs/i12.png", UriKind.Relative));
                bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

                imb.ImageSource = bi;
                button.Background = imb;
                button.Style = (Style)Application.Current.Resources["NoBorderButton"];
                button.Click += new RoutedEventHandler(Favorite_OnClick);
                itemLayoutTwo.Children.Add(button);

                // This button starts Setting, which saves the cached tone as a ringtone.
                Button settingButton = new Button();
                settingButton.Tag = json;
                settingButton.Width = 211;
                settingButton.Height = 53;
                imb = new ImageBrush();
                imb.Stretch = Stretch.None;
                bi = new BitmapImage(new Uri("imgs/i13.png", UriKind.Relative));
                bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

                imb.ImageSource = bi;
                settingButton.Background = imb;
                settingButton.Style = (Style)Application.Current.Resources["NoBorderButton"];
                settingButton.Click += new RoutedEventHandler(Setting);
                itemLayoutTwo.Children.Add(settingButton);

                itemLayout.Children.Add(itemLayoutTwo);


                itemLayout.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // A failure while building the panel is shown to the user, and the row is added
                // without its actions.
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Removes the stored record matching this button's Tag, then rebuilds the favourites list
        /// through FavoriteList_Click. Playback is stopped first because the row being removed may own
        /// CurrentProgressBar.
        /// </summary>
        private void DeleteFavorite_OnClick(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            string tag = button.Tag.ToString();

            string json = "[" + tag + "]";
            JArray jsondata = JArray.Parse(json);

            // The row's name from its JSON is shown in an OK/Cancel prompt. Cancel leaves both the
            // store and the list untouched.
            if (MessageBox.Show("确认删除\"" + jsondata[0]["name"].ToString().Trim() + "\"吗？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                try
                {
                    CurrentProgressBar.Value = 0;
                    MediaElement1.Stop();
                    MediaElement1.Source = null;
                    Thread.Sleep(100);
                    CurrentProgressBar.Value = 0;
                }
                catch { }

                // The exact Tag text is passed, so the stored record must match it as written.
                Helper.DeleteMyFavorite(tag);
                // Rebuilding the list also clears LastJsonString, since the old rows are gone.
                FavoriteList_Click(sender, e);
            }

        }
        /// <summary>
        /// Adds this row's JSON to the favourites text, unless the favourites list itself is
        /// showing.
        /// </summary>
        private void Favorite_OnClick(object sender, RoutedEventArgs e)
        {
            if (TYPESTRING == "0")
            {
                MessageBox.Show("收藏错误\n\n此铃声已在收藏列表中。。。");
                return;
            }

            Button button = (Button)sender;

            try
            {

                // The new record is placed in front of the stored text, joined by the fullwidth
                // bar "｜". For example, stored "A" plus new "B" becomes "B｜A". An empty store gets
                // the record alone.
                if (Helper.WriteMyFavorite(Helper.ReadFile() == "" ? button.Tag.ToString() : button.Tag.ToString() + "｜" + Helper.ReadFile()))
                    MessageBox.Show("收藏成功\n\n点击右上角\"心\"可查看收藏列表哦.");
                else
                    MessageBox.Show("收藏错误,请重试");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Tapping the open row's name closes it and stops there. Tapping another row closes the
        /// previous one, then opens this one and starts its download. Playback and any earlier
        /// download are stopped in every case.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same stop sequence as elsewhere, followed by cancelling the running
                // download. Clearing DownWebClient makes any late completion fail the identity
                // check in DownLoadFile.
                CurrentProgressBar.Value = 0;
                MediaElement1.Stop();
                MediaElement1.Source = null;
                Thread.Sleep(100);
                CurrentProgressBar.Value = 0;
                if (DownWebClient != null)
                    DownWebClient.CancelAsync();
                DownWebClient = null;
            }
            catch { }

            Button button = (Button)sender;
            string json = button.Tag.ToString();
            // Rows are told apart by comparing their raw JSON text.
            if (LastJsonString != "")
            {
                if (LastJsonString == json)
                {
                    //请求当前播放的
                    try
                    {
                        // The same row was tapped again. Its panel is found by id, marked closed
                        // and hidden, and nothing new is downloaded.
                        string preJson = "[" + LastJsonString + "]";
                        JArray prejsondata = JArray.Parse(preJson);
                        string preid = prejsondata[0]["id"].ToString().Trim();
                        string pretype = prejsondata[0]["type"].ToString().Trim();
                        string prename = prejsondata[0]["name"].ToString().Trim();
                        string presinger = prejsondata[0]["singer"].ToString().Trim();
                        string preformat = prejsondata[0]["format"].ToString().Trim();
                        string presize = prejsondata[0]["size"].ToString().Trim();
                        string preurl = prejsondata[0]["url"].ToString().Trim();
                        string preshow = prejsondata[0]["show"].ToString().Trim();

                        StackPanel sp2check = new Helper().GetChildObject<StackPanel>(ControlPanel, "7777777" + preid);
                        sp2check.Tag = "0";
                        sp2check.Visibility = Visibility.Collapsed;
                        LastJsonString = "";
                    }
                    catch { }

                    return;
                }
                else
                {//请求上次播放的
                    try
                    {
                        // Another row was open, so it is collapsed before this row is handled
                        // below.
                        string preJson = "[" + LastJsonString + "]";
                        JArray prejsondata = JArray.Parse(preJson);
                        string preid = prejsondata[0]["id"].ToString().Trim();
                        string pretype = prejsondata[0]["type"].ToString().Trim();
                        string prename = prejsondata[0]["name"].ToString().Trim();
                        string presinger = prejsondata[0]["singer"].ToString().Trim();
                        string preformat = prejsondata[0]["format"].ToString().Trim();
                        string presize = prejsondata[0]["size"].ToString().Trim();
                        string preurl = prejsondata[0]["url"].ToString().Trim();
                        string preshow = prejsondata[0]["show"].ToString().Trim();

                        StackPanel sp2check = new Helper().GetChildObject<StackPanel>(ControlPanel, "7777777" + preid);
                        sp2check.Tag = "0";
                        sp2check.Visibility = Visibility.Collapsed;
                        LastJsonString = "";
                    }
                    catch { }
                }
            }
            //播放这次的
            try
            {
                string json1 = "[" + json + "]";
                JArray jsondata1 = JArray.Parse(json1);

                string id = jsondata1[0]["id"].ToString().Trim();
                string type = jsondata1[0]["type"].ToString().Trim();
                string name = jsondata1[0]["name"].ToString().Trim();
                string singer = jsondata1[0]["singer"].ToString().Trim();
                string format = jsondata1[0]["format"].ToString().Trim();
                string size = jsondata1[0]["size"].ToString().Trim();
                string url = jsondata1[0]["url"].ToString().Trim();
                string show = jsondata1[0]["show"].ToString().Trim();


                // The panel named by this row's id is looked up. If it is missing, the exception
                // is swallowed and the tap does nothing more.
                StackPanel sp2 = new Helper().GetChildObject<StackPanel>(ControlPanel, "7777777" + id);
                if (sp2.Tag.ToString() == "0")
                {
                    sp2.Tag = "1";
                    sp2.Visibility = Visibility.Visible;
                    // This row's tone is not in the player until its own download completes.
                    isDownLoad = false;

                    // The opened row's bar becomes the shared bar that download progress and
                    // playback position are written to.
                    CurrentProgressBar = new Helper().GetChildObject<ProgressBar>(sp2, "6666666" + id);
                    if (Helper.GetNetStates() == "None")
                    {
                        MessageBox.Show("Sorry....        没有找到可用的网络\n请确认WIFI、3G、2G(GPRS)\n至少一项可以使用\n");
                        // Without a network, the panel stays open and the row is recorded, but
                        // nothing is downloaded.
                        LastJsonString = json;
                        return;
                    }
                    //下载文件
                    Helper.Digg(id);
                    DownLoadFile(url);
                }
                else
                {
                    // The panel was already marked open while another row was tracked, so this tap
                    // only closes it.
                    sp2.Tag = "0";
                    sp2.Visibility = Visibility.Collapsed;
                }
                LastJsonString = json;
            }
            catch { }


        }

        /// <summary>
        /// Downloads the tone from an absolute url into cache.mp3 and loads it into the player. The
        /// completion handler only acts when there is no error and this client is still
        /// DownWebClient, so a cancelled or superseded download never touches the cache. A relative
        /// url makes the Uri constructor throw, and the caller's catch ends the tap.
        /// </summary>
        private void DownLoadFile(string url)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            string fname = "cache.mp3";

            WebClient webClient = new WebClient();
            DownWebClient = webClient;
            webClient.OpenReadAsync(new Uri(url, UriKind.Absolute));
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler((senderm, e) =>
            {
                // ProgressPercentage runs from 0 to 100, which matches the bar's range as used
                // here.
                CurrentProgressBar.Value = e.ProgressPercentage;
            });

            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler((sender, e) =>
            {
                if (e.Error == null && webClient == DownWebClient)
                {
                    try
                    {
                        // The player's stream and the old cache file are removed first, and a
                        // failure there is ignored because FileMode.Create rewrites the file anyway.
                        if (CacheStream != null)
                        {
                            CacheStream.Close();
                        }
                        if (store.FileExists(fname))
                        {
                            store.DeleteFile(fname);
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // FileMode.Create truncates or creates cache.mp3, and the body is copied
                        // over in buffer-sized chunks until Read returns 0.
                        using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(fname, FileMode.Create, store))
                        {
                            int readCount;
                            byte[] buffer = new byte[8996];
                            while ((readCount = e.Result.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                file.Write(buffer, 0, readCount);
                            }
                            e.Result.Close();
                            file.Seek(0, System.IO.SeekOrigin.Begin);
                        }
                        //suc play media
                        try
                        {
                            // Reopened for reading only after the writing stream has been
                            // disposed, and kept open for the player.
                            CacheStream = store.OpenFile(fname, FileMode.Open, FileAccess.Read);

                            MediaElement1.SetSource(CacheStream);
                            // isDownLoad is set only when the player accepted the stream, and that
                            // is what unlocks Setting.
                            isDownLoad = true;
                        }
                        catch
                        {

                        }
                        // The bar is reset and recoloured from its download look so that the
                        // position poller can reuse it.
                        CurrentProgressBar.Value = 0;
                        CurrentProgressBar.Background = new SolidColorBrush(Colors.Blue);
                        CurrentProgressBar.Foreground = new SolidColorBrush(Colors.Green);
                    }
                    catch { }
                }
            });
        }

        /// <summary>
        /// Starts the first list load when the page loads, unless no network is available.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (Helper.GetNetStates() == "None")
            {
                return;
            }
            BackgroundWorker worker = new BackgroundWorker();

            // The worker is given no work. Its completion, raised back on the UI thread, is what
            // calls initData for page 1 with TYPESTRING still "-1".
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender2, e2) =>
            {
                if (e2.Error == null)

                    initData();
            });
            worker.WorkerReportsProgress = true;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Length in seconds of the loaded tone. It is refreshed each time playback enters the
        /// Playing state and is used by the poller to turn the position into a percentage.
        /// </summary>
        public double Duration
        {
            get;
            set;
        }

        private void MediaElement1_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            if (MediaElement1.CurrentState == System.Windows.Media.MediaElementState.Playing)
            {
                Duration = MediaElement1.NaturalDuration.TimeSpan.TotalSeconds;
                // Polls the position every 110 ms and marshals each update to the UI thread. Started
                // once; later plays, such as each loop restart, reuse it.
                if (isPolling)
                {
                    return;
                }
                isPolling = true;
                ThreadPool.QueueUserWorkItem(o =>
                {
                    while (true)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            // For example, 15 seconds into a 30 second tone sets the bar to 15 *
                            // 100 / 30 = 50.
                            CurrentProgressBar.Value = (MediaElement1.Position.TotalSeconds * 100) / Duration;
                            int hour = MediaElement1.Position.Hours;
                            hour.ToString();
                            int minu = MediaElement1.Position.Minutes;
                            minu.ToString();
                            int secos = MediaElement1.Position.Seconds;
                            secos.ToString();
                        }
                        );
                        Thread.Sleep(110);
                    }
                });
            }
        }

        /// <summary>
        /// Restarting at the end makes each tone loop. The restart passes through
        /// MediaElement1_CurrentStateChanged again.
        /// </summary>
        private void MediaElement1_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement1.Play();
        }

        /// <summary>
        /// Runs a keyword search for page 1 after checking the network and the input.
        /// </summary>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.GetNetStates() == "None")
            {
                MessageBox.Show("Sorry....        没有找到可用的网络\n请确认WIFI、3G、2G(GPRS)\n至少一项可以使用\n");
                return;
            }

            // Blank input, and input equal to the prompt text, are both refused.
            if (KeyText.Text.Trim() == "" || KeyText.Text.Trim().Equals("铃声名称或歌手"))
            {
                MessageBox.Show("请输入关键字");
                return;
            }

            MainProgressBar.Visibility = Visibility.Visible;

            // The keyword goes into the type string as typed; initData URL-encodes it when
            // building the address.
            TYPESTRING = "S_" + KeyText.Text.Trim();
            CurrentPageIndex = 1;
            TotalPageCount = 1;
            Tab.DefaultItem = Tab.Items[1];
            MainProgressBar.Visibility = Visibility.Visible;
            ScrollViewer1.ScrollToVerticalOffset(0);
            ScrollViewer1.ScrollToHorizontalOffset(0);

            // The tracked row is forgotten because the current rows are about to be replaced.
            LastJsonString = "";
            try
            {
                CurrentProgressBar.Value = 0;
                MediaElement1.Stop();
                MediaElement1.Source = null;
                Thread.Sleep(100);
                CurrentProgressBar.Value = 0;
            }
            catch { }

            initData();


        }

        /// <summary>
        /// Any focus clears the box, including text the user typed earlier.
        /// </summary>
        private void KeyText_GotFocus(object sender, RoutedEventArgs e)
        {
            KeyText.Text = "";
        }

        /// <summary>
        /// Builds the favourites list from Helper.ReadFile without any network request, then sets
        /// TYPESTRING to "0" so rows get delete buttons. With CurrentPageIndex and TotalPageCount
        /// at 1 and no databind call, no footer is added.
        /// </summary>
        private void FavoriteList_Click(object sender, RoutedEventArgs e)
        {
            TYPESTRING = "0";
            CurrentPageIndex = 1;
            TotalPageCount = 1;

            Tab.DefaultItem = Tab.Items[1];
            MainProgressBar.Visibility = Visibility.Visible;
            ScrollViewer1.ScrollToVerticalOffset(0);
            ScrollViewer1.ScrollToHorizontalOffset(0);
            ControlPanel.Children.Clear();
            LastJsonString = "";
            try
            {
                CurrentProgressBar.Value = 0;
                MediaElement1.Stop();
                MediaElement1.Source = null;
                Thread.Sleep(100);
                CurrentProgressBar.Value = 0;
            }
            catch { }
            string json = Helper.ReadFile();
            if (json == "")
            {
                MessageBox.Show("收藏列表为空。。。");
                MainProgressBar.Visibility = Visibility.Collapsed;
                return;
            }
            // Records are split on the fullwidth bar that Favorite_OnClick writes, and each piece
            // becomes a row.
            if (json.Contains("｜"))
            {
                string[] jsonList = json.Split('｜');
                for (int i = 0; i < jsonList.Length; i++)
                {
                    CreateControlPanel(jsonList[i]);
                }
            }
            else
            {
                CreateControlPanel(json);
            }
            MainProgressBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the phone's save-ringtone task for the cached tone, named after the tapped row.
        /// </summary>
        private void Setting(object sender, RoutedEventArgs e)
        {
            // Only checks that the opened row's tone has been loaded into the player; the file sent
            // is always the shared cache.mp3.
            if (!isDownLoad)
            {
                MessageBox.Show("\n请稍等，数据还未加载完毕。\n");
                return;
            }
            Button button = (Button)sender;
            string json = button.Tag.ToString();
            string json1 = "[" + json + "]";
            JArray jsondata1 = JArray.Parse(json1);

            // Of these fields, only name is used, to build the display name.
            string id = jsondata1[0]["id"].ToString().Trim();
            string type = jsondata1[0]["type"].ToString().Trim();
            string name = jsondata1[0]["name"].ToString().Trim();
            string singer = jsondata1[0]["singer"].ToString().Trim();
            string format = jsondata1[0]["format"].ToString().Trim();
            string size = jsondata1[0]["size"].ToString().Trim();
            string url = jsondata1[0]["url"].ToString().Trim();
            string show = jsondata1[0]["show"].ToString().Trim();

            SaveRingtoneTask saveRingtoneTask = new SaveRingtoneTask();
            saveRingtoneTask.Completed += new EventHandler<TaskEventArgs>(saveRingtoneChooser_Completed);

            try
            {
                // Specify source as isostore file and provide display name
                saveRingtoneTask.Source = new Uri("isostore:/cache.mp3");
                // For example, a row named "Rain" is offered as "Rain.mp3".
                saveRingtoneTask.DisplayName = name + ".mp3";
                // Playback is stopped before the task is shown.
                if (MediaElement1.CurrentState == System.Windows.Media.MediaElementState.Playing)
                {
                    MediaElement1.Stop();
                }
                saveRingtoneTask.Show();



            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reports the task's outcome and reloads the player. A cancelled save shows no message.
        /// </summary>
        void saveRingtoneChooser_Completed(object sender, TaskEventArgs e)
        {
            // displaying appropriate message according to the action performed by user
            switch (e.TaskResult)
            {
                case TaskResult.OK:
                    MessageBox.Show("铃声保存成功！");
                    break;
                case TaskResult.None:
                    MessageBox.Show("铃声无法保存！");
                    break;
            }
            // The player is given a fresh read stream over cache.mp3, and the previous stream is
            // closed first so that only one stays open.
            if (MediaElement1.CurrentState != System.Windows.Media.MediaElementState.Playing)
            {
                MediaElement1.Stop();
                CacheStream.Close();
                CacheStream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("cache.mp3", FileMode.Open, FileAccess.Read);

                MediaElement1.SetSource(CacheStream);
            }
        }

        /// <summary>
        /// Adds the "more" footer, named 101010 plus the page number, while pages remain. For
        /// example, page 2 gives "101012" with its bar named "pbar101012". The previous page's
        /// footer is removed first, so at most one footer is ever in the list.
        /// </summary>
        private void CreateFootMore()
        {
            StackPanel sp = new StackPanel();
            sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            sp.Margin = new System.Windows.Thickness(10, 15, 10, 15);
            sp.Orientation = System.Windows.Controls.Orientation.Vertical;
            sp.Name = (101010 + CurrentPageIndex).ToString();

            // The footer of the previous page is found by its numbered name and removed before the
            // new one is built.
            if (CurrentPageIndex > 1)
            {
                StackPanel sp1 = new Helper().GetChildObject<StackPanel>(ControlPanel, (101010 + (CurrentPageIndex - 1)).ToString());
                ControlPanel.Children.Remove(sp1);
            }

            ProgressBar progressBar = new ProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Name = "pbar" + (101010 + CurrentPageIndex).ToString();
            progressBar.Foreground = new SolidColorBrush(Colors.Red);
            progressBar.Visibility = Visibility.Collapsed;

            sp.Children.Add(progressBar);

            HyperlinkButton btnm = new HyperlinkButton();
            btnm.Content = "更多";
            btnm.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            btnm.Style = (Style)Application.Current.Resources["HyperlinkButtonStyle1"];
            btnm.Foreground = new SolidColorBrush(Colors.Black);
            btnm.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            btnm.Click += new RoutedEventHandler(MoreOnClick);

            sp.Children.Add(btnm);

            // The footer is only added while pages remain. For example, loading page 3 of 3
            // removes page 2's footer and adds none.
            if (CurrentPageIndex < TotalPageCount)
            {
                ControlPanel.Children.Add(sp);
            }

        }

        /// <summary>
        /// Loads the next page below the current rows. The page number is advanced first, so the
        /// footer being clicked is the one named for the previous number; on page 1, a click makes
        /// the index 2 and shows "pbar101011". Its link is hidden and its bar shown until
        /// CreateFootMore removes the footer.
        /// </summary>
        private void MoreOnClick(object sender, RoutedEventArgs e)
        {
            CurrentPageIndex++;
            HyperlinkButton btnm = (HyperlinkButton)sender;
            btnm.Visibility = Visibility.Collapsed;
            ProgressBar bar = new Helper().GetChildObject<ProgressBar>(ControlPanel, "pbar" + (101010 + (CurrentPageIndex - 1)).ToString());
            bar.Visibility = Visibility.Visible;

            initData();
        }

        /// <summary>
        /// Asks before leaving the page. Cancel keeps the page, while OK stops playback and lets
        /// the back navigation go ahead.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MessageBox.Show("\n您确定要退出<<手机铃声库>>吗？", "提醒", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
            else
            {
                try
                {
                    CurrentProgressBar.Value = 0;
                    MediaElement1.Stop();
                    MediaElement1.Source = null;
                    Thread.Sleep(100);
                    CurrentProgressBar.Value = 0;
                }
                catch { }
            }
        }

    }
}
