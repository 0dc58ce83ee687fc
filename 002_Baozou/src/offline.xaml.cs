/*
 * When the layout root loads, lists every .jpg file in the myPicture folder of isolated storage.
 * Each file is decoded into a BitmapImage and added as one Image to the list control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.IO;

namespace Baozou
{
    public partial class Page1 : PhoneApplicationPage
    {
        public Page1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 加载图片
        /// </summary>
        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            System.IO.IsolatedStorage.IsolatedStorageFile myIsolatedStorage;
            myIsolatedStorage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
            // GetFileNames returns bare names without the folder, which is why "myPicture/" is
            // added back before each file is opened.
            String[] Files = myIsolatedStorage.GetFileNames("myPicture/*.jpg");
            myIsolatedStorage.Dispose();          
            using (IsolatedStorageFile _Storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                for (int i = 0; i < Files.Length; i++)
                {
                    // Each name is checked again, so a file removed since listing is skipped
                    // rather than opened.
                    if (_Storage.FileExists("myPicture/" + Files[i]) == true)
                    {
                        //如果判断当前文件是存在，就打开
                        using (IsolatedStorageFileStream _Stream = _Storage.OpenFile("myPicture/" + Files[i], System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            System.Windows.Controls.Image myImage = new System.Windows.Controls.Image(); //实例化对象
                            BitmapImage bitmapImage = new BitmapImage();//图像源写进去
                            // SetSource is called while the file stream is still open inside the
                            // using block.
                            bitmapImage.SetSource(_Stream);
                            myImage.Source = bitmapImage;
                            list.Items.Add(myImage);
                        }
                    }
                }
            }
        }  
    }
}
