using System.Windows;
using Microsoft.Phone.Controls;

namespace ShouJiLingShengKu_Client_ChaoLiu
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // The phone navigates this frame to the start page the manifest names.
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }

        public PhoneApplicationFrame RootFrame { get; private set; }
    }
}
