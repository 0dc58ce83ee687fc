// Stand-in for pridaTo's outside services: the ad-configuration servers (cfg.adserver.*), the
// custom-ad server (cus.adserver.example) and its pictures, the request, impression, click, blank
// and audience report servers, the geocoder at maps.google.com and Smaato's ad server. Data is
// under data/privevo: <appid>.json (configuration; <appid>.<country>.json for a country that has its
// own), ads.json (custom ads by nid), places.json. Hosts named in the PRIVEVO_DOWN setting (comma
// separated) are down: they answer 503.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class PriveVoServers
    {
        /// <summary>What the servers got, one entry a request: kind, query and the "c" sign header if sent.</summary>
        public static readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

        static string Dir => Path.Combine(StubServers.DataDir, "privevo");
        static int exchangeTurn;

        public static void Map(WebApplication app)
        {
            app.Use(async (ctx, next) =>
            {
                if (("," + Environment.GetEnvironmentVariable("PRIVEVO_DOWN") + ",").Contains("," + ctx.Request.Host.Host + ","))
                    ctx.Response.StatusCode = 503;
                else
                    await next();
            });
            app.MapGet("/getinfo.ashx", (HttpRequest r) =>
            {
                Record("getinfo", r);
                string file = Path.Combine(Dir, Path.GetFileName(r.Query["appid"] + "." + r.Query["country"] + ".json"));
                if (!File.Exists(file))
                    file = Path.Combine(Dir, Path.GetFileName(r.Query["appid"] + ".json"));
                if (string.IsNullOrEmpty(r.Query["appid"]) || !File.Exists(file))
                    return Results.NotFound();
                var config = JsonNode.Parse(File.ReadAllText(file));
                // The client sends the timestamp of the configuration it holds; a current one needs no copy.
                if (r.Query["timestamp"] == (string)config["extra"]["timestamp"])
                    return Results.Text("[\"empty\"]");
                return Results.Text(config.ToJsonString(), "application/json");
            }).RequireHost("cfg.adserver.com", "cfg.adserver.org", "cfg.adserver.net", "cfg.adserver.mobi");

            // Network types as the configuration's rations name them.
            foreach (var (path, type) in new[] { ("custom", 9), ("Exchange", 45), ("WelrovoAD", 48), ("Premium", 27), ("Recommend", 54) })
                app.MapGet("/" + path + ".ashx", (HttpRequest r) => CustomAd(r, path, type)).RequireHost("cus.adserver.example");
            app.MapGet("/pic/{name}", (string name) =>
            {
                string file = Path.Combine(Dir, Path.GetFileName(name));
                return File.Exists(file) ? Results.File(file, name.EndsWith(".gif") ? "image/gif" : "image/png") : Results.NotFound();
            }).RequireHost("cus.adserver.example", "soma.smaato.net");

            foreach (var (host, path, kind) in new[] { ("req", "/exrequest.ashx", "request"), ("imp", "/exmet.ashx", "impression"),
                ("clk", "/exclick.ashx", "click"), ("blk", "/blank.ashx", "blank"), ("cfg", "/Audiance.ashx", "audience") })
                app.MapGet(path, (HttpRequest r) => { Record(kind, r); return Results.Text("ok"); }).RequireHost(host + ".adserver.example");

            app.MapGet("/maps/api/geocode/json", (HttpRequest r) => Geocode(r)).RequireHost("maps.google.com");

            app.MapGet("/oapi/reqAd.jsp", (HttpRequest r) =>
            {
                Record("smaato", r);
                const string head = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><response xmlns=\"http://soma.smaato.com/oapi/\">";
                string space = r.Query["adspace"];
                if (!long.TryParse(space, out _) || !long.TryParse(r.Query["pub"], out _) || r.Query["format"] != "IMG")
                    return Results.Text(head + "<status>error</status></response>", "text/xml");
                return Results.Text(head + "<status>success</status><ads><ad type=\"IMG\" width=\"480\" height=\"72\">"
                    + "<link>http://soma.smaato.net/pic/banner.png</link>"
                    + "<action type=\"LINK\" target=\"http://www.example.com/smaato?adspace=" + space + "\"/>"
                    + "<beacons><beacon>http://soma.smaato.net/oapi/beacon.jsp?adspace=" + space + "</beacon></beacons>"
                    + "</ad></ads></response>", "text/xml");
            }).RequireHost("soma.smaato.net");
            app.MapGet("/oapi/beacon.jsp", (HttpRequest r) => { Record("beacon", r); return Results.Text(""); }).RequireHost("soma.smaato.net");
        }

        static void Record(string kind, HttpRequest r)
        {
            string sign = r.Headers["c"];
            Received.Enqueue(kind + " " + r.QueryString.Value?.TrimStart('?') + (sign == null ? "" : " c=" + sign));
        }

        /// <summary>Answers the ad held for the nid sent (the exchange swaps the held ads in turn); serving it counts as its impression.</summary>
        static IResult CustomAd(HttpRequest r, string path, int type)
        {
            Record(path, r);
            var ads = JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "ads.json"))).AsObject();
            string nid = type == 45 ? ads.ElementAt((Interlocked.Increment(ref exchangeTurn) - 1) % ads.Count).Key : r.Query["nid"];
            if (nid == null || !ads.ContainsKey(nid))
                return Results.Text("");
            string appid = r.Query["appid"], country = r.Query["country"], client = r.Query["client"], uuid = r.Query["uuid"];
            // Premium requests carry the MD5 sign of their fields in the "c" header.
            if (type == 27 && !string.Equals(r.Headers["c"], Md5(appid + type + country + client + r.Query["nt"] + uuid + nid + "YOUR_REQUEST_SIGNING_KEY"), StringComparison.OrdinalIgnoreCase))
                return Results.Text("");
            var ad = ads[nid].DeepClone().AsObject();
            ad["cid"] = nid;
            ad["metrics_url"] = "http://clk.adserver.example/exclick.ashx?appid=" + Uri.EscapeDataString(appid ?? "") + "&nid=" + nid + "&type=" + type
                + "&uuid=" + uuid + "&client=" + client + "&adtype=" + r.Query["adtype"] + "&country=" + country;
            return Results.Text(ad.ToJsonString(), "application/json");
        }

        static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));

        /// <summary>Reverse geocoding: the locality nearest the coordinates sent, with its province and country.</summary>
        static IResult Geocode(HttpRequest r)
        {
            var ll = ((string)r.Query["latlng"] ?? "").Split(',');
            if (ll.Length != 2 || !double.TryParse(ll[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(ll[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng))
                return Results.Text("{\"results\":[],\"status\":\"INVALID_REQUEST\"}", "application/json");
            // Google's geocoder can give several results, down to street addresses. This stub
            // always gives exactly one locality-level result: the place in places.json with the
            // smallest sum of squared differences in degrees of latitude and longitude.
            var p = JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "places.json"))).AsArray()
                .OrderBy(x => Math.Pow((double)x["lat"] - lat, 2) + Math.Pow((double)x["lng"] - lng, 2)).First();
            string city = (string)p["city"], province = (string)p["province"], country = (string)p["country"];
            var result = new
            {
                address_components = new[]
                {
                    new { long_name = city, short_name = city, types = new[] { "locality", "political" } },
                    new { long_name = province, short_name = province, types = new[] { "administrative_area_level_1", "political" } },
                    new { long_name = country, short_name = (string)p["cc"], types = new[] { "country", "political" } },
                },
                formatted_address = country + province + (city == province ? "" : city),
                geometry = new { location = new { lat = (double)p["lat"], lng = (double)p["lng"] }, location_type = "APPROXIMATE" },
                types = new[] { "locality", "political" },
            };
            return Results.Text(JsonSerializer.Serialize(new { results = new[] { result }, status = "OK" }), "application/json");
        }
    }
}
