using Microsoft.Phone.Controls;

namespace Examples
{
    public partial class PriveVoPage : PhoneApplicationPage
    {
        public PriveVoPage()
        {
            InitializeComponent();
        }
    }
}
