// Working replacement of the app's web services (the app's own catalog site and the Zune
// marketplace catalog) for local runs: the catalog data, read from the data file.
using System.Globalization;
using System.Xml.Linq;

namespace CatalogServer
{
    /// <summary>An app of the own catalog site; Lists names the lists it is in ("top", "show", "chnsoft"...).</summary>
    public record SiteApp(string Id, string Name, string Version, string Price, string OldPrice, double Score, int Praise,
        string TitleColor, string Category, string[] Lists, string ImgUrl, string[] Shots, string Content, string Comment);

    public record Topic(string Id, string Name, string Img, string Desc, string[] AppIds);

    /// <summary>A review; Parts are its text and img elements in order.</summary>
    public record Review(string Id, string SoftId, string Title, string AddTime, string AppImage, string RankScore, List<XElement> Parts);

    /// <summary>An app of the Zune catalog; Category "games" marks a game, Price2 a second offer.</summary>
    public record ZuneApp(string Id, string Name, string Version, string Rating, int Rank, string Category, string Price,
        string Price2, string Image, string[] Shots, string Description)
    {
        public bool IsFree => Price == "0";
    }

    /// <summary>Everything the data file holds.</summary>
    public class Catalog
    {
        public List<SiteApp> Apps;
        public List<Topic> Topics;
        public List<Review> Reviews;
        public List<ZuneApp> Zune;
        public string LatestVersion, IsScore, NoticeTitle, NoticeContent;
        public string ActivityStatus, ActivityId, ActivityTitle, ActivityContent, ActivityLink;

        public SiteApp FindApp(string id) => Apps.FirstOrDefault(a => a.Id == id);

        public static Catalog Load(string path)
        {
            var root = XDocument.Load(path).Root;
            XElement update = root.Element("update"), activity = root.Element("activity");
            return new Catalog
            {
                LatestVersion = A(update, "latest"), IsScore = A(update, "isscore", "0"),
                NoticeTitle = A(update, "title"), NoticeContent = update?.Value ?? "",
                ActivityStatus = A(activity, "status", "0"), ActivityId = A(activity, "id", "0"), ActivityTitle = A(activity, "title"),
                ActivityLink = A(activity, "link"), ActivityContent = activity?.Value ?? "",
                Apps = Children(root, "apps", "app").Select(e => new SiteApp(A(e, "id"), A(e, "name"), A(e, "version"),
                    A(e, "price", "0"), A(e, "oldprice"), double.Parse(A(e, "score", "0"), CultureInfo.InvariantCulture),
                    int.Parse(A(e, "praise", "0")), A(e, "titlecolor", "0"), A(e, "cid"), Split(A(e, "lists")),
                    A(e, "imgurl"), Split(A(e, "shots")), (string)e.Element("content") ?? "", (string)e.Element("comment") ?? "")).ToList(),
                Topics = Children(root, "topics", "topic").Select(e => new Topic(A(e, "id"), A(e, "name"), A(e, "img"),
                    A(e, "desc"), Split(A(e, "apps")))).ToList(),
                Reviews = Children(root, "reviews", "review").Select(e => new Review(A(e, "id"), A(e, "softid"), A(e, "title"),
                    A(e, "addtime"), A(e, "appimage"), A(e, "rankscore"),
                    e.Elements().Where(p => p.Name == "text" || p.Name == "img").ToList())).ToList(),
                Zune = Children(root, "zune", "app").Select(e => new ZuneApp(A(e, "id"), A(e, "name"), A(e, "version", "1.0"),
                    A(e, "rating", "0"), int.Parse(A(e, "rank", "0")), A(e, "category"), A(e, "price", "0"), A(e, "price2"),
                    A(e, "image"), Split(A(e, "shots")), e.Value)).ToList()
            };
        }

        static IEnumerable<XElement> Children(XElement root, string group, string name) =>
            root.Element(group)?.Elements(name) ?? Enumerable.Empty<XElement>();

        static string A(XElement e, string name, string fallback = "") => (string)e?.Attribute(name) ?? fallback;

        static string[] Split(string s) => s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    }
}
