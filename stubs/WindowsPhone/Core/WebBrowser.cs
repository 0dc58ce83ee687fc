// Stand-in for the phone's WebBrowser control (a renderer, kept plain): it fetches the page over
// HTTP, keeps its text and links, runs its scripts and body onload in Jint when IsScriptEnabled,
// with window.external.notify raising ScriptNotify, navigator.userAgent set and an element's
// innerHTML (found by id) changing what the page shows; a tap on a link's
// text runs that link's onclick (the body's onclick where no link has that text).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Jint;

namespace Microsoft.Phone.Controls
{
    public class NotifyEventArgs : EventArgs
    {
        public string Value { get; internal set; }
    }

    public sealed class WebBrowser : Control
    {
        internal const string UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows Phone OS 7.0; Trident/3.1; IEMobile/7.0)";
        static readonly HttpClient http = new HttpClient { DefaultRequestHeaders = { { "User-Agent", UserAgent } } };
        Engine engine;
        string bodyOnclick, page;
        int navigation;

        public bool IsScriptEnabled { get; set; }
        public Uri Source { get; private set; }
        /// <summary>The page's text, as the phone's screen shows it.</summary>
        internal string Text { get; private set; }
        /// <summary>The page's links: shown text and onclick script.</summary>
        internal List<KeyValuePair<string, string>> Links { get; } = new List<KeyValuePair<string, string>>();

        public event LoadCompletedEventHandler LoadCompleted;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<NotifyEventArgs> ScriptNotify;

        public void Navigate(Uri uri)
        {
            int mine = ++navigation;
            var dispatcher = Dispatcher;
            http.GetStringAsync(uri).ContinueWith(t => dispatcher.BeginInvoke(() =>
            {
                if (mine != navigation) return;
                if (t.IsFaulted)
                {
                    NavigationFailed?.Invoke(this, new NavigationFailedEventArgs { Uri = uri, Exception = t.Exception.InnerException });
                    return;
                }
                Source = uri;
                Show(t.Result, uri);
            }));
        }

        public void NavigateToString(string html)
        {
            int mine = ++navigation;
            Dispatcher.BeginInvoke(() => { if (mine == navigation) Show(html, null); });
        }

        public object InvokeScript(string scriptName, params string[] args)
        {
            if (engine == null) throw new InvalidOperationException("No script is running in the page.");
            return engine.Invoke(scriptName, args.Cast<object>().ToArray()).ToObject();
        }

        void Show(string html, Uri uri)
        {
            var body = Regex.Match(html, @"<body\b([^>]*)>(.*?)(</body>|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            bodyOnclick = body.Success ? Attribute(body.Groups[1].Value, "onclick") : null;
            Render(body.Success ? body.Groups[2].Value : html);
            engine = null;
            if (IsScriptEnabled)
            {
                engine = new Engine();
                engine.SetValue("__notify", new Action<string>(v => ScriptNotify?.Invoke(this, new NotifyEventArgs { Value = v })));
                // a script's innerHTML on an element with an id changes what the page shows
                engine.SetValue("__html", new Action<string, string>((id, v) => Render(Regex.Replace(page, @"(<(\w+)\b[^>]*\bid=[""']" + Regex.Escape(id) + @"[""'][^>]*>).*?(</\2>)", m => m.Groups[1].Value + v + m.Groups[3].Value, RegexOptions.Singleline))));
                engine.Execute("var window = this; window.external = { notify: function (v) { __notify(String(v)); } };" +
                    "var navigator = { userAgent: '" + UserAgent + "' }; var __elements = {};" +
                    "var document = { getElementById: function (id) { var e = __elements[id], h = ''; if (!e) { e = __elements[id] = { id: id, style: {} };" +
                    " Object.defineProperty(e, 'innerHTML', { get: function () { return h; }, set: function (v) { h = String(v); __html(id, h); } }); } return e; } };" +
                    "var location = { href: '" + uri + "' };");
                foreach (Match m in Regex.Matches(html, @"<script\b[^>]*>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                    Run(m.Groups[1].Value);
                if (body.Success) Run(Attribute(body.Groups[1].Value, "onload"));
            }
            LoadCompleted?.Invoke(this, new NavigationEventArgs { Uri = uri, Content = this });
        }

        /// <summary>Shows the page body's markup: its text and links.</summary>
        void Render(string markup)
        {
            page = markup;
            Links.Clear();
            foreach (Match m in Regex.Matches(markup, @"<a\b([^>]*)>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                Links.Add(new KeyValuePair<string, string>(Plain(m.Groups[2].Value), Attribute(m.Groups[1].Value, "onclick") ?? ""));
            Text = Plain(markup);
        }

        void Run(string script)
        {
            if (string.IsNullOrEmpty(script) || engine == null) return;
            try { engine.Execute(script); }
            catch (Exception e) { Console.Error.WriteLine("script error: " + e.Message); }
        }

        /// <summary>A finger's tap on the shown text: that link's onclick, else the body's.</summary>
        internal bool Tap(string text)
        {
            var link = Links.FirstOrDefault(l => l.Key == text);
            if (link.Key == null && (bodyOnclick == null || Text == null || !Text.Contains(text))) return false;
            Run(link.Key != null ? link.Value : bodyOnclick);
            return true;
        }

        static string Attribute(string attributes, string name)
        {
            var m = Regex.Match(attributes, name + @"\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
            return !m.Success ? null : System.Net.WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
        }

        static string Plain(string html)
        {
            html = Regex.Replace(html, @"<(script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]+>", " "), @"\s+", " ").Trim());
        }
    }
}
