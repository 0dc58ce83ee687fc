// Stand-in for the comic site's feed (baozoumanhua.com): a group's latest articles as JSON pages,
// newest first, and the pictures they name. Computed from the articles held in data/comics.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class ComicFeed
    {
        const string Host = "baozoumanhua.com";
        const int PageSize = 4;
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static string Dir => Path.Combine(StubServers.DataDir, "comics");

        public static void Map(WebApplication app)
        {
            // page N (1-based, default 1) of the group's articles; past the last page the list is empty.
            app.MapGet("/groups/{group:int}/latest.json", (HttpContext ctx, int group, int? page) =>
            {
                var pages = JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "articles.json"))).AsArray()
                    .Where(a => (int)a["group_id"] == group)
                    .OrderByDescending(a => (string)a["published_at"], StringComparer.Ordinal)
                    .Chunk(PageSize).ToArray();
                var articles = new JsonArray();
                foreach (var a in pages.ElementAtOrDefault((page ?? 1) - 1) ?? [])
                {
                    var article = a.DeepClone();
                    article["picture"] = "http://" + ctx.Request.Host + "/pictures/" + (string)a["picture_file_name"];
                    articles.Add(article);
                }
                var root = new JsonObject { ["total_pages"] = pages.Length, ["articles"] = articles };
                return Results.Text(root.ToJsonString(Options), "application/json; charset=utf-8");
            }).RequireHost(Host);

            // the pictures, only to pages of the site itself (the app sends the site as Referer)
            app.MapGet("/pictures/{file}", (HttpContext ctx, string file) =>
            {
                var path = Path.Combine(Dir, "pictures", Path.GetFileName(file));
                if (!ctx.Request.Headers.Referer.ToString().StartsWith("http://" + Host + "/"))
                {
                    return Results.StatusCode(403);
                }
                if (!File.Exists(path))
                {
                    return Results.NotFound();
                }
                return Results.File(path, path.EndsWith(".gif") ? "image/gif" : "image/jpeg");
            }).RequireHost(Host);
        }
    }
}
