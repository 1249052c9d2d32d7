using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Recommend.Data;

namespace Recommend.Core.Parsers
{
    /// <summary>
    /// 主题列表解析器
    /// </summary>
    public class QuavaLixSubjectParser : ParserBase
    {
        /// <summary>
        /// Builds one QuavaLixSubjectItem per "topic" element under the root "data" element. Only
        /// XML syntax errors become a ParserException; a missing child element throws out of Parse.
        /// </summary>
        public override void Parse(DataContext context)
        {
            try
            {
                var root = XDocument.Parse(context.Context);
                var data = root.Element("data");
                var topics = from item in data.Elements("topic")
                             select new QuavaLixSubjectItem()
                             {
                                 TopicID = item.Element("topicid").Value,
                                 TopicName = item.Element("topicname").Value,
                                 TopicImage = item.Element("topicimg").Value,
                                 TopicDescription = item.Element("topicdesc").Value
                             };
                context.Result = new ObservableCollection<QuavaLixSubjectItem>(topics);
            }
            catch (System.Xml.XmlException e)
            {
                context.Exception = new ParserException(e.Message);
            }
        }
    }
}
