/*
 * Checks the app details page end to end through the host. It then tests the details, screenshot
 * and status parsers and TopAppManager directly on small inputs.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Recommend.Core;
using Recommend.Data;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The details page of an app: content, screenshots and the vote.</summary>
    public class AppDetailsTests
    {
        [Fact]
        public void SiteAppShowsDetailsAndTakesOneVote()
        {
            var app = PhoneApp.Start();
            app.Run("tap 中文应用", "select batchLoadList 0");
            Assert.Equal("天天跑酷：界面简洁，功能实用。", ((TextBlock)app.Host.Find("AppInfoText")).Text);
            Assert.Equal(3, ((ListBox)app.Host.Find("capList")).Items.Count);
            var info = ((FrameworkElement)app.Host.Find("appInfoItem")).DataContext;
            int praise = (int)info.GetType().GetProperty("Praise").GetValue(info);
            // Counts the ratecount requests made so far, so the test can later check that two taps
            // on the vote button sent only one more.
            int votes = PhoneApp.Server.Requests.Count(r => r.Contains("ratecount"));

            Assert.Contains("点赞成功，谢谢您的支持！", app.Run("tap 赞", "show"));
            // After 2.5 seconds a second tap shows the praise count raised by one. The output also
            // holds the already-voted message, and the request count rises by one only.
            Assert.Contains("\"" + (praise + 1) + "\"", app.Run("wait 2.5", "tap 赞", "show"));
            Assert.Contains("您已经赞过这个应用了", app.All);
            Assert.Equal(votes + 1, PhoneApp.Server.Requests.Count(r => r.Contains("ratecount")));
        }

        [Theory]
        [InlineData(false, 0, "")]
        [InlineData(false, 2, "a;b")]
        [InlineData(true, 0, "")]
        [InlineData(true, 2, "http://catalog.zune.net/v3.2/zh-HK/image/a?width=480&height=480&resize=true&contenttype=image/jpeg;http://catalog.zune.net/v3.2/zh-HK/image/b?width=480&height=480&resize=true&contenttype=image/jpeg")]
        public void DetailParsersJoinScreenshotsWithSemicolons(bool zune, int count, string expected)
        {
            var names = new[] { "a", "b" }.Take(count);
            // Builds either a Zune Atom entry whose screenshot ids carry a urn:uuid: prefix or
            // site XML with plain image elements. For two names the site parser gives "a;b", and
            // the Zune parser gives one catalog image URL per id without the prefix, joined by
            // semicolons. Zero screenshots give an empty string for both parsers.
            string xml = zune
                ? "<entry xmlns='http://www.w3.org/2005/Atom' xmlns:z='http://schemas.zune.net/catalog/apps/2008/02'><content>c</content><z:screenshots>"
                  + string.Concat(names.Select(n => "<z:screenshot><z:id>urn:uuid:" + n + "</z:id></z:screenshot>")) + "</z:screenshots></entry>"
                : "<data><softdata><soft><softcontent>c</softcontent><softdp>d</softdp><images>"
                  + string.Concat(names.Select(n => "<image>" + n + "</image>")) + "</images></soft></softdata></data>";
            var context = new DataContext(xml, new AppItemInfo());
            (zune ? (ParserBase)new MAppDetailsInfoParser() : new AppDetailsInfoParser()).Parse(context);
            // After parsing, Result is read back as an AppItemInfo that must hold the content text
            // and the joined screenshots.
            Assert.Equal("c", ((AppItemInfo)context.Result).Content);
            Assert.Equal(expected, ((AppItemInfo)context.Result).Images);
        }

        [Theory]
        [InlineData("ok", true)]
        [InlineData("error", false)]
        public void TopAppParserReadsTheStatus(string status, bool expected)
        {
            var context = new DataContext("<data><status>" + status + "</status></data>");
            new TopAppParser().Parse(context);
            Assert.Equal(expected, context.Result);
        }

        [Fact]
        public void TopAppManagerRecordsAVoteOnlyOnce()
        {
            PhoneApp.Start();
            // The same id and list are voted twice: the first call returns true and the repeat
            // returns false.
            Assert.True(TopAppManager.TopApp("9999", "list"));
            Assert.False(TopAppManager.TopApp("9999", "list"));
        }
    }
}
