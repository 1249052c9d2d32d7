// Working replacement of the app's web services (the app's own catalog site and the Zune
// marketplace catalog) for local runs: the answer to each request, computed from the catalog data.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace CatalogServer
{
    /// <summary>A status, a content type and a body.</summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType;
        public byte[] Body;

        public static Reply Text(int status, string text) =>
            new Reply { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };

        public static Reply Xml(XElement root, string type = "text/xml") =>
            new Reply { ContentType = type + "; charset=utf-8", Body = Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting)) };
    }

    public class Answers
    {
        const string SitePrefix = "/newbeslephonela/app/";
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        static readonly XNamespace Zune = "http://schemas.zune.net/catalog/apps/2008/02";
        static readonly ConcurrentDictionary<(int, int), byte[]> Pngs = new ConcurrentDictionary<(int, int), byte[]>();

        readonly Catalog _data;
        readonly ConcurrentDictionary<string, int> _votes;
        Dictionary<string, string> _query;

        public Answers(Catalog data, ConcurrentDictionary<string, int> votes) => (_data, _votes) = (data, votes);

        /// <summary>Answers an absolute http URL.</summary>
        public Reply Answer(string url)
        {
            string rest = url.Substring("http://".Length);
            int slash = rest.IndexOfAny(new[] { '/', '?' });
            string host = (slash < 0 ? rest : rest.Substring(0, slash)).ToLowerInvariant();
            if (host.Contains(':'))
                host = host.Substring(0, host.IndexOf(':'));
            string pathAndQuery = slash < 0 ? "/" : rest.Substring(slash);
            int mark = pathAndQuery.IndexOf('?');
            string path = mark < 0 ? pathAndQuery : pathAndQuery.Substring(0, mark);
            string rawQuery = mark < 0 ? "" : pathAndQuery.Substring(mark + 1);
            _query = ParseQuery(rawQuery);

            var reply = host switch
            {
                "www.appcatalog.example" => Site(path),
                "www.updates.example" when path == "/app/getupdate.php" =>
                    Reply.Xml(new XElement("data", new XElement("appUpdateCount", _data.Apps.Count))),
                "catalog.zune.net" => Marketplace(path, rawQuery),
                _ => null
            };
            return reply ?? Reply.Text(404, "not found");
        }

        /// <summary>The query pairs, decoded ('+' is a space); a repeated key keeps its first value.</summary>
        static Dictionary<string, string> ParseQuery(string raw)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string[] pair in raw.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
                result.TryAdd(Decode(pair[0]), pair.Length > 1 ? Decode(pair[1]) : "");
            return result;
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        string Q(string key, string fallback = "") => _query.TryGetValue(key, out var v) ? v : fallback;

        int QInt(string key, int fallback) => int.TryParse(Q(key), out int v) ? v : fallback;

        // ---- the own catalog site ----

        Reply Site(string path)
        {
            if (path.StartsWith("/img/"))
                return Png(160, 160);
            if (path.Equals("/plus/getpingce.php", StringComparison.OrdinalIgnoreCase))
                return Reply.Xml(new XElement("data", _data.Reviews.Select(r => new XElement("article",
                    new XElement("articleid", r.Id), new XElement("title", r.Title), new XElement("addtime", r.AddTime),
                    new XElement("appimage", r.AppImage), new XElement("rankscore", r.RankScore)))));
            if (path.Equals("/plus/pingce_no.php", StringComparison.OrdinalIgnoreCase))
            {
                var review = _data.Reviews.FirstOrDefault(r => r.Id == Q("id"));
                return review == null ? null : Reply.Xml(new XElement("data", new XElement("softid", review.SoftId),
                    review.Parts.Select(p => new XElement(p.Name.LocalName, p.Value))));
            }
            if (!path.StartsWith(SitePrefix, StringComparison.OrdinalIgnoreCase))
                return null;
            return path.Substring(SitePrefix.Length).ToLowerInvariant() switch
            {
                "getlist.php" => GetList(), "getsoftinfo.php" => SoftInfo(), "softmanage.php" => Vote(),
                "updatenotice.php" => UpdateNotice(), "gettopic.php" => TopicAnswer(), _ => null
            };
        }

        int Praise(SiteApp app) => app.Praise + _votes.GetValueOrDefault(app.Id);

        /// <summary>The score as the client reads it: ten times the stars.</summary>
        static string Score10(SiteApp app) => Math.Round(app.Score * 10).ToString(CultureInfo.InvariantCulture);

        XElement Soft(SiteApp app, params object[] more) => new XElement("soft",
            new XElement("softname", app.Name), new XElement("version", app.Version), new XElement("price", app.Price),
            new XElement("softscore", Score10(app)), new XElement("softratecount", Praise(app)),
            new XElement("imgurl", app.ImgUrl), new XElement("softid", app.Id), new XElement("titlecolor", app.TitleColor),
            more);

        Reply GetList()
        {
            string act = Q("act");
            if (act == "top20")
                return Reply.Xml(new XElement("data", new XElement("softdata",
                    _data.Apps.Where(a => a.Lists.Contains("top")).Take(20).Select(a => Soft(a)))));
            if (act == "show")
            {
                var show = _data.Apps.FirstOrDefault(a => a.Lists.Contains("show"));
                return Reply.Xml(new XElement("data", new XElement("softdata",
                    show == null ? null : Soft(show, new XElement("softdp", show.Comment)))));
            }
            string cid = Q("cid", "all");
            var matching = _data.Apps
                .Where(a => act == "sort" || a.Lists.Contains(act))
                .Where(a => cid == "all" || a.Category == cid)
                .ToList();
            if (matching.Count == 0)
                return Reply.Xml(new XElement("data", new XElement("appCount", 0), new XElement("softdata", "-1")));
            int start = Math.Clamp(QInt("start", 0), 0, matching.Count);
            int end = Math.Clamp(QInt("end", matching.Count), start, matching.Count);
            return Reply.Xml(new XElement("data", new XElement("appCount", matching.Count),
                new XElement("softdata", matching.Skip(start).Take(end - start).Select(a =>
                    Soft(a, a.OldPrice == "" ? null : new XElement("oldprice", a.OldPrice))))));
        }

        Reply SoftInfo()
        {
            var app = _data.FindApp(Q("softid"));
            return app == null ? null : Reply.Xml(new XElement("data", new XElement("softdata", new XElement("soft",
                new XElement("softcontent", app.Content), new XElement("softdp", app.Comment),
                new XElement("images", app.Shots.Select(s => new XElement("image", s)))))));
        }

        Reply Vote()
        {
            var app = Q("action") == "ratecount" ? _data.FindApp(Q("softid")) : null;
            if (app != null)
                _votes.AddOrUpdate(app.Id, 1, (_, n) => n + 1);
            return Reply.Xml(new XElement("data", new XElement("status", app != null ? "ok" : "error")));
        }

        Reply UpdateNotice()
        {
            string asked = Q("version");
            bool newer = Version.TryParse(_data.LatestVersion, out var latest) && Version.TryParse(asked, out var current)
                ? latest > current
                : _data.LatestVersion != asked;
            return Reply.Xml(new XElement("data",
                new XElement("isscore", _data.IsScore),
                new XElement("softUpadte", new XElement("updateStatus", newer ? "1" : "0"),
                    new XElement("noticTitle", _data.NoticeTitle), new XElement("noticContent", _data.NoticeContent)),
                new XElement("softActivity", new XElement("activityStatus", _data.ActivityStatus),
                    new XElement("activityID", _data.ActivityId), new XElement("activityTitle", _data.ActivityTitle),
                    new XElement("activityContent", _data.ActivityContent), new XElement("activityLink", _data.ActivityLink))));
        }

        Reply TopicAnswer()
        {
            if (Q("act") == "gettopic")
                return Reply.Xml(new XElement("data", _data.Topics.Select(t => new XElement("topic",
                    new XElement("topicid", t.Id), new XElement("topicname", t.Name),
                    new XElement("topicimg", t.Img), new XElement("topicdesc", t.Desc)))));
            var topic = Q("act") == "getapp" ? _data.Topics.FirstOrDefault(t => t.Id == Q("tid")) : null;
            return topic == null ? null : Reply.Xml(new XElement("data", topic.AppIds.Select(_data.FindApp).Where(a => a != null)
                .Select(a => new XElement("app",
                    new XElement("appname", a.Name), new XElement("version", a.Version), new XElement("price", a.Price),
                    new XElement("softscore", Score10(a)), new XElement("softratecount", Praise(a)),
                    new XElement("imgurl", a.ImgUrl), new XElement("appguid", a.Id), new XElement("content", a.Comment)))));
        }

        // ---- the Zune marketplace catalog ----

        static readonly Regex ImagePath = new Regex(@"^/v3\.2/[^/]+/image/[^/]+$");
        static readonly Regex DetailPath = new Regex(@"^/v3\.2/[^/]+/apps/([^/]+)$");
        static readonly Regex AppsPath = new Regex(@"^/v3\.2/[^/]+/apps$");
        static readonly Regex CategoryPath = new Regex(@"^/v3\.2/[^/]*/appCategories/windowsphone\.([A-Za-z]+)/apps$");
        static readonly Regex RootPath = new Regex(@"^/v3\.2/[^/]+/?$");

        Reply Marketplace(string path, string rawQuery)
        {
            if (ImagePath.IsMatch(path))
                return Png(QInt("width", 160), QInt("height", 160));
            var byRank = _data.Zune.OrderBy(z => z.Rank).ToList();
            Match m;
            if ((m = DetailPath.Match(path)).Success)
                return Detail(m.Groups[1].Value);
            if (AppsPath.IsMatch(path))
            {
                if (_query.ContainsKey("q"))
                {
                    string key = Q("q").Trim();
                    return Feed(path, rawQuery, byRank.Where(z => z.Name.Contains(key, StringComparison.OrdinalIgnoreCase)));
                }
                return Feed(path, rawQuery, byRank.Where(z => z.IsFree && z.Category != "games"));
            }
            if ((m = CategoryPath.Match(path)).Success)
            {
                string category = m.Groups[1].Value;
                return Feed(path, rawQuery, byRank.Where(z => z.IsFree && z.Category.Equals(category, StringComparison.OrdinalIgnoreCase)));
            }
            if (RootPath.IsMatch(path) && _query.ContainsKey("prefix"))
            {
                string prefix = Q("prefix");
                return Feed(path, rawQuery, byRank.Where(z => z.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Take(10));
            }
            return null;
        }

        /// <summary>
        /// One chunk of an Atom feed: chunkSize entries after the afterMarker position. The second link
        /// always carries the marker of the next chunk as the first pair of its query.
        /// </summary>
        Reply Feed(string path, string rawQuery, IEnumerable<ZuneApp> apps)
        {
            int after = Math.Max(0, QInt("afterMarker", 0));
            int chunk = Math.Max(1, QInt("chunkSize", 10));
            var page = apps.Skip(after).Take(chunk).ToList();
            string others = string.Join("&", rawQuery.Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Where(p => !p.StartsWith("afterMarker=", StringComparison.OrdinalIgnoreCase)));
            return Reply.Xml(new XElement(Atom + "feed",
                new XAttribute("xmlns", Atom.NamespaceName), new XAttribute(XNamespace.Xmlns + "a", Zune),
                new XElement(Atom + "link", new XAttribute("rel", "self"), new XAttribute("href", path + "?" + rawQuery)),
                new XElement(Atom + "link", new XAttribute("rel", "next"),
                    new XAttribute("href", path + "?afterMarker=" + (after + page.Count) + (others == "" ? "" : "&" + others))),
                page.Select(Entry)), "application/atom+xml");
        }

        static XElement Entry(ZuneApp app) => new XElement(Atom + "entry",
            new XElement(Atom + "id", "urn:uuid:" + app.Id),
            new XElement(Atom + "title", app.Name),
            new XElement(Zune + "version", app.Version),
            new XElement(Zune + "averageUserRating", app.Rating),
            new XElement(Zune + "offers",
                new XElement(Zune + "offer", new XElement(Zune + "price", app.Price)),
                app.Price2 == "" ? null : new XElement(Zune + "offer", new XElement(Zune + "price", app.Price2))),
            new XElement(Zune + "image", new XElement(Zune + "id", "urn:uuid:" + app.Image)));

        Reply Detail(string id)
        {
            var app = _data.Zune.FirstOrDefault(z => z.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
            return app == null ? null : Reply.Xml(new XElement(Atom + "entry",
                new XAttribute("xmlns", Atom.NamespaceName), new XAttribute(XNamespace.Xmlns + "a", Zune),
                new XElement(Atom + "id", "urn:uuid:" + app.Id),
                new XElement(Atom + "title", app.Name),
                new XElement(Atom + "content", app.Description),
                new XElement(Zune + "screenshots", app.Shots.Select(s =>
                    new XElement(Zune + "screenshot", new XElement(Zune + "id", "urn:uuid:" + s))))), "application/atom+xml");
        }

        // ---- images ----

        /// <summary>A blank PNG of one colour; the size is kept within 1..2048.</summary>
        static Reply Png(int width, int height)
        {
            var size = (Math.Clamp(width, 1, 2048), Math.Clamp(height, 1, 2048));
            byte[] body = Pngs.GetOrAdd(size, s =>
            {
                using var image = new Image<Rgba32>(s.Item1, s.Item2, new Rgba32(0x1B, 0xA1, 0xE2, 0xFF));
                using var stream = new MemoryStream();
                image.SaveAsPng(stream);
                return stream.ToArray();
            });
            return new Reply { ContentType = "image/png", Body = body };
        }
    }
}
