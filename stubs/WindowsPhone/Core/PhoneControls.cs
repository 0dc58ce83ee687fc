// Stand-in for the phone's own controls and shell (Microsoft.Phone.Controls, Microsoft.Phone.Shell)
// and the phone toolkit's HubTile and gesture listener: values kept, events raised by the phone's
// touch commands, tiles and lifetime events as the phone raises them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Keeps control and shell values as plain properties and raises their events only when the
    /// phone host calls the internal Raise, PerformClick, Launch or Close methods. A gesture
    /// listener is attached per element through GestureService: reading it creates one, while Find
    /// returns only one already attached. Pinned tiles stay in a static list for the process.
    /// </summary>
    public class HubTile : Control
    {
        public string Title { get; set; }
    }

    public class PanoramaItem : ContentControl
    {
    }

    public class Panorama : ItemsControl
    {
        public object DefaultItem { get; set; }
    }

    public class GestureEventArgs : System.Windows.Input.GestureEventArgs
    {
    }

    public class DragStartedGestureEventArgs : GestureEventArgs
    {
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double VerticalChange { get; internal set; }
    }

    public class DragCompletedGestureEventArgs : GestureEventArgs
    {
    }

    public class PinchStartedGestureEventArgs : GestureEventArgs
    {
    }

    public class PinchGestureEventArgs : GestureEventArgs
    {
    }

    public class FlickGestureEventArgs : GestureEventArgs
    {
        public double Angle { get; internal set; }
    }

    public class GestureListener : DependencyObject
    {
        public event EventHandler<GestureEventArgs> Tap, DoubleTap, Hold;
        public event EventHandler<DragStartedGestureEventArgs> DragStarted;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta, PinchCompleted;
        public event EventHandler<FlickGestureEventArgs> Flick;

        internal void RaiseTap(object s, GestureEventArgs e) { Tap?.Invoke(s, e); }
        internal void RaiseDoubleTap(object s, GestureEventArgs e) { DoubleTap?.Invoke(s, e); }
        internal void RaiseHold(object s, GestureEventArgs e) { Hold?.Invoke(s, e); }
        internal void RaiseDrag(object s, double dx, double dy)
        {
            DragStarted?.Invoke(s, new DragStartedGestureEventArgs { OriginalSource = s });
            DragDelta?.Invoke(s, new DragDeltaGestureEventArgs { OriginalSource = s, HorizontalChange = dx, VerticalChange = dy });
            DragCompleted?.Invoke(s, new DragCompletedGestureEventArgs { OriginalSource = s });
        }
        internal void RaisePinch(object s)
        {
            PinchStarted?.Invoke(s, new PinchStartedGestureEventArgs { OriginalSource = s });
            PinchDelta?.Invoke(s, new PinchGestureEventArgs { OriginalSource = s });
            PinchCompleted?.Invoke(s, new PinchGestureEventArgs { OriginalSource = s });
        }
        internal void RaiseFlick(object s, double angle)
        {
            Flick?.Invoke(s, new FlickGestureEventArgs { OriginalSource = s, Angle = angle });
        }
    }

    public static class GestureService
    {
        static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            var l = (GestureListener)obj.GetValue(GestureListenerProperty);
            if (l == null) obj.SetValue(GestureListenerProperty, l = new GestureListener());
            return l;
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value) { obj.SetValue(GestureListenerProperty, value); }

        internal static GestureListener Find(DependencyObject obj) { return (GestureListener)obj.GetValue(GestureListenerProperty); }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class ProgressIndicator : DependencyObject
    {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Text { get; set; }
    }

    public static class SystemTray
    {
        static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);
        static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static ProgressIndicator GetProgressIndicator(DependencyObject element) { return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty); }
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator value) { element.SetValue(ProgressIndicatorProperty, value); }
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        IList Buttons { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public event EventHandler Click;
        internal void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        internal void Launch() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        internal void Close() { Closing?.Invoke(this, new ClosingEventArgs()); }
        internal void Deactivate() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }
        internal void Activate() { Activated?.Invoke(this, new ActivatedEventArgs()); }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public string BackContent { get; set; }
    }

    /// <summary>Tiles pinned to the start screen (kept for the app's run).</summary>
    public sealed class ShellTile
    {
        static readonly List<ShellTile> tiles = new List<ShellTile>();
        public Uri NavigationUri { get; private set; }
        /// <summary>
        /// Starts empty and lists only tiles created here, while on a phone the first entry is
        /// always the app's own primary tile.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles { get { return tiles; } }
        /// <summary>
        /// Adds a second entry for a URI already pinned and keeps the app running, whereas the
        /// phone throws InvalidOperationException for a URI already pinned and leaves the app for
        /// the start screen.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            tiles.Add(new ShellTile { NavigationUri = navigationUri });
            PhoneScreen.Show("tile pinned: " + initialData.Title + " -> " + navigationUri);
        }
    }
}
