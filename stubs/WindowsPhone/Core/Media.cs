// Stand-in for Silverlight's System.Windows.Media: brushes, colours, transforms, fonts, the visual
// tree helper, and a plain media player (MediaElement) that opens, plays for the tone's length
// and ends, without sound.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped, Individualizing, AcquiringLicense }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public abstract class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1;
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class ImageBrush : Brush
    {
        public Stretch Stretch { get; set; } = Stretch.Fill;
        public ImageSource ImageSource { get; set; }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
    }

    public abstract class Transform : DependencyObject
    {
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class CompositeTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        public double Rotation { get; set; }
    }

    public abstract class Projection : DependencyObject
    {
    }

    public class PlaneProjection : Projection
    {
        public double RotationZ { get; set; }
    }

    public static class VisualTreeHelper
    {
        static IList<UIElement> Children(DependencyObject reference)
        {
            return (reference as FrameworkElement)?.VisualChildren.ToList() ?? new List<UIElement>();
        }

        public static int GetChildrenCount(DependencyObject reference) { return Children(reference).Count; }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Children(reference)[childIndex]; }
        public static DependencyObject GetParent(DependencyObject reference) { return (reference as FrameworkElement)?.Parent; }

        internal static IEnumerable<UIElement> Walk(DependencyObject root)
        {
            foreach (var c in Children(root))
            {
                yield return c;
                foreach (var d in Walk(c)) yield return d;
            }
        }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Media;

    /// <summary>A plain player: SetSource opens the media and plays it for its length (read from its size at 128 kbit/s), then raises MediaEnded.</summary>
    public class MediaElement : FrameworkElement
    {
        Stream stream;
        Uri source;
        Timer timer;
        DateTime started;
        TimeSpan played, length;

        public MediaElementState CurrentState { get; private set; }
        public Duration NaturalDuration { get { return new Duration(length); } }
        public event RoutedEventHandler CurrentStateChanged, MediaEnded;

        public TimeSpan Position
        {
            get
            {
                var p = CurrentState == MediaElementState.Playing ? played + (DateTime.Now - started) : played;
                return p > length ? length : p;
            }
            set { played = value; started = DateTime.Now; }
        }

        public Uri Source
        {
            get { return source; }
            // Setting a non-null Uri only stores it and opens nothing; only a null closes.
            // Silverlight opens the media at the Uri.
            set { source = value; if (value == null) Close(); }
        }

        public void SetSource(Stream stream)
        {
            Close();
            this.stream = stream;
            length = TimeSpan.FromSeconds(Math.Max(1, stream.Length * 8 / 128000.0));
            State(MediaElementState.Opening);
            // Playback always starts on its own here, since there is no AutoPlay property to turn
            // it off. Silverlight plays on open only while AutoPlay is true, which is its default.
            Dispatcher.BeginInvoke(() =>
            {
                if (this.stream == stream) Play();
            });
        }

        public void Play()
        {
            if (stream == null || CurrentState == MediaElementState.Playing) return;
            if (played >= length) played = TimeSpan.Zero;
            started = DateTime.Now;
            State(MediaElementState.Playing);
            var s = stream;
            timer?.Dispose();
            timer = new Timer(_ => Dispatcher.BeginInvoke(() =>
            {
                if (stream != s || CurrentState != MediaElementState.Playing) return;
                played = length;
                State(MediaElementState.Paused);
                MediaEnded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }), null, length - played, Timeout.InfiniteTimeSpan);
        }

        public void Pause()
        {
            if (CurrentState != MediaElementState.Playing) return;
            played = Position;
            timer?.Dispose();
            State(MediaElementState.Paused);
        }

        public void Stop()
        {
            if (stream == null) return;
            timer?.Dispose();
            played = TimeSpan.Zero;
            State(MediaElementState.Stopped);
        }

        void Close()
        {
            timer?.Dispose();
            stream = null;
            played = TimeSpan.Zero;
            if (CurrentState != MediaElementState.Closed) State(MediaElementState.Closed);
        }

        void State(MediaElementState s)
        {
            CurrentState = s;
            CurrentStateChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }
}
