// Stand-in for Silverlight's System.Windows.Threading: one UI thread (the phone's dispatcher) with a
// synchronization context, so WebClient completions and BeginInvoke run on it, and DispatcherTimer.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int busy;
        internal static Action<Exception> Unhandled = e => Console.Error.WriteLine(e);

        internal Dispatcher()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref busy);
                // An exception thrown by a queued action goes to Unhandled, which writes it to
                // standard error by default, and the loop moves on to the next action.
                // Silverlight's dispatcher would instead raise Application.UnhandledException.
                try { action(); }
                catch (Exception e) { Unhandled(e); }
                finally { Interlocked.Decrement(ref busy); }
            }
        }

        public bool CheckAccess() { return Thread.CurrentThread == thread; }

        public DispatcherOperation BeginInvoke(Action a)
        {
            queue.Add(a);
            // The returned DispatcherOperation is empty and has no link to the queued action.
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return BeginInvoke(() => d.DynamicInvoke(args));
        }

        /// <summary>Runs f on the UI thread and waits for it (the host's and tests' entry point).</summary>
        internal T Invoke<T>(Func<T> f)
        {
            if (CheckAccess()) return f();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                BeginInvoke(() =>
                {
                    try { result = f(); }
                    catch (Exception e) { error = e is Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw error;
            return result;
        }

        internal void Invoke(Action a) { Invoke<object>(() => { a(); return null; }); }

        /// <summary>True when the queue is empty and nothing runs.</summary>
        internal bool Idle { get { return queue.Count == 0 && busy == 0; } }
    }

    public class DispatcherOperation
    {
    }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }
        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state) { dispatcher.Invoke(() => d(state)); }
        public override SynchronizationContext CreateCopy() { return this; }
    }

    public class DispatcherTimer
    {
        Timer timer;
        TimeSpan interval;
        readonly Dispatcher dispatcher = Deployment.Current.Dispatcher;
        public event EventHandler Tick;

        public TimeSpan Interval
        {
            get { return interval; }
            set { interval = value; if (IsEnabled) { Stop(); Start(); } }
        }

        public bool IsEnabled { get; private set; }

        public void Start()
        {
            lock (this)
            {
                timer?.Dispose();
                IsEnabled = true;
                var ms = Math.Max(1, (long)interval.TotalMilliseconds);
                Timer t = null;
                t = timer = new Timer(_ => dispatcher.BeginInvoke(() =>
                {
                    if (IsEnabled && timer == t && Tick != null) Tick(this, EventArgs.Empty);
                }), null, ms, ms);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                IsEnabled = false;
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
