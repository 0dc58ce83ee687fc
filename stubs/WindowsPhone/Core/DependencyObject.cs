// Stand-in for Silverlight's element base classes (System.Windows): property values kept, the
// visual tree with Loaded/Unloaded, routed input events, name scopes and styles.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        internal object DefaultValue;
        internal PropertyChangedCallback Changed;
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; Changed = propertyChangedCallback; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { Changed = propertyChangedCallback; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyProperty Property { get; internal set; }
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public class DependencyProperty
    {
        internal string Name;
        internal Type PropertyType, OwnerType;
        internal PropertyMetadata Metadata;
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, Metadata = typeMetadata ?? new PropertyMetadata(null) };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        internal object Default
        {
            get
            {
                if (Metadata.DefaultValue != null) return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : dp.Default;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            if (dp.Metadata.Changed != null && !Equals(old, value))
                dp.Metadata.Changed(this, new DependencyPropertyChangedEventArgs { Property = dp, OldValue = old, NewValue = value });
        }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniformLength) { Left = Top = Right = Bottom = uniformLength; }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public struct GridLength
    {
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Point(double x, double y) { X = x; Y = y; }
    }

    public struct Duration
    {
        public TimeSpan TimeSpan { get; private set; }
        public bool HasTimeSpan { get; private set; }
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; HasTimeSpan = true; }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException { get; internal set; }
    }

    public abstract class UIElement : DependencyObject
    {
        /// <summary>
        /// Visibility and Opacity are plain properties here, so setting them raises no
        /// property-changed callback, whereas Silverlight backs them with VisibilityProperty and
        /// OpacityProperty.
        /// </summary>
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public Transform RenderTransform { get; set; }
        public Point RenderTransformOrigin { get; set; }
        public Projection Projection { get; set; }

        public event EventHandler<GestureEventArgs> Tap, DoubleTap, Hold;
        public event MouseButtonEventHandler MouseLeftButtonDown, MouseLeftButtonUp;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event RoutedEventHandler GotFocus;

        /// <summary>
        /// Each Raise method invokes only this element's own handlers; it does not route the event
        /// up to parents.
        /// </summary>
        internal void RaiseTap(GestureEventArgs e) { Tap?.Invoke(this, e); }
        internal void RaiseDoubleTap(GestureEventArgs e) { DoubleTap?.Invoke(this, e); }
        internal void RaiseHold(GestureEventArgs e) { Hold?.Invoke(this, e); }
        internal void RaiseMouseDown(MouseButtonEventArgs e) { MouseLeftButtonDown?.Invoke(this, e); }
        internal void RaiseMouseUp(MouseButtonEventArgs e) { MouseLeftButtonUp?.Invoke(this, e); }
        /// <summary>
        /// Delta and Completed are raised back to back from one call, and there is no
        /// ManipulationStarted; Silverlight raises Started, then Delta repeatedly over the gesture,
        /// then Completed.
        /// </summary>
        internal void RaiseManipulation(ManipulationDeltaEventArgs d, ManipulationCompletedEventArgs c)
        {
            ManipulationDelta?.Invoke(this, d);
            ManipulationCompleted?.Invoke(this, c);
        }
        internal virtual void RaiseGotFocus() { GotFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
    }
}
