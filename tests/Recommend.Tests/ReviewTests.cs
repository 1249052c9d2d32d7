/*
 * Opens a review through the UI and checks that its text and picture address are shown unchanged.
 * It also checks that tapping the picture navigates to the image viewer, and that pinch and drag
 * gestures set the viewer's transform. The second test calls the comment parser directly. That
 * parser writes the review into info.Content as XML markup with TextBlock and Image elements. A
 * reply that is not well-formed XML leaves a ParserException on the context and no result.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Recommend.Core;
using Recommend.Data;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The review list, a review page with its pictures, and the image viewer.</summary>
    public class ReviewTests
    {
        [Fact]
        public void ReviewShowsItsTextAsWrittenAndItsPictureOpensInTheViewer()
        {
            var app = PhoneApp.Start();
            app.Run("wait 3", "select PanoramaPage 3", "wait 1", "select commentList 1", "wait 1");
            var texts = PhoneHost.Host.Texts(app.Host.Find("rickText")).ToList();
            // The expected text keeps its quotes, the < sign, the & sign and the apostrophe, after
            // a two-space lead.
            Assert.Contains("  He said \"5 < 6\" & it's true — 这款播放器的启动速度确实很快。", texts);
            Assert.Contains("http://www.appcatalog.example/img/review202_1.png", texts);

            Assert.Contains("[nav] /Pages/ExplorerImage.xaml", app.Run("tap Image#1"));
            app.Run("pinch viewImage 2", "pinch viewImage 1.5", "drag viewImage 10 20", "drag viewImage 5 5");
            var image = (Image)app.Host.Find("viewImage");
            Assert.Equal("http://www.appcatalog.example/img/review202_1.png", PhoneHost.Host.TextOf(image));
            var transform = (CompositeTransform)image.RenderTransform;
            // Scale takes the last pinch, 1.5, not the product 2 × 1.5 = 3. The drags add up: 10 +
            // 5 = 15 and 20 + 5 = 25.
            Assert.Equal(new[] { 1.5, 15, 25 }, new[] { transform.ScaleX, transform.TranslateX, transform.TranslateY });
        }

        [Fact]
        public void CommentParserEscapesWhatItWritesAndReportsMalformedXml()
        {
            var info = new QuavaLixItemInfo();
            // The reply's escaped text and URL are decoded once on reading. Content is parsed
            // again below, so the < and & in them must be escaped in it.
            new QuavaLixCommentParser().Parse(new DataContext("<data><softid>1012</softid><text>'5 &lt; 6' &amp; \"7 &gt; 2\"</text><img>http://x/a.png?a=1&amp;b=2</img></data>", info));
            var parts = XElement.Parse(info.Content).Descendants().ToList();
            Assert.Equal("  '5 < 6' & \"7 > 2\"", parts.Single(e => e.Name.LocalName == "TextBlock").Attribute("Text").Value);
            Assert.Equal("http://x/a.png?a=1&b=2", parts.Single(e => e.Name.LocalName == "Image").Attribute("Source").Value);
            // The softid value ends up in Tag.
            Assert.Equal("1012", info.Tag);

            // A bare & makes this reply ill-formed XML.
            var bad = new DataContext("<data><text>a & b</text></data>", new QuavaLixItemInfo());
            new QuavaLixCommentParser().Parse(bad);
            Assert.IsType<ParserException>(bad.Exception);
            Assert.Null(bad.Result);
        }
    }
}
