/*
 * Reports an ad view's events in the adStatus text: the view event shows "ad " plus its
 * Description, and the click event shows "ad clicked".
 */
using System;
using Microsoft.Phone.Controls;
using pridaTo.Common.EventArgs;

namespace Examples
{
    public partial class PriveVoPage : PhoneApplicationPage
    {
        public PriveVoPage()
        {
            InitializeComponent();
        }

        private void priveVoView1_WelrovoViewEvent(object sender, DescriptionEventArgs e)
        {
            adStatus.Text = "ad " + e.Description;
        }

        private void priveVoView1_WelrovoClickEvent(object sender, EventArgs e)
        {
            adStatus.Text = "ad clicked";
        }
    }
}
