// Stand-in for the ringtone library's server (ringtone.example): tone lists by page (all, one
// category, or a search over name and singer), the popularity count raised by "digg", and the tone
// files, all from data/ringtones/tones.csv and the files beside it. Counts are kept in memory.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class RingtoneServer
    {
        const string Host = "ringtone.example";
        const int PageSize = 10;

        class Tone
        {
            public int Id, Category, Show;
            public string Name, Singer, Size, Format, File;
        }

        public static void Map(WebApplication app)
        {
            string dir = Path.Combine(StubServers.DataDir, "ringtones");
            Tone[] tones = System.IO.File.ReadAllLines(Path.Combine(dir, "tones.csv")).Skip(1)
                .Where(l => l.Trim() != "").Select(l => l.Split(','))
                .Select(f => new Tone { Id = int.Parse(f[0]), Name = f[1], Singer = f[2], Size = f[3], Format = f[4], Category = int.Parse(f[5]), Show = int.Parse(f[6]), File = f[7] })
                .ToArray();
            var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

            // page from 1; type "-1" (all), "T_<category>" or "S_<keyword>". The reply is a JSON
            // array: a header whose "type" is the page count, then the page's tones; an empty reply
            // when nothing is on that page; an empty array for a malformed request.
            app.MapGet("/list.ashx", (HttpContext ctx) =>
            {
                string type = ctx.Request.Query["type"].ToString();
                Func<Tone, bool> match = null;
                if (type == "-1")
                {
                    match = t => true;
                }
                else if (type.StartsWith("T_") && int.TryParse(type.Substring(2), out int category))
                {
                    match = t => t.Category == category;
                }
                else if (type.StartsWith("S_") && type.Substring(2).Trim() != "")
                {
                    string key = type.Substring(2).Trim();
                    match = t => t.Name.Contains(key, StringComparison.OrdinalIgnoreCase) || t.Singer.Contains(key, StringComparison.OrdinalIgnoreCase);
                }
                if (match == null || !int.TryParse(ctx.Request.Query["page"], out int page) || page < 1)
                {
                    return Results.Text("[]", "application/json", Encoding.UTF8);
                }
                Tone[] found = tones.Where(match).ToArray();
                var rows = found.Skip((page - 1) * PageSize).Take(PageSize).Select(t => (object)new
                {
                    id = t.Id, type = t.Category, name = t.Name, singer = t.Singer, format = t.Format, size = t.Size,
                    url = "http://" + Host + "/tones/" + t.File, show = Volatile.Read(ref t.Show)
                }).ToList();
                if (rows.Count == 0)
                {
                    return Results.Text("", "application/json", Encoding.UTF8);
                }
                rows.Insert(0, new { type = (found.Length + PageSize - 1) / PageSize });
                return Results.Text(JsonSerializer.Serialize(rows, json), "application/json", Encoding.UTF8);
            }).RequireHost(Host);

            // A tone was opened: its popularity goes up by one; the reply is the new count.
            app.MapGet("/digg.ashx", (string id) =>
            {
                Tone tone = tones.FirstOrDefault(t => t.Id.ToString() == id);
                return tone == null ? Results.NotFound() : Results.Text(Interlocked.Increment(ref tone.Show).ToString());
            }).RequireHost(Host);

            app.MapGet("/tones/{file}", (string file) =>
                tones.Any(t => t.File == file) ? Results.File(Path.Combine(dir, file), "audio/mpeg") : Results.NotFound()
            ).RequireHost(Host);
        }
    }
}
