// Stand-in for the calnoNo ad server (ad.adservice.example): the SDK's protocol under /rest/ (online,
// ads, banner/show, ad/show, ad/finish; each a form post data=<encrypted JSON> answered encrypted the
// same way with the SDK's own MtCalnoNoEntry), the session cookie "req", and the banner and ad pages
// it hands out. A plain ad service: a fixed list of ads served in turn, counts kept in memory;
// NoFill makes it answer "ads" with no ad, ExpireSessions forgets every session.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Prironor.calnoNo.WindowsPhone.Tools.Security;

namespace Servers
{
    public static class CalnoNoServer
    {
        const string Host = "ad.adservice.example";
        const string PageHost = "http://" + Host + "/page/";
        const string FileVersion = "1";
        static readonly string[] AppCodes = { "123456789", "calnono-example" };
        static readonly string[][] Ads = { new[] { "1001", "Fresh coffee, half price today" }, new[] { "1002", "New racing game, free trial" } };
        static readonly MtCalnoNoEntry Crypto = new MtCalnoNoEntry();
        static readonly ConcurrentDictionary<string, string> Sessions = new ConcurrentDictionary<string, string>();
        static int served;

        /// <summary>While true, "ads" answers with an empty ad list (no fill).</summary>
        public static bool NoFill;

        /// <summary>Counts per "<request>:<ad id>", e.g. "ads:1001", "banner/show:1001", "ad/show:1001" (clicks), "ad/finish:1001".</summary>
        public static readonly ConcurrentDictionary<string, int> Counts = new ConcurrentDictionary<string, int>();

        /// <summary>The data of the last "online" request, as read.</summary>
        public static JsonNode LastOnline;

        public static void Map(WebApplication app)
        {
            app.MapPost("/rest/{*request}", async (HttpContext ctx, string request) =>
            {
                var form = await ctx.Request.ReadFormAsync();
                JsonNode data = null;
                try
                {
                    data = JsonNode.Parse(Crypto.Decrypt(form["data"].ToString()));
                }
                catch (Exception)
                {
                }
                string step = request switch { "online" => "1", "ads" => "2", "banner/show" => "3", "ad/show" => "4", "ad/finish" => "5", _ => null };
                if (step == null)
                {
                    return Results.NotFound();
                }
                string session = ctx.Request.Cookies["req"];
                JsonObject reply;
                if (data == null)
                {
                    reply = Reply(step, "4", "data missing or not readable");
                }
                else if (step == "1")
                {
                    reply = Online(ctx, data, session);
                }
                else if (session == null || !Sessions.ContainsKey(session))
                {
                    reply = Reply(step, "2", "session expired");
                }
                else if (step == "2")
                {
                    reply = Reply(step, "1", NoFill ? "no fill" : "ok");
                    reply["HN"] = PageHost;
                    reply["IDL"] = new JsonArray();
                    if (!NoFill)
                    {
                        var ad = Ads[(Interlocked.Increment(ref served) - 1) % Ads.Length];
                        Counts.AddOrUpdate("ads:" + ad[0], 1, (k, n) => n + 1);
                        reply["IDL"].AsArray().Add(new JsonObject { ["ID"] = ad[0], ["BU"] = "banner?id=" + ad[0], ["AA"] = new JsonObject { ["ADDR"] = "ad?id=" + ad[0] } });
                    }
                }
                else if (!Ads.Any(a => a[0] == (string)data["ID"]))
                {
                    reply = Reply(step, "4", "unknown ad ID");
                }
                else
                {
                    Counts.AddOrUpdate(request + ":" + (string)data["ID"], 1, (k, n) => n + 1);
                    reply = Reply(step, "1", "ok");
                }
                return Results.Text(Crypto.Encrypt(reply.ToJsonString()), "text/plain; charset=utf-8");
            }).RequireHost(Host);

            // the banner: a tap anywhere asks the SDK to open the ad page
            app.MapGet("/page/banner", (string id) =>
            {
                var ad = Ads.FirstOrDefault(a => a[0] == id);
                if (ad == null)
                {
                    return Results.NotFound();
                }
                return Html("<body onclick=\"" + Notify("loadAd", "{\"ADDR\":\"" + PageHost + "ad?id=" + id + "\"}", "banner") + "\"><div>" + ad[1] + "</div></body>");
            }).RequireHost(Host);

            // the ad page: one link per JS bridge action, results shown by resultForCallback
            app.MapGet("/page/ad", (string id) =>
            {
                var ad = Ads.FirstOrDefault(a => a[0] == id);
                if (ad == null)
                {
                    return Results.NotFound();
                }
                string[][] links =
                {
                    new[] { "Accelerometer prepare", "accelerometer", "{\"ADDR\":\"prepare\"}" },
                    new[] { "Accelerometer open", "accelerometer", "{\"ADDR\":\"open\"}" },
                    new[] { "Accelerometer close", "accelerometer", "{\"ADDR\":\"close\"}" },
                    new[] { "Compass prepare", "compass", "{\"ADDR\":\"prepare\"}" },
                    new[] { "Compass open", "compass", "{\"ADDR\":\"open\"}" },
                    new[] { "Compass close", "compass", "{\"ADDR\":\"close\"}" },
                    new[] { "Take a photo", "camera", "{\"BODY\":{\"height\":120,\"width\":160}}" },
                    new[] { "Device info", "deviceInfo", "{}" },
                    new[] { "Remember this ad", "setData", "{\"SUB\":\"calnono_ad\",\"BODY\":\"" + id + "\"}" },
                    new[] { "Remembered ad", "getData", "{\"SUB\":\"calnono_ad\"}" },
                    new[] { "Visit the site", "href", "{\"ADDR\":\"http://www.example.com/ad/" + id + "\"}" },
                    new[] { "Where am I", "location", "{}" },
                    new[] { "Mail us", "mailto", "{\"ADDR\":\"ads@example.com\",\"SUB\":\"Ad " + id + "\",\"BODY\":\"Tell me more\"}" },
                    new[] { "Get the app", "market", "{\"ADDR\":\"00000000-0000-0000-0000-00000000" + id + "\"}" },
                    new[] { "Save the picture", "saveImg", "{\"ADDR\":\"" + PageHost + "res/ad.png\"}" },
                    new[] { "Send an SMS", "sms", "{\"ADDR\":\"10086\",\"BODY\":\"AD" + id + "\"}" },
                    new[] { "Call us", "tel", "{\"ADDR\":\"4008001000\",\"BODY\":\"Ad hotline\"}" },
                    new[] { "SDK version", "version", "{}" },
                    new[] { "Vibrate", "vibrator", "{\"ADDR\":\"300\"}" },
                    new[] { "Open this ad again", "loadAd", "{\"ADDR\":\"" + PageHost + "ad?id=" + id + "\"}" },
                };
                var body = new StringBuilder("<body><h1>" + ad[1] + "</h1><div id=\"result\"></div><img src=\"res/ad.png\" />\n");
                foreach (var l in links)
                {
                    body.Append("<p><a onclick=\"" + Notify(l[1], l[2], l[1]) + "\">" + l[0] + "</a></p>\n");
                }
                body.Append("<script type=\"text/javascript\">\nfunction resultForCallback(id, value) {\n    document.getElementById('result').innerHTML = id + ': ' + value;\n}\n</script></body>");
                return Html(body.ToString());
            }).RequireHost(Host);

            // the pictures the pages and the online reply's resource list name
            app.MapGet("/page/res/{file}", (string file) =>
            {
                var path = Path.Combine(StubServers.DataDir, "calnono", Path.GetFileName(file));
                return File.Exists(path) ? Results.File(path, "image/png") : Results.NotFound();
            }).RequireHost(Host);
        }

