/*
 * Page made entirely from its XAML; the constructor only loads that markup.
 */
using Microsoft.Phone.Controls;

namespace Examples
{
    public partial class CalnoNoPage : PhoneApplicationPage
    {
        public CalnoNoPage()
        {
            InitializeComponent();
        }
    }
}
