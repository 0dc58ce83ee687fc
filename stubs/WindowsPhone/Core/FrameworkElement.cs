// Stand-in for Silverlight's FrameworkElement, resources, styles, Application and Deployment.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public abstract class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), null);
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public double MinWidth { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public object Tag { get; set; }
        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public DependencyObject Parent { get; internal set; }

        ResourceDictionary resources;
        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        Style style;
        public Style Style
        {
            get { return style; }
            set { style = value; if (value != null) Markup.XamlLoader.ApplyStyle(this, value); }
        }

        /// <summary>Size without layout: the set size, else the parent's, else the screen's.</summary>
        public double ActualWidth
        {
            // Silverlight reports 0 here until a layout pass has run, then the laid-out size. This
            // stub gives a value at once and ignores Margin and alignment.
            get { return !double.IsNaN(Width) ? Width : Parent is FrameworkElement p ? p.ActualWidth : Application.Current?.Host.Content.Width ?? 480; }
        }

        public double ActualHeight
        {
            get { return !double.IsNaN(Height) ? Height : Parent is FrameworkElement p ? p.ActualHeight : Application.Current?.Host.Content.Height ?? 800; }
        }

        public event RoutedEventHandler Loaded, Unloaded;

        /// <summary>Names of the XAML this element was loaded from (set on the loaded root).</summary>
        internal Dictionary<string, object> NameScope;
        internal FrameworkElement ScopeOwner;
        internal bool IsLive;

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent as FrameworkElement)
            {
                var scope = (e.ScopeOwner ?? e).NameScope;
                object found;
                if (scope != null && scope.TryGetValue(name, out found)) return found;
            }
            // If no name scope up the parent chain holds the name, this falls back to searching
            // the whole subtree by Name. Silverlight's FindName looks only in name scopes and
            // gives null otherwise.
            return VisualTreeHelper.Walk(this).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name);
        }

        /// <summary>Visual children, for VisualTreeHelper and tree walks.</summary>
        internal virtual IEnumerable<UIElement> VisualChildren { get { yield break; } }

        internal void Attach(UIElement child)
        {
            var fe = child as FrameworkElement;
            if (fe == null) return;
            fe.Parent = this;
            if (IsLive) fe.Enter();
        }

        internal void Detach(UIElement child)
        {
            var fe = child as FrameworkElement;
            if (fe == null || fe.Parent != this) return;
            fe.Parent = null;
            if (fe.IsLive) fe.Leave();
        }

        internal virtual void OnEnter() { }

        internal void Enter()
        {
            if (IsLive) return;
            IsLive = true;
            OnEnter();
            foreach (var c in VisualChildren.OfType<FrameworkElement>().ToList()) c.Enter();
            Dispatcher.BeginInvoke(() =>
            {
                if (!IsLive) return;
                Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            });
        }

        internal void Leave()
        {
            if (!IsLive) return;
            IsLive = false;
            foreach (var c in VisualChildren.OfType<FrameworkElement>().ToList()) c.Leave();
            Dispatcher.BeginInvoke(() => Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this }));
        }
    }

    public class ResourceDictionary : IEnumerable
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();
        public object this[object key]
        {
            get { object v; return items.TryGetValue(key, out v) ? v : null; }
            set { items[key] = value; }
        }
        public void Add(object key, object value) { items.Add(key, value); }
        public bool Contains(object key) { return items.ContainsKey(key); }
        public void Remove(object key) { items.Remove(key); }
        internal IEnumerable<object> Values { get { return items.Values; } }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Style
    {
        public Type TargetType { get; set; }
        public List<Setter> Setters { get; } = new List<Setter>();
    }

    public class Setter
    {
        /// <summary>The property's name, as the XAML writes it.</summary>
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public class PropertyPath
    {
        public string Path { get; private set; }
        public PropertyPath(string path) { Path = path; }
        public PropertyPath(object parameter) { Path = parameter as string ?? (parameter as DependencyProperty)?.Name; }
    }

    /// <summary>What the phone showed besides the page: toasts, message boxes, launchers.</summary>
    public static class PhoneScreen
    {
        static readonly List<string> lines = new List<string>();
        public static void Show(string line) { lock (lines) lines.Add(line); }
        internal static string[] Take() { lock (lines) { var a = lines.ToArray(); lines.Clear(); return a; } }
    }

    public class Deployment : DependencyObject
    {
        static readonly Deployment current = new Deployment();
        readonly Dispatcher dispatcher = new Dispatcher();
        public static Deployment Current { get { return current; } }
        public new Dispatcher Dispatcher { get { return dispatcher; } }
        public string EntryPointAssembly { get { return Application.Current?.GetType().Assembly.GetName().Name; } }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }
        public bool Handled { get; set; }
    }

    public class Content
    {
        public double ActualWidth { get { return Width; } }
        public double ActualHeight { get { return Height; } }
        internal double Width = 480, Height = 800;
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
        public Settings Settings { get; } = new Settings();
    }

    public class Application
    {
        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        UIElement rootVisual;
        public UIElement RootVisual
        {
            get { return rootVisual; }
            // Each set replaces the root and enters the new one without leaving the old one.
            // Silverlight lets RootVisual be set only once.
            set { rootVisual = value; (value as FrameworkElement)?.Enter(); }
        }

        public Application() { Current = this; }

        internal bool RaiseUnhandled(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = e };
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Markup.XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>A file of the app's package: "/Assembly;component/path" or a path in the app's assembly.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var s = Markup.XamlLoader.OpenPackageFile(uriResource.OriginalString);
            return s == null ? null : new StreamResourceInfo(s, null);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}
