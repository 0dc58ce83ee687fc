using System;
using System.Collections.Generic;
using System.IO;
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
