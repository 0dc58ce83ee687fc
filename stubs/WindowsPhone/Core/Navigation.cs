// Stand-in for Silverlight's input events and page navigation (System.Windows.Input,
// System.Windows.Navigation) and the phone's frame and page (Microsoft.Phone.Controls): pages are
// found by their XAML file in the app's (or a named) assembly, navigation runs on the dispatcher,
// the back stack keeps page instances, the back key goes to the page first.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Input
{
    /// <summary>
    /// Routes page navigation through the frame. Navigate and GoBack queue their work on the
    /// dispatcher and first ask the current page, through OnNavigatingFrom, whether it may leave.
    /// Navigate then creates the next page, while GoBack reuses the one it stored. The frame then
    /// gives that page a navigation service and the parsed query string, makes it the content,
    /// calls OnNavigatedTo and raises Navigated. A new navigation pushes the page being left onto
    /// the back stack, and GoBack pops that same instance and shows it again.
    /// </summary>
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class MouseButtonEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public object Content { get; internal set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public Uri Uri { get; internal set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public Exception Exception { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);
    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(Uri uri)
        {
            var s = uri.OriginalString;
            int q = s.IndexOf('?');
            if (q < 0) return;
            foreach (var pair in s.Substring(q + 1).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) QueryString[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
        }
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public sealed class JournalEntry
    {
        public Uri Source { get; internal set; }
        internal Page Page;
    }

    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public bool CanGoBack { get { return frame.CanGoBack; } }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public class PhoneApplicationPage : Page
    {
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        public IApplicationBar ApplicationBar { get; set; }
        public event EventHandler<CancelEventArgs> BackKeyPress;
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal bool BackKey()
        {
            var e = new CancelEventArgs();
            BackKeyPress?.Invoke(this, e);
            OnBackKeyPress(e);
            return e.Cancel;
        }
    }

    public class PhoneApplicationFrame : Frame
    {
        readonly List<JournalEntry> backStack = new List<JournalEntry>();
        internal static PhoneApplicationFrame Last;
        internal static Func<Uri, Page> CreatePage;
        /// <summary>Raised when back leaves the first page: the app closes.</summary>
        internal static event EventHandler Exited;

        public PhoneApplicationFrame() { Last = this; }

        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public override bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() =>
            {
                var page = Content as Page;
                if (!Leaving(page, source, NavigationMode.New)) return;
                Page next;
                try { next = CreatePage(source); }
                catch (Exception e)
                {
                    var failed = new NavigationFailedEventArgs { Uri = source, Exception = e };
                    NavigationFailed?.Invoke(this, failed);
                    if (!failed.Handled && Application.Current?.RaiseUnhandled(e) != true) throw;
                    return;
                }
                if (page != null) backStack.Add(new JournalEntry { Source = CurrentSource, Page = page });
                Arrive(page, next, source, NavigationMode.New);
            });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("No entry in the back stack.");
            Dispatcher.BeginInvoke(() =>
            {
                var entry = backStack.Last();
                var page = Content as Page;
                if (!Leaving(page, entry.Source, NavigationMode.Back)) return;
                backStack.Remove(entry);
                Arrive(page, entry.Page, entry.Source, NavigationMode.Back);
            });
        }

        bool Leaving(Page page, Uri uri, NavigationMode mode)
        {
            var e = new NavigatingCancelEventArgs { Uri = uri, NavigationMode = mode };
            page?.NavigatingFrom(e);
            return !e.Cancel;
        }

        /// <summary>
        /// The page being left gets no OnNavigatedFrom call, since from is not used here, unlike
        /// Silverlight, which calls OnNavigatedFrom on the old page.
        /// </summary>
        void Arrive(Page from, Page to, Uri uri, NavigationMode mode)
        {
            var e = new NavigationEventArgs { Uri = uri, Content = to, NavigationMode = mode };
            CurrentSource = uri;
            to.NavigationService = new NavigationService(this);
            to.NavigationContext = new NavigationContext(uri);
            Content = to;
            to.NavigatedTo(e);
            Navigated?.Invoke(this, e);
        }

        /// <summary>The hardware back key: the page may cancel it; else back, or the app closes.</summary>
        internal void BackKey()
        {
            var page = Content as PhoneApplicationPage;
            if (page != null && page.BackKey()) return;
            if (CanGoBack) { GoBack(); return; }
            PhoneApplicationService.Current?.Close();
            Exited?.Invoke(this, EventArgs.Empty);
        }
    }
}
