/*
 * Turns an XML reply held in DataContext.Context into an AppItemInfo for the show page and stores
 * it back on the same context, which the caller then reads for either Result or Exception.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Recommend.Data;
using System.Globalization;

namespace Recommend.Core.Parsers
{
    /// <summary>
    /// 展示页解析器
    /// </summary>
    public class ShowCaseParser : ParserBase
    {
        /// <summary>
        /// Only the first softdata entry becomes the result. Any error, including an empty list or
        /// a bad number, leaves context.Result unchanged and is reported through context.Exception.
        /// </summary>
        public override void Parse(DataContext context)
        {
            try
            {
                XDocument document = XDocument.Parse(context.Context);
                XElement appSetup = document.Element("data");
                // The query is lazy and runs at First(), which projects only the first child, so
                // malformed later entries never throw; a missing element throws
                // NullReferenceException on .Value.
                var items = from item in appSetup.Element("softdata").Elements()
                            select new AppItemInfo
                            {
                                // Price and score parse with invariant culture; score is scaled
                                // down, e.g. "45" gives 4.5.
                                Name = item.Element("softname").Value,
                                Version = item.Element("version").Value,
                                Free = Convert.ToDouble(item.Element("price").Value, CultureInfo.InvariantCulture),
                                Score = Convert.ToDouble(item.Element("softscore").Value, CultureInfo.InvariantCulture)/10,
                                Praise = Convert.ToInt32(item.Element("softratecount").Value),
                                Uri = item.Element("imgurl").Value,
                                AppID = item.Element("softid").Value,
                                TitleColor=item.Element("softdp").Value
                            };
                context.Result = items.First();
            }
            catch (Exception ex)
            {
                // Only the message is kept, not the original exception type.
                context.Exception = new ParserException(ex.Message);
            }
        }
    }
}
