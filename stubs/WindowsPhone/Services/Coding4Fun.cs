// Stand-in for Coding4Fun's phone toolkit: the toast (shown on the phone's screen log) and the
// pop-up result types.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Coding4Fun.Phone.Controls
{
    public enum PopUpResult
    {
        Cancelled,
        Ok
    }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public TPopUpResult PopUpResult { get; set; }
    }

    public class ToastPrompt : Control
    {
        public string Title { get; set; }

        public ImageSource ImageSource { get; set; }

        public void Show()
        {
            PhoneScreen.Show("toast: " + Title);
        }
    }
}
