using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using PhoneHost;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the stand-in servers once, points the phone at them, and launches apps on it.</summary>
    public static class TestPhone
    {
        static readonly List<string> requests = new List<string>();

        static TestPhone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "phone-tests-" + Guid.NewGuid().ToString("N")));
            StubServers.Log = line => { lock (requests) requests.Add(line); };
            Phone.UseProxy(StubServers.Start());
        }

        public static Phone Launch(string app, string page = null) { return Phone.Launch(app, page); }

        /// <summary>Runs on the phone's UI thread and waits for it.</summary>
        public static void Ui(Action a) { Deployment.Current.Dispatcher.Invoke(a); }

        public static T Ui<T>(Func<T> f) { return Deployment.Current.Dispatcher.Invoke(f); }

        /// <summary>Waits (up to ms) until done holds.</summary>
        public static bool Until(Func<bool> done, int ms)
        {
            for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(50))
                if (done()) return true;
            return false;
        }

        /// <summary>The server lines logged since the last call.</summary>
        public static List<string> Requests()
        {
            lock (requests)
            {
                var copy = new List<string>(requests);
                requests.Clear();
                return copy;
            }
        }
    }
}
