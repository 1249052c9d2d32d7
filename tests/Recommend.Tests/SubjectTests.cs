/*
 * Checks the topics pane end to end: it opens the first topic, compares its app names, and looks
 * for the getapp request with tid 1. It then tests the two topic parsers on small replies. Both
 * parsers store their list in DataContext.Result. An XML syntax error becomes a ParserException on
 * the context with a null result. A well-formed reply that lacks the expected child elements makes
 * Parse throw a NullReferenceException directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Recommend.Core;
using Recommend.Core.Parsers;
using Recommend.Data;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The topics pane and a topic's apps.</summary>
    public class SubjectTests
    {
        [Fact]
        public void PickedTopicShowsItsApps()
        {
            var app = PhoneApp.Start();
            app.Run("select PanoramaPage 2", "wait 1", "select SubjectList 0");
            // Names are read by reflection on each item's runtime type.
            var names = ((ListBox)app.Host.Find("SubjectList")).Items.Cast<object>().Select(i => i.GetType().GetProperty("Name").GetValue(i));
            Assert.Equal(new object[] { "天天跑酷", "水果消消乐", "Word Puzzle", "疯狂小鸟" }, names);
            Assert.Contains(PhoneApp.Server.Requests, r => r.EndsWith("act=getapp&tid=1"));
        }

        [Fact]
        public void ParsersReadTopicsAndTheirApps()
        {
            var topics = new DataContext("<data><topic><topicid>2</topicid><topicname>n</topicname><topicimg>i</topicimg><topicdesc>d</topicdesc></topic></data>");
            new QuavaLixSubjectParser().Parse(topics);
            var topic = ((ObservableCollection<QuavaLixSubjectItem>)topics.Result).Single();
            // Each child element of a topic fills one field.
            Assert.Equal(new[] { "2", "n", "i", "d" }, new[] { topic.TopicID, topic.TopicName, topic.TopicImage, topic.TopicDescription });

            var apps = new DataContext("<data><app><appname>a</appname><version>1.0</version><price>0.99</price><softscore>45</softscore>"
                + "<softratecount>7</softratecount><imgurl>u</imgurl><appguid>1021</appguid><content>c</content></app></data>");
            new QuavalixSubjectItemParser().Parse(apps);
            var item = ((AppItemInfoList)apps.Result).Single();
            // softscore 45 becomes Score 4.5, that is 45 divided by 10. softratecount becomes
            // Praise and appguid becomes AppID.
            Assert.Equal(("a", 0.99, 4.5, 7, "1021"), (item.Name, item.Free, item.Score, item.Praise, item.AppID));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ParsersTurnOnlyXmlSyntaxErrorsIntoParserException(bool topics)
        {
            ParserBase parser = topics ? new QuavaLixSubjectParser() : new QuavalixSubjectItemParser();
            // An unclosed element is an XML syntax error.
            var broken = new DataContext("<data><topic>");
            parser.Parse(broken);
            Assert.IsType<ParserException>(broken.Exception);
            Assert.Null(broken.Result);
            // Empty topic and app elements are valid XML, so the resulting error is not wrapped.
            Assert.Throws<NullReferenceException>(() => parser.Parse(new DataContext("<data><topic/><app/></data>")));
        }
    }
}
