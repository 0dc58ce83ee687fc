using System;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Prironor.calnoNo.WindowsPhone.Views
{
    /// <summary>
    /// 显示网页 saveImg 指令给出的图片,页面地址 '?' 之后即图片地址.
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
                image.Source = new BitmapImage(new Uri(Uri.UnescapeDataString(_uri.Substring(_index + 1)), UriKind.RelativeOrAbsolute));
            }
        }
    }
}
