// Stand-in for Silverlight's System.Windows.Controls: panels, content controls, text, images,
// scrolling, progress, a plain media player, item lists and popups. No layout or rendering: values
// are kept and the visual tree is held for the phone's screen and touch.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    /// <summary>A child list that keeps its owner's tree joined.</summary>
    public class PresentationFrameworkCollection<T> : IList<T>, IList
    {
        readonly List<T> items = new List<T>();
        internal Action<T> Added = _ => { }, Removed = _ => { };
        public T this[int index] { get { return items[index]; } set { Removed(items[index]); items[index] = value; Added(value); } }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(T item) { items.Add(item); Added(item); }
        public void Insert(int index, T item) { items.Insert(index, item); Added(item); }
        public bool Remove(T item) { bool r = items.Remove(item); if (r) Removed(item); return r; }
        public void RemoveAt(int index) { var i = items[index]; items.RemoveAt(index); Removed(i); }
        public void Clear() { var all = items.ToList(); items.Clear(); foreach (var i in all) Removed(i); }
        public bool Contains(T item) { return items.Contains(item); }
        public int IndexOf(T item) { return items.IndexOf(item); }
        public void CopyTo(T[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        object IList.this[int index] { get { return this[index]; } set { this[index] = (T)value; } }
        bool IList.IsFixedSize { get { return false; } }
        int IList.Add(object value) { Add((T)value); return Count - 1; }
        bool IList.Contains(object value) { return value is T t && Contains(t); }
        int IList.IndexOf(object value) { return value is T t ? IndexOf(t) : -1; }
        void IList.Insert(int index, object value) { Insert(index, (T)value); }
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return items; } }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
    }

    public class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        internal UIElementCollection(FrameworkElement owner) { Added = owner.Attach; Removed = owner.Detach; }
    }

    public class ItemCollection : PresentationFrameworkCollection<object>
    {
        internal ItemCollection(FrameworkElement owner)
        {
            Added = i => { if (i is UIElement e) owner.Attach(e); };
            Removed = i => { if (i is UIElement e) owner.Detach(e); };
        }
    }

    public abstract class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public UIElementCollection Children { get; }
        protected Panel() { Children = new UIElementCollection(this); }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static void SetRowSpan(FrameworkElement element, int value) { element.SetValue(RowSpanProperty, value); }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.SetValue(ColumnSpanProperty, value); }
    }

    public class Border : FrameworkElement
    {
        UIElement child;
        public UIElement Child
        {
            get { return child; }
            set { if (child != null) Detach(child); child = value; if (value != null) Attach(value); }
        }
        public Brush Background { get; set; }
        public Thickness BorderThickness { get; set; }
        internal override IEnumerable<UIElement> VisualChildren { get { if (child != null) yield return child; } }
    }

    public class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public abstract class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public Thickness BorderThickness { get; set; }
        public double FontSize { get; set; } = 20;
        public FontFamily FontFamily { get; set; }
        public ControlTemplate Template { get; set; }
        protected object DefaultStyleKey { get; set; }

        internal UIElement TemplateRoot;
        Dictionary<string, object> templateNames;

        public virtual void OnApplyTemplate() { }

        protected DependencyObject GetTemplateChild(string childName)
        {
            object o = null;
            templateNames?.TryGetValue(childName, out o);
            return o as DependencyObject;
        }

        public bool ApplyTemplate()
        {
            if (TemplateRoot != null) return false;
            if (Template == null && DefaultStyleKey is Type key)
            {
                var style = Markup.XamlLoader.DefaultStyle(key);
                if (style != null) Markup.XamlLoader.ApplyStyle(this, style);
            }
            if (Template == null) return false;
            templateNames = new Dictionary<string, object>();
            TemplateRoot = Template.Build(this, templateNames);
            Attach(TemplateRoot);
            OnApplyTemplate();
            return true;
        }

        internal override void OnEnter() { ApplyTemplate(); }

        /// <summary>
        /// Focus here always raises GotFocus and returns true, even if the control is already
        /// focused or not in a tree. Silverlight returns false when the control cannot take focus.
        /// </summary>
        public bool Focus() { RaiseGotFocus(); return true; }

        internal override IEnumerable<UIElement> VisualChildren { get { if (TemplateRoot != null) yield return TemplateRoot; } }
    }

    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get { return content; }
            set
            {
                if (content is UIElement old) Detach(old);
                content = value;
                if (value is UIElement e) Attach(e);
            }
        }

        /// <summary>
        /// Content that is not a UIElement, such as a string, gets no element in this tree.
        /// Silverlight would show it through the template's content presenter.
        /// </summary>
        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return base.VisualChildren.Concat(content is UIElement e ? new[] { e } : new UIElement[0]); }
        }
    }

    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content
        {
            get { return content; }
            set { if (content != null) Detach(content); content = value; if (value != null) Attach(value); }
        }
        internal override IEnumerable<UIElement> VisualChildren { get { if (content != null) yield return content; } }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public Brush Foreground { get; set; }
        public double FontSize { get; set; } = 20;
        public FontFamily FontFamily { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class Image : FrameworkElement
    {
        ImageSource source;
        public ImageSource Source
        {
            get { return source; }
            set
            {
                source = value;
                if (value is BitmapImage b)
                {
                    b.ImageOpened += (s, e) => { if (source == b) ImageOpened?.Invoke(this, e); };
                    b.ImageFailed += (s, e) => { if (source == b) ImageFailed?.Invoke(this, e); };
                }
            }
        }
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    public class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }
        public double HorizontalOffset { get; private set; }
        /// <summary>
        /// The offset is only kept at or above zero. With no layout there is no upper bound,
        /// whereas Silverlight also limits it to the scrollable extent.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = Math.Max(0, offset); }
        public void ScrollToHorizontalOffset(double offset) { HorizontalOffset = Math.Max(0, offset); }
    }

    public class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public class ItemsControl : Control
    {
        public ItemCollection Items { get; }
        public ItemsControl() { Items = new ItemCollection(this); }
        /// <summary>
        /// Items that are not UIElements get no element here. Silverlight would generate a
        /// container for each through the item template.
        /// </summary>
        internal override IEnumerable<UIElement> VisualChildren { get { return base.VisualChildren.Concat(Items.OfType<UIElement>()); } }
    }

    public class ListBox : ItemsControl
    {
    }

    public class Frame : ContentControl
    {
        /// <summary>
        /// This stub's Navigate does nothing and returns false. A real frame starts the navigation
        /// and returns true unless it is cancelled.
        /// </summary>
        public virtual bool Navigate(Uri source) { return false; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        internal void PerformClick() { Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
    }

    public abstract class RangeBase : Control
    {
        /// <summary>
        /// There are no Minimum or Maximum here, so Value is kept as set. Silverlight coerces it
        /// into that range.
        /// </summary>
        public double Value { get; set; }
    }

    /// <summary>
    /// This Popup has no Child or IsOpen, so nothing can be shown in it, unlike Silverlight's.
    /// </summary>
    public class Popup : FrameworkElement
    {
    }
}
