/*
 * Sets up the start page. On construction it makes sure the "myPicture" folder exists in the app's
 * isolated storage, and it sends taps on three controls to the Last, offline and about pages. It
 * also has a method that pins a secondary start tile, but only when no active tile's navigation
 * URI contains "SecondaryTile=最新".
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
namespace Baozou
{
    public partial class Index : PhoneApplicationPage
    {
        // 初始化页面
        public Index()
        {
            InitializeComponent();
            using (IsolatedStorageFile _Storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The Last page saves pictures as "myPicture/<id>.jpg" and the offline page lists
                // that folder, so the folder must exist before either page runs.
                if (_Storage.DirectoryExists("myPicture") == false)
                {
                    //创建一个文件夹
                    _Storage.CreateDirectory("myPicture");
                }
            }
        }
        /// <summary>
        /// 建桌面磁贴
        /// </summary>
        void BuildShellTile()
        {
            // Tiles are matched by a substring of their navigation URI, and any match skips
            // creation.
            var defaultTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("SecondaryTile=最新"));
            if (defaultTile == null)
            {
                var tileData = new StandardTileData()
                {
                    BackBackgroundImage = new Uri("/baozou.png", UriKind.Relative),
                    Title = "最新",
                    Count = 10,
                    BackTitle = "新货上市",
                    BackContent = "快来看看",
                    BackgroundImage = new Uri("/baozou.png", UriKind.Relative)
                };
                // The pinned tile opens MainPage with Value=laster in its query string.
                ShellTile.Create(new Uri("/MainPage.xaml?Value=laster", UriKind.Relative), tileData);
            }
        }
        /// <summary>
        /// 最新漫画
        /// </summary>
        private void NewHeng_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Last.xaml", UriKind.Relative));
        }
        /// <summary>
        /// 离线漫画
        /// </summary>
        private void OffLine_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/offline.xaml", UriKind.Relative));
        }

        /// <summary>
        /// 应用介绍
        /// </summary>
        private void about_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/about.xaml", UriKind.Relative));
        }
    }
}
