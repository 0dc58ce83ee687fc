// Stand-in for Silverlight's System.Windows.Media.Animation: a storyboard sets each animated property
// to its start value (From), runs for its longest child's duration, then sets each to its final value
// and raises Completed.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public event EventHandler Completed;
        internal void RaiseCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
        internal DependencyObject Target;
        internal string TargetName, TargetProperty;
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    public sealed class Storyboard : Timeline
    {
        Timer timer;
        int run;
        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline element, DependencyObject value) { element.Target = value; }
        public static void SetTargetName(Timeline element, string name) { element.TargetName = name; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.TargetProperty = path.Path; }

        /// <summary>The element whose resources hold this storyboard (to resolve target names).</summary>
        internal FrameworkElement Owner;

        public void Begin()
        {
            Stop();
            foreach (var a in Children.OfType<DoubleAnimation>().Where(a => a.From.HasValue)) Apply(a, a.From.Value);
            int mine = ++run;
            // The storyboard's own Duration counts only when it has no children. In Silverlight, a
            // Duration set on the storyboard would be its length.
            var length = Children.Select(c => c.Duration.HasTimeSpan ? c.Duration.TimeSpan : TimeSpan.Zero)
                .DefaultIfEmpty(Duration.HasTimeSpan ? Duration.TimeSpan : TimeSpan.Zero).Max();
            var dispatcher = Dispatcher;
            timer = new Timer(_ => dispatcher.BeginInvoke(() =>
            {
                if (mine != run) return;
                foreach (var a in Children.OfType<DoubleAnimation>().Where(a => a.To.HasValue)) Apply(a, a.To.Value);
                RaiseCompleted();
            }), null, length, Timeout.InfiniteTimeSpan);
        }

        void Apply(DoubleAnimation a, double value)
        {
            var target = a.Target ?? (a.TargetName != null ? Owner?.FindName(a.TargetName) as DependencyObject : null);
            var name = (a.TargetProperty ?? "").Trim('(', ')');
            name = name.Substring(name.LastIndexOf('.') + 1);
            var p = target?.GetType().GetProperty(name);
            if (p != null && p.CanWrite && p.PropertyType == typeof(double)) p.SetValue(target, value);
        }

        /// <summary>
        /// In Silverlight, Stop returns the animated properties to their values from before the
        /// animation. This stub only cancels the pending end, so a value set from From stays.
        /// </summary>
        public void Stop()
        {
            run++;
            timer?.Dispose();
            timer = null;
        }
    }
}
