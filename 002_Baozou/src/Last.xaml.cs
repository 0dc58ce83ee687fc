using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Microsoft.Phone.Controls;
using Baozou;
using Newtonsoft.Json;
using Talritia.Baozou;
using Coding4Fun.Phone.Controls;
using System.Windows.Controls.Primitives;


namespace Baozou
{
    public partial class Test1 : PhoneApplicationPage
    {
        /// <summary>
        /// page is the next listing page to request. It starts at 1 and rises by one on each
        /// request.
        /// </summary>
        private int page;  //返回json 的页数
        /// <summary>
        /// count is the index of the strip on screen within Completearticles. Past its end, count is
        /// the strip the user is waiting for.
        /// </summary>
        private int count; //当前显示图片的出处
        private int next; //下一批图片在Totalarticles中的起点
        private List<Article> Totalarticles; //存储所有返回的图像key
        private List<Article> Completearticles; //存储完整的Article
        public Test1()
        {
            InitializeComponent();
            page = 1;
            count = 0;
            Totalarticles = new List<Article>();
            Completearticles = new List<Article>();
        }
        private bool isInit = false;
        /// <summary>
        /// IsDone is false while a listing page or a picture of a batch is on its way, and true again
        /// once its reply arrives.
        /// </summary>
        private bool IsDone = false;  //判断是否抓图结束，不结束禁止向后抓图
        #region

