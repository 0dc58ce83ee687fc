// Stand-in for the outside servers the five parts call by host name. One Kestrel listener on
// 127.0.0.1 answers for every host: the phone sends its web traffic here as to an HTTP proxy
// (absolute-form request targets), and each server's routes are bound to its host names.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Servers
{
    public static class StubServers
    {
        static WebApplication app;

        /// <summary>The proxy address the phone points its web traffic at, e.g. http://127.0.0.1:5123.</summary>
        public static string ProxyAddress { get; private set; }

        /// <summary>Folder of the data the content servers hold.</summary>
        public static string DataDir => Path.Combine(AppContext.BaseDirectory, "data");

        /// <summary>Where each server's one line per answered request goes (standard output by default).</summary>
        public static Action<string> Log = Console.WriteLine;

        public static string Start()
        {
            if (app != null) return ProxyAddress;
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            app = builder.Build();
            app.Use(async (ctx, next) =>
            {
                await next();
                Log($"[{ctx.Request.Host.Host}] {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
            });
            ComicFeed.Map(app);
            RingtoneServer.Map(app);
            CalnoNoServer.Map(app);
            PriveVoServers.Map(app);
            app.StartAsync().GetAwaiter().GetResult();
            ProxyAddress = app.Urls is var urls ? System.Linq.Enumerable.First(urls) : null;
            return ProxyAddress;
        }
    }
}
