// The phone (host) stand-in: launches an app as the phone does (its Application class, then the
// start page its manifest names, or a page URI as a pinned tile would) and drives it as a user's
// finger and keys would: screen, tap, doubletap, hold, drag, pinch, flick, type, back, answer, wait.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    /// <summary>
    /// Drives a loaded phone app from a thread outside its dispatcher. Launch loads the assembly
    /// and creates its Application subclass, raises Launching, and navigates the frame to the given
    /// page or to the manifest's DefaultTask page, then waits for the dispatcher to settle. Touch
    /// commands find an element on the UI thread among the visible ones, trying its name, then its
    /// exact text, a web link, then contained text. They raise the gesture, tap or mouse events up
    /// its parent chain and wait again. Screen prints the page's tree with tray and app bar plus
    /// what was shown since the last call, and Command maps one text line onto these calls.
    /// </summary>
    public sealed class Phone
    {
        readonly Dispatcher ui = Deployment.Current.Dispatcher;
        public Assembly App { get; private set; }
        /// <summary>True once back left the first page and the app closed.</summary>
        public bool Closed { get; private set; }

        /// <summary>Points the phone's web traffic at a proxy (before any request is made).</summary>
        public static void UseProxy(string proxy)
        {
            Environment.SetEnvironmentVariable("http_proxy", proxy);
            Environment.SetEnvironmentVariable("no_proxy", "");
        }

        /// <summary>Launches the app whose assembly has this name; page is the start page, or the manifest's.</summary>
        public static Phone Launch(string appAssembly, string page = null)
        {
            var phone = new Phone();
            phone.Start(appAssembly, page);
            return phone;
        }

        void Start(string appAssembly, string page)
        {
            Dispatcher.Unhandled = e =>
            {
                if (Application.Current == null || !Application.Current.RaiseUnhandled(e))
                    Console.Error.WriteLine("unhandled: " + e);
            };
            PhoneApplicationFrame.Exited += (s, e) => Closed = true;
            App = Assembly.Load(appAssembly);
            PhoneApplicationFrame.CreatePage = CreatePage;
            ui.Invoke(() =>
            {
                var type = App.GetTypes().First(t => typeof(Application).IsAssignableFrom(t));
                Activator.CreateInstance(type);
                PhoneApplicationService.Current?.Launch();
                if (page == null)
                {
                    var manifest = System.Windows.Markup.XamlLoader.Read("Properties/WMAppManifest.xml");
                    page = "/" + manifest.Descendants().First(d => d.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
                }
                PhoneApplicationFrame.Last.Navigate(new Uri(page, UriKind.Relative));
            });
            Wait(300);
        }

        /// <summary>The page for a URI: its XAML file (in the app, or "/Assembly;component/...") names its class.</summary>
        static Page CreatePage(Uri uri)
        {
            var path = uri.OriginalString.Split('?')[0];
            var root = System.Windows.Markup.XamlLoader.Read(path);
            if (root == null) throw new InvalidOperationException("No page at " + uri);
            var cls = root.Attribute(XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml") + "Class").Value;
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(cls)).First(t => t != null);
            return (Page)Activator.CreateInstance(type);
        }

        PhoneApplicationFrame Frame { get { return Application.Current.RootVisual as PhoneApplicationFrame ?? PhoneApplicationFrame.Last; } }

        public Page CurrentPage { get { return ui.Invoke(() => Frame.Content as Page); } }

        /// <summary>Lets timers, network and the dispatcher run for ms milliseconds, then until idle.</summary>
        public void Wait(int ms)
        {
            Thread.Sleep(ms);
            for (int i = 0; i < 50 && !ui.Idle; i++) Thread.Sleep(10);
        }

        /// <summary>Waits (up to timeoutMs) until the screen shows the text.</summary>
        public bool WaitFor(string text, int timeoutMs = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < end)
            {
                if (ui.Invoke(() => Tree(new StringBuilder()).ToString()).Contains(text)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>The page's visual tree, then what was shown since the last screen.</summary>
        public string Screen()
        {
            return ui.Invoke(() =>
            {
                var sb = Tree(new StringBuilder());
                foreach (var line in PhoneScreen.Take()) sb.AppendLine("> " + line);
                return sb.ToString();
            });
        }

        StringBuilder Tree(StringBuilder sb)
        {
            if (Closed) return sb.AppendLine("(the app is closed)");
            var page = Frame?.Content as PhoneApplicationPage;
            if (page == null) return sb.AppendLine("(no page)");
            var tray = SystemTray.GetProgressIndicator(page);
            if (tray != null && tray.IsVisible) sb.AppendLine("tray: " + tray.Text);
            Print(page, 0, sb);
            if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
                sb.AppendLine("app bar: " + string.Join(" | ", page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>().Select(b => b.Text)));
            return sb;
        }

        static void Print(UIElement e, int depth, StringBuilder sb)
        {
            var fe = e as FrameworkElement;
            var line = new StringBuilder(new string(' ', depth * 2)).Append(e.GetType().Name);
            if (!string.IsNullOrEmpty(fe?.Name)) line.Append(" #").Append(fe.Name);
            var shown = Shown(e);
            if (!string.IsNullOrEmpty(shown)) line.Append(" \"").Append(shown.Replace("\r", "").Replace("\n", "\\n")).Append('"');
            if (e is Image img) line.Append(img.Source is BitmapSource b && b.PixelWidth > 0 ? " picture " + b.PixelWidth + "x" + b.PixelHeight : " no picture");
            if (e is RangeBase r) line.Append(" value ").Append(Math.Round(r.Value, 1)).Append(r is ProgressBar p && p.IsIndeterminate ? " (busy)" : "");
            if (e is MediaElement m) line.Append(" ").Append(m.CurrentState);
            if (e is WebBrowser wb && wb.Links.Count > 0) line.Append(" links: ").Append(string.Join(" | ", wb.Links.Select(l => l.Key)));
            if (e.Visibility == Visibility.Collapsed) line.Append(" [collapsed]");
            sb.AppendLine(line.ToString());
            if (e.Visibility == Visibility.Collapsed) return;
            foreach (var c in (fe?.VisualChildren ?? new UIElement[0]).ToList()) Print(c, depth + 1, sb);
        }

        static string Shown(UIElement e)
        {
            switch (e)
            {
                case TextBlock t: return t.Text;
                case TextBox t: return t.Text;
                case HubTile h: return h.Title;
                case WebBrowser w: return w.Text != null && w.Text.Length > 120 ? w.Text.Substring(0, 120) + "..." : w.Text;
                case ContentControl c: return c.Content as string ?? ((c.Background as ImageBrush)?.ImageSource as BitmapImage)?.UriSource?.OriginalString;
                default: return null;
            }
        }

        /// <summary>The shown element with this name or text (visible ones only).</summary>
        UIElement Find(string target)
        {
            var shown = Visible(Frame.Content as FrameworkElement).ToList();
            return shown.FirstOrDefault(e => (e as FrameworkElement)?.Name == target)
                ?? shown.FirstOrDefault(e => Shown(e) == target)
                ?? shown.FirstOrDefault(e => e is WebBrowser w && w.Links.Any(l => l.Key == target))
                ?? shown.FirstOrDefault(e => Shown(e)?.Contains(target) == true)
                ?? throw new ArgumentException("Nothing shown is named or reads \"" + target + "\"");
        }

        static IEnumerable<UIElement> Visible(UIElement e)
        {
            if (e == null || e.Visibility == Visibility.Collapsed) yield break;
            yield return e;
            foreach (var c in ((e as FrameworkElement)?.VisualChildren ?? new UIElement[0]).ToList())
                foreach (var d in Visible(c)) yield return d;
        }

        static IEnumerable<UIElement> Chain(UIElement e)
        {
            for (var x = e; x != null; x = (x as FrameworkElement)?.Parent as UIElement) yield return x;
        }

        void Touch(string target, Action<UIElement> act)
        {
            ui.Invoke(() => act(Find(target)));
            Wait(100);
        }

        void Gesture(string target, Action<GestureListener, UIElement> raise)
        {
            Touch(target, e =>
            {
                foreach (var x in Chain(e))
                {
                    var l = GestureService.Find(x);
                    if (l != null) raise(l, x);
                }
            });
        }

        /// <summary>A finger's tap: Tap, mouse button and the toolkit's Tap up the tree; a button's Click.</summary>
        public void Tap(string target)
        {
            ui.Invoke(() =>
            {
                var page = Frame.Content as PhoneApplicationPage;
                var button = page?.ApplicationBar?.Buttons.OfType<ApplicationBarIconButton>().FirstOrDefault(b => b.Text == target);
                if (button != null) { button.PerformClick(); return; }
                var e = Find(target);
                if (e is WebBrowser w) { w.Tap(target); return; }
                if (e is TextBox box) box.Focus();
                var tap = new System.Windows.Input.GestureEventArgs { OriginalSource = e };
                var mouse = new MouseButtonEventArgs { OriginalSource = e };
                foreach (var x in Chain(e))
                {
                    GestureService.Find(x)?.RaiseTap(x, new Microsoft.Phone.Controls.GestureEventArgs { OriginalSource = e });
                    if (!tap.Handled) x.RaiseTap(tap);
                    if (!mouse.Handled) { x.RaiseMouseDown(mouse); x.RaiseMouseUp(mouse); }
                    if (x is ButtonBase b) { b.PerformClick(); break; }
                }
            });
            Wait(100);
        }

        public void DoubleTap(string target)
        {
            Gesture(target, (l, x) => l.RaiseDoubleTap(x, new Microsoft.Phone.Controls.GestureEventArgs { OriginalSource = x }));
            Touch(target, e => { foreach (var x in Chain(e)) x.RaiseDoubleTap(new System.Windows.Input.GestureEventArgs { OriginalSource = e }); });
        }

        public void Hold(string target)
        {
            Gesture(target, (l, x) => l.RaiseHold(x, new Microsoft.Phone.Controls.GestureEventArgs { OriginalSource = x }));
            Touch(target, e => { foreach (var x in Chain(e)) x.RaiseHold(new System.Windows.Input.GestureEventArgs { OriginalSource = e }); });
        }

        public void Drag(string target, double dx, double dy)
        {
            Gesture(target, (l, x) => l.RaiseDrag(x, dx, dy));
            Touch(target, e => { foreach (var x in Chain(e)) x.RaiseManipulation(new ManipulationDeltaEventArgs { OriginalSource = e }, new ManipulationCompletedEventArgs { OriginalSource = e }); });
        }

        public void Pinch(string target) { Gesture(target, (l, x) => l.RaisePinch(x)); }

        public void Flick(string target, double angle) { Gesture(target, (l, x) => l.RaiseFlick(x, angle)); }

        /// <summary>Focus on the box, then its text.</summary>
        public void Type(string target, string text)
        {
            Touch(target, e =>
            {
                var box = (TextBox)e;
                box.Focus();
                box.Text = text;
            });
        }

        /// <summary>The hardware back key; in a launcher, it returns to the app.</summary>
        public void Back()
        {
            ui.Invoke(() => { if (!Microsoft.Phone.Tasks.Launcher.Return()) Frame.BackKey(); });
            Wait(300);
        }

        /// <summary>The user's answer to the next message box.</summary>
        public void Answer(bool ok) { MessageBox.Answers.Enqueue(ok ? MessageBoxResult.OK : MessageBoxResult.Cancel); }

        /// <summary>Runs one command line; returns what it prints (screen), or null to quit.</summary>
        public string Command(string line)
        {
            var words = line.Trim().Split(' ');
            string rest(int i) => string.Join(" ", words.Skip(i));
            switch (words[0])
            {
                case "": return "";
                case "screen": return Screen();
                case "tap": Tap(rest(1)); return "";
                case "doubletap": DoubleTap(rest(1)); return "";
                case "hold": Hold(rest(1)); return "";
                case "drag": Drag(string.Join(" ", words.Skip(1).Take(words.Length - 3)), double.Parse(words[words.Length - 2]), double.Parse(words[words.Length - 1])); return "";
                case "pinch": Pinch(rest(1)); return "";
                case "flick": Flick(string.Join(" ", words.Skip(1).Take(words.Length - 2)), double.Parse(words[words.Length - 1])); return "";
                case "type": Type(words[1], rest(2)); return "";
                case "back": Back(); return "";
                case "answer": Answer(words.Length < 2 || words[1] != "cancel"); return "";
                case "wait": Wait(int.Parse(words[1])); return "";
                case "quit": return null;
                default: return "unknown command: " + words[0] + "\n";
            }
        }
    }
}
