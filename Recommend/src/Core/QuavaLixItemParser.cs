/*
 * Turns an XML string of article elements into an observable collection of item records, writing
 * either the collection or an error back into the DataContext it was given.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Recommend.Data;
namespace Recommend.Core
{
    /// <summary>
    /// 新锋对象解析器
    /// </summary>
    public class QuavaLixItemParser : ParserBase
    {
        /// <summary>
        /// 数据解析
        /// </summary>
        /// <param name="context"></param>
        public override void Parse(DataContext context)
        {
            try
            {
                XElement element = XElement.Parse(context.Context);
                // Only direct children named article are read, each becoming one record from the
                // text of five child elements; Select is lazy and runs when the collection below
                // copies it, so per-element errors surface on that line.
                var list = element.Elements("article").Select(item => new QuavaLixItemInfo
                {
                    ArticleID = item.Element("articleid").Value,
                    ArticleTitle = item.Element("title").Value,
                    ArticleTime = item.Element("addtime").Value,
                    ArticleImageUri = item.Element("appimage").Value,
                    ArticleScore = item.Element("rankscore").Value,
                });
                context.Result = new ObservableCollection<QuavaLixItemInfo>(list);
            }
            catch (XmlException ex)
            {
                // Only malformed XML becomes a ParserException; Result is left as it was.
                context.Exception = new ParserException(ex.Message);
            }
        }
    }
}
