/*
 * Turns the XML response text held in a DataContext into an AppItemInfoList and stores it on that
 * same context as its Result, or stores an error as its Exception.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Recommend.Data;
using System.Globalization;

namespace Recommend.Core.Parsers
{
    public class QuavalixSubjectItemParser : ParserBase
    {
        /// <summary>
        /// Builds one AppItemInfo per "app" element under the root "data" element. Only XML syntax
        /// errors become a ParserException; a missing child element or a non-numeric value throws
        /// out of Parse.
        /// </summary>
        public override void Parse(DataContext context)
        {
            try
            {
                var root = XDocument.Parse(context.Context);
                var data = root.Element("data");

                // Score is softscore divided by 10, so "45" becomes 4.5. Price and score are read
                // with the invariant culture, so "0.99" parses the same everywhere.
                Func<XElement, AppItemInfo> convert = (item) =>
                    new AppItemInfo()
                    {
                        Name = item.Element("appname").Value,
                        Version = item.Element("version").Value,
                        Free = Convert.ToDouble(item.Element("price").Value, CultureInfo.InvariantCulture),
                        Score = Convert.ToDouble(item.Element("softscore").Value, CultureInfo.InvariantCulture) / 10,
                        Praise = Convert.ToInt32(item.Element("softratecount").Value),
                        Uri = item.Element("imgurl").Value,
                        AppID = item.Element("appguid").Value,
                        Images = item.Element("content").Value,
                        TitleColor = "white"
                    };
                // Descendants matches app elements at any depth under data. The query is lazy and
                // runs when the list copies it below, so conversion errors surface there.
                var apps = from item in data.Descendants("app") select convert(item);
                context.Result = new AppItemInfoList(apps);

            }
            catch (System.Xml.XmlException e)
            {
                // Only the message is kept, and Result is not assigned on this path.
                context.Exception = new ParserException(e.Message);
            }
        }
    }
}