        public static void ExpireSessions()
        {
            Sessions.Clear();
        }

        // a known app code gets a session (the one it presents, or a new one) and, when its
        // resource version is not the current one, the current resource list
        static JsonObject Online(HttpContext ctx, JsonNode data, string session)
        {
            LastOnline = data;
            string code = (string)data["AI"];
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty((string)data["SID"]))
            {
                return Reply("1", "4", "AI and SID are required");
            }
            if (!AppCodes.Contains(code))
            {
                return Reply("1", "3", "unknown app code");
            }
            session = session ?? Guid.NewGuid().ToString("N");
            Sessions[session] = code;
            ctx.Response.Headers.SetCookie = "req=" + session + "; path=/";
            var reply = Reply("1", "1", "ok");
            reply["HN"] = PageHost;
            reply["FV"] = FileVersion;
            if ((string)data["FV"] != FileVersion)
            {
                reply["RL"] = new JsonObject { ["ad_conner"] = "res/ad_conner.png", ["banner_fg"] = "res/banner_fg.png", ["banner_bg"] = "res/banner_bg.png", ["img_close"] = "res/close.png", ["close"] = "res/close.png" };
            }
            return reply;
        }

        static JsonObject Reply(string step, string cf, string msg)
        {
            return new JsonObject { ["STEP"] = step, ["CF"] = cf, ["MSG"] = msg };
        }

        static string Notify(string action, string json, string callback)
        {
            return "window.external.notify('" + action + ";" + Uri.EscapeDataString(json) + ";" + callback + "')";
        }

        static IResult Html(string body)
        {
            return Results.Content("<html><head><meta charset=\"utf-8\" /></head>\n" + body + "</html>", "text/html; charset=utf-8");
        }
    }
}
