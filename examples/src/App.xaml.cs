/*
 * Creates the app's one frame and makes it the root visual, so every page navigated to is shown
 * inside it.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace Examples
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }

        public PhoneApplicationFrame RootFrame { get; private set; }
    }
}
