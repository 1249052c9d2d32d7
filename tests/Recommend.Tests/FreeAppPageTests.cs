/*
 * Drives the app through the phone host to check two things. First, the free games list grows from
 * 10 to 13 items on a scroll. Second, a category window opened on one pivot does not affect
 * another list. The file then tests the catalog feed parser and the exact URLs that the free-list
 * request builds. The parser runs under a culture whose decimal separator is a comma, and the old
 * culture is restored in a finally block so later tests see the original. The URL theory counts
 * matching requests on the shared replacement server before and after the call, and polls because
 * the call can return before the request arrives.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Recommend.Core;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>Free apps and games from the Zune catalog, chunk by chunk.</summary>
    public class FreeAppPageTests
    {
        [Fact]
        public void GamesLoadChunkByChunk()
        {
            var app = PhoneApp.Start();
            // Panorama pane 4 and then module 3 open the games list. Its first chunk holds 10
            // items, and the scroll asks for the next chunk, which adds 3.
            app.Run("select PanoramaPage 4", "select moduleList 3");
            var games = (ListBox)app.Host.Find("BatchLoadListBox#2");
            Assert.Equal(10, games.Items.Count);
            app.Run("scroll LoadListItem#2");
            Assert.Equal(13, games.Items.Count);

            // Leaving the page closes its category window: nothing picked on the next page reaches this list.
            app.Run("select freePivot 0", "appbar 分类");
            var apps = (ListBox)app.Host.Find("BatchLoadListBox#1");
            // The category window opened from the app bar on the previous pivot must not be in the
            // screen text printed after the second app bar command.
            Assert.DoesNotContain("sortList", app.Run("appbar 搜索", "show"));
            app.Run("back");
            // After going back, the apps list still holds only its first chunk of 10, so no
            // category choice reloaded it.
            Assert.Equal(10, apps.Items.Count);
        }

        /// <summary>
        /// In this template, {0} is the title and {1} the id appended to urn:uuid:. {2} is one or
        /// more offer elements, each with a price.
        /// </summary>
        const string Entry = "<a:entry><a:title>{0}</a:title><a:id>urn:uuid:{1}</a:id><version>1.0</version><averageUserRating>8</averageUserRating>"
            + "<image><id>urn:uuid:i</id></image><offers>{2}</offers></a:entry>";
        const string Offer = "<offer><price>{0}</price></offer>";

        [Fact]
        public void AppInfoParserRules()
        {
            // Entry One has price 0.99. Entry Two has 1.99 and then 0, and its asserted 1.99 shows
            // that the first offer's price is kept. The parser drops the three "Out" entries with
            // the listed ids, leaving only One and Two. The second link supplies Args, of which
            // only the afterMarker parameter is kept.
            var feed = "<a:feed xmlns:a='http://www.w3.org/2005/Atom' xmlns='http://schemas.zune.net/catalog/apps/2008/02'>"
                + "<a:link href='/v3.2/zh-CN/apps?self=1'/><a:link href='/v3.2/zh-CN/apps?afterMarker=m10&amp;chunkSize=10'/>"
                + string.Format(Entry, "One", "1", string.Format(Offer, "0.99"))
                + string.Format(Entry, "Two", "2", string.Format(Offer, "1.99") + string.Format(Offer, "0"))
                + string.Concat(new[] { "6198ffb5-5715-4db8-a2a8-0e67665581cf", "86f26f7d-c4de-4a49-ac51-9ae63fc334f6", "36c3f4eb-55af-4b5b-8866-62d419ca32dc" }
                    .Select(id => string.Format(Entry, "Out", id, string.Format(Offer, "0"))))
                + "</a:feed>";
            var context = new DataContext(feed);
            // The feed's decimals read the same on a phone whose decimal separator is a comma.
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberGroupSeparator = ".";
            var old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture;
            // Parse stores its list in context.Result, which is read below once the culture is
            // restored.
            try { new AppInfoParser(false).Parse(context); }
            finally { CultureInfo.CurrentCulture = old; }
            var list = (AppItemInfoList)context.Result;
            Assert.Equal(new[] { "One", "Two" }, list.Select(a => a.Name));
            // Under this culture, a culture-sensitive parse of "0.99" would give 99, so these
            // values show the feed's numbers are read culture-independently.
            Assert.Equal(new[] { 0.99, 1.99 }, list.Select(a => a.Free));
            Assert.Equal("afterMarker=m10", list.Args);
        }

        /// <summary>
        /// The second row shows the lang argument is not used for games: an en-US call still
        /// requests the zh-CN games category and sends no store parameters. In the third row, a
        /// non-empty next marker is put first in the query.
        /// </summary>
        [Theory]
        [InlineData("apps", "zh-CN/appCategories/windowsphone.photo", "", "zh-CN/appCategories/windowsphone.photo/apps?orderBy=downloadRank&cost=free&chunkSize=10&clientType=WinMobile%207.1&store=Zest&store=")]
        [InlineData("games", "en-US", "", "zh-CN/appCategories/windowsphone.games/apps?orderBy=downloadRank&clientType=WinMobile%207.1&cost=free&chunkSize=10")]
        [InlineData("apps", "zh-CN", "afterMarker=m10", "zh-CN/apps?afterMarker=m10&orderBy=downloadRank&cost=free&chunkSize=10&clientType=WinMobile%207.1&store=Zest&store=")]
        public void FreeListUrl(string type, string lang, string next, string url)
        {
            int Sent() => PhoneApp.Server.Requests.Count(r => r == "http://catalog.zune.net/v3.2/" + url);
            int before = Sent();
            new AppInfoManager().GetFreeAppInfoList(null, type, lang, 10, next);
            // Waits up to 500 × 10 ms = 5 s for the matching count to change.
            for (int i = 0; i < 500 && Sent() == before; i++) Thread.Sleep(10);
            // Exactly one new matching request is required, and the URL must match in full,
            // including parameter order.
            Assert.Equal(before + 1, Sent());
        }
    }
}
