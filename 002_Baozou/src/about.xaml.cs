/*
 * Fills textBlock1 with a fixed thank-you and usage text when the about page is built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace Baozou
{
    public partial class about : PhoneApplicationPage
    {
        public about()
        {
            InitializeComponent();
            // The line breaks are written into the text with \r\n.
            textBlock1.Text = "  十分感谢使用本应用。\r\n这是本人的第一个应用，会根据大家的建议不断\r\n改进的，十分感谢。\r\n因上线时间仓促，功能会在随后的版本完善的。\r\n联系邮箱contact@mail.example\r\n\r\n\r\n使用说明：手指左右滑动，翻到上一页与下一页。\r\n因网络状况可能下载图片会出现问题，望能谅解。\r\n看过的图片会自动保存在手机中，供您茶余饭后观\r\n赏。\r\n";
        }
    }
}