        // 下载json
        private void DownloadJson()
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                // page is advanced as soon as a request is sent. The retry in baseObject_Completed
                // steps it back by one so the same page is fetched again.
                var murl = URL(page);
                page++;
                IsDone = false;
                WebClient Client = new WebClient();
                Client.DownloadStringAsync(new Uri(murl));
                Client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(DownloadStringCompleted);
            }
            else
            {
                // Without a network only the toast is shown. No request is made and page stays
                // unchanged.
                Coding4Fun.Phone.Controls.ToastPrompt toast = new Coding4Fun.Phone.Controls.ToastPrompt();//下载提示Web404 
                toast.Title = "我感受不到网络的气息，你是不是在逗我？";
                toast.ImageSource = new BitmapImage(new Uri("baozou.png", UriKind.Relative));
                toast.Show();
            }
        }
        /// <summary>
        /// i becomes the page query value, so URL(2) ends in "page=2".
        /// </summary>
        private string URL(int i)
        { 

            //更改URL地址
            string url = " http://baozoumanhua.com/groups/19/latest.json?page=" + i;
            return url;
        }
        // 解析json并开始下载图片
        public void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            IsDone = true;
            // A failed request, bad JSON or a page without articles (the listing has run out) throws
            // here. The catch steps page back, so the next flick past the end asks for the same page
            // again, and tells the user.
            try
            {
                //解析json!解释一下，此处写的复杂是因为官方api中返回的方式不同，暂时没法提炼模式，只好重复写一段。此文件的json是字典中嵌套字典。。。

                Root roots = JsonConvert.DeserializeObject<Root>(e.Result);
                if (roots.articles.Count == 0) throw new InvalidOperationException("no more articles");
                // Listings are appended in page order, and Totalarticles only grows.
                Totalarticles.AddRange(roots.articles);
                DownloadPictures(Totalarticles);
            }
            catch (Exception) //当取出的图片全部抓完，这里会抛异常
            {
                page--;
                TitleProgress.IsVisible = false;
                MessageBox.Show("没有抓到新的漫画,待会再翻翻看吧");
            }
        }
        /// <summary>
        /// Ok retries the page just requested. Cancelled does nothing.
        /// </summary>
        private void baseObject_Completed(object sender, PopUpEventArgs<object, PopUpResult> e)
        {
            if (e.PopUpResult == PopUpResult.Ok)
            {
                page--;
                DownloadJson();
            }
            else if (e.PopUpResult == PopUpResult.Cancelled)
            {
            }
        }
        // 下载图片(每次下载3张)
        public void DownloadPictures(List<Article> articles)
        {
            // A batch runs only when three articles lie past next. For example, with next=0 and 10
            // articles, indexes 0..2 download; with next=9 the next page is requested instead.
            // Entries containing "gif" are skipped, so a batch may add fewer than three.
            if ((next +3) <= articles.Count) 
            {
                for (int i = 0; i < 3; i++)
                {
                    if (!articles[next+i].picture.Contains("gif")) {
                        IsDone = false;
                        DownLoadFile(articles[next+i]);
                    }
                }
                next += 3;
            }
            else
            {
                DownloadJson();  //读取到决定性的一张时。开始新的一轮抓图
            }
            TitleProgress.Text = "抓图成功，走着";
                
        }
        private void DownLoadFile(Article r)
        {
            try
            {
                WebClient A_Client = new WebClient();
                A_Client.Headers["Referer"] = "http://baozoumanhua.com/";//添加请求头
                // The Article is passed as user state so the completion handler knows which entry
                // the stream belongs to.
                A_Client.OpenReadAsync(new Uri(r.picture, UriKind.Absolute), r);
                A_Client.OpenReadCompleted += new OpenReadCompletedEventHandler(A_Client_OpenReadCompleted);

            }


            catch (WebException wex)
            {
                MessageBox.Show(wex.Message);
            }
        }
        private void A_Client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            IsDone = true;
            // A failed or cancelled download is dropped, and that article never reaches
            // Completearticles.
            if (e.Error != null || e.Cancelled)
            {
                return;
            }
            // The bitmap and the page's controls are updated through the dispatcher.
            this.Dispatcher.BeginInvoke(new ShowDownloadCompleted(OpenReadCompleted), e.Result, e.UserState);
        }
        delegate void ShowDownloadCompleted(Stream _Stream, Article r);
        /// <summary>
        /// 读取图片完成后，写入图片
        /// </summary>
        private void OpenReadCompleted(Stream _Stream, Article r)
        {
           
            try
            {
                if (_Stream.Equals(null))
                {
                    return;
                }
                else
                {
                    // The stream is decoded into the bitmap, and disposed even when decoding fails.
                    using (_Stream)
                    {
                        r.image.SetSource(_Stream);
                    }
                    //保存图片到本地
                    using (IsolatedStorageFile _Storage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // The file is named by article id. An existing file is kept, so viewing a
                        // strip again does not rewrite it.
                        if (_Storage.FileExists("myPicture/" + r.id + ".jpg") == false)
                        {
                            //如果判断当前文件是不存在，就创建
                            using (IsolatedStorageFileStream _Stream2 = _Storage.CreateFile("myPicture/" + r.id + ".jpg"))
                            {
                                //写入图片Stream
                                WriteableBitmap writeableBitmap = new WriteableBitmap(r.image);//试图实现
                                // The picture is re-encoded as JPEG at quality 85 and full pixel
                                // size. The offline page lists only *.jpg.
                                writeableBitmap.SaveJpeg(_Stream2, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, 0, 85);
                                _Stream2.Close(); //关闭指针
                            }
                        }
                    }
                    if (r.title == string.Empty || r.title == null)
                    {
                        r.title = "暴走漫画";  //表示数据有可能为空，必须在此写上初值
                    }
                    // Three downloads run in parallel, so entries here follow completion order,
                    // not listing order.
                    Completearticles.Add(r);//添加到Article集合中，只有当集合名大于等于显示图片声明时，才能点击图片的下一张
                    // The first picture to finish is shown once, straight away; later, the picture
                    // the user has flicked ahead to is shown when it arrives.
                    if (!isInit) { UpdateUI(0); isInit = true; }//判断，没有则创建初值
                    else if (count == Completearticles.Count - 1) { UpdateUI(count); }
                    TitleProgress.IsVisible = false; //指示器，图片没抓完，禁止向前向后翻动
                    TitleProgress.Text = "抓图成功，走着";
                }
            }
            catch (Exception)
            {
               
                MessageBox.Show("下载图片遇到了点问题,无视他们好了");
            }
        }
        /// <summary>
        /// 绑定UI
        /// </summary>
        delegate void DelegateUI(Article r);  //绑定图片的代理
        private DelegateUI delegateUI;
        private void BindUI(Article r)
        {
            image1.Source = r.image; //图片
            image1.Height = r.image.PixelHeight;//图片的高度
            image1.Width = r.image.PixelWidth; //图片宽度
            image1.MinWidth = 300; //此处竟然不自适应440pix 的手机！迫使我添加这一行代码。
            
            txtTitle.Text = r.title;//标题
            txtTag.Text = r.tag_line;//原作
            TitleProgress.IsVisible = false;   //指示器 
        }
        #endregion
        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        //绑定UI，angle<360 ,提前判断，加以优化显示速度，判断角度是有点繁琐，直接上参数。
        {
            
            // A flick angle of 160–210 (leftward) moves to the next picture. Above 340 or below 20
            // (rightward) moves to the previous one.
            if ((e.Angle > 160 && e.Angle < 210))
            {

                if (0 < Completearticles.Count)
                {
                    // When count is at the end, the next picture has not arrived yet. While it is on
                    // its way the flick only says so; if it came to nothing, UpdateUI asks DownloadPictures for
                    // another batch for the same count.
                    if (count >= Completearticles.Count) //如果大于表示图片还没抓完,争取在下一张显示前抓完！
                    {
                        if ( IsDone)  //不加这个判断，可能会出现Clompletearticles集合溢出问题
                        {
                            UpdateUI(count);
                        }
                        else
                        {
                            TitleProgress.Text = "忙着抓图呢，等我一会";
                        }
                    }
                    if (count < Completearticles.Count)
                    {
                        count++;                    
                        TitleProgress.IsVisible = true;
                        UpdateUI(count);
                    }
                    
                }
            }
            else if ((e.Angle > 340 && e.Angle < 370) || (e.Angle < 20))
            {
                

                // Going back stops at index 0.
                if ( 0 < Completearticles.Count && count > 0)
                {
                    TitleProgress.IsVisible = true;
                    TitleProgress.Text = "加载中";
                   
                    count--;

                    UpdateUI(count);
                 
                }
            }
        }
        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            DownloadJson(); //下载json。网络断开会有设置
        }
      
        /// <summary>
        /// The parameter hides the field count. An index past the end starts another batch instead
        /// of binding.
        /// </summary>
        private void UpdateUI(int count) //配置图片,分发图片
        {
            delegateUI = new DelegateUI(BindUI);            
            if (count >= Completearticles.Count) 
            {//第一次下载：因为是异步下载，要判断i是否大于1否则会造成溢出.从完整的Completearticles集合中取Article，已经是最后一个的下一张，请求json，并更新文本。
                TitleProgress.Text = "等我一会，我去抓两张图";
                DownloadPictures(Totalarticles);              
            }
            else
            {  //调用绑定UI代理
                this.Dispatcher.BeginInvoke(delegateUI, Completearticles[count]);//两个方法合并返回
            }     
        }
        #region Gesture 手势调用事件
        private void OnTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // A tap undoes the panning that OnDragDelta accumulates.
            imgScale.TranslateX = imgScale.TranslateY = 0;
        }

        private void OnDoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            imgScale.ScaleX = imgScale.ScaleY = 1;
        }

        private void OnHold(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            imgScale.ScaleX = imgScale.ScaleY = 1;
            imgScale.TranslateX = imgScale.TranslateY = 0;
            imgScale.Rotation = 0;
        }

        private void OnDragStarted(object sender, DragStartedGestureEventArgs e)
        {
            
        }

        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            imgScale.TranslateX += e.HorizontalChange;
            imgScale.TranslateY += e.VerticalChange;
        }

        private void OnDragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            
        }


        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            MessageBox.Show("放");
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            MessageBox.Show("缩");
        }

        private void OnPinchCompleted(object sender, PinchGestureEventArgs e)
        {
            
        }

        private void OnFlick(object sender, FlickGestureEventArgs e)
        {
        }
        #endregion
    }
}
