/*
 * Shows the picture whose escaped address follows '?' in the page's navigation URI. Once it has
 * loaded, it saves the picture to the phone's picture library as JPEG, named after the address's
 * last path segment; failures end in a message box.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Media;

namespace Prironor.calnoNo.WindowsPhone.Views
{
    /// <summary>
    /// 显示网页 saveImg 指令给出的图片并保存到手机图片库,页面地址 '?' 之后即图片地址.
    /// </summary>
    public partial class ViewImage : PhoneApplicationPage
    {
        public ViewImage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string _uri = e.Uri.OriginalString;
            int _index = _uri.IndexOf('?');
            if (_index >= 0 && _index < _uri.Length - 1)
            {
                string _address = Uri.UnescapeDataString(_uri.Substring(_index + 1));
                BitmapImage _bitmap = new BitmapImage(new Uri(_address, UriKind.RelativeOrAbsolute));
                //图片读取完成后保存,名称取地址最后一段
                _bitmap.ImageOpened += (s, _e) => SavePicture(_bitmap, _address.Substring(_address.LastIndexOf('/') + 1));
                _bitmap.ImageFailed += (s, _e) => MessageBox.Show("图片读取失败,未能保存");
                image.Source = _bitmap;
            }
        }

        #region 以JPEG格式保存图片到图片库
        private void SavePicture(BitmapImage bitmap, string name)
        {
            try
            {
                WriteableBitmap _writeableBitmap = new WriteableBitmap(bitmap);
                MemoryStream _ms = new MemoryStream();
                // The JPEG keeps the full pixel size, no rotation and quality 100.
                _writeableBitmap.SaveJpeg(_ms, _writeableBitmap.PixelWidth, _writeableBitmap.PixelHeight, 0, 100);
                // The stream is rewound, or SavePicture would start reading at its end and get no
                // bytes.
                _ms.Seek(0, SeekOrigin.Begin);
                new MediaLibrary().SavePicture(name, _ms);
                MessageBox.Show("图片已保存到图片库");
            }
            catch (Exception)
            {
                MessageBox.Show("图片保存失败");
            }
        }
        #endregion
    }
}
