/*
 * Turns an Atom feed from the catalog service into an AppItemInfoList and stores it in
 * context.Result. Each entry becomes an AppItemInfo, except entries whose trimmed id matches one
 * of three fixed values. For a non-search feed, it also takes the first query parameter of the
 * feed's second link and stores it as Args. Malformed XML is caught and passed back through
 * context.Exception instead of being thrown. Other failures, such as a missing element, are not
 * caught.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Recommend.Data;
using System.Globalization;

namespace Recommend.Core
{
    /// <summary>
    /// app信息Parser
    /// </summary>
    public class AppInfoParser : ParserBase
    {
        private bool _isSeach;

        /// <summary>
        /// The flag decides only whether Args is taken from the feed's links in Parse.
        /// </summary>
        public AppInfoParser(bool isSeach)
        {
            _isSeach = isSeach;
        
        }
        public override void Parse(DataContext context)
        {
            try
            {
                //1.创建xml
                XDocument xdoc = XDocument.Parse(context.Context);
                //2.获得根元素
                XElement firstElement = xdoc.Root;

                XNamespace nsAtom = "http://www.w3.org/2005/Atom";

                XNamespace nsZuneRoot = "http://schemas.zune.net/catalog/apps/2008/02";

               // This is a deferred LINQ query, so nothing is read from the entries until
               // AppItemInfoList enumerates it. The id keeps only the text after its first nine
               // characters, both for the filter and for AppID.
               var items= from item in firstElement.Elements(nsAtom + "entry")
                     where item.Element(nsAtom + "id").Value.Substring(9) != "6198ffb5-5715-4db8-a2a8-0e67665581cf"
                           && item.Element(nsAtom + "id").Value.Substring(9) !="86f26f7d-c4de-4a49-ac51-9ae63fc334f6"
                           && item.Element(nsAtom + "id").Value.Substring(9) != "36c3f4eb-55af-4b5b-8866-62d419ca32dc"
                     select new AppItemInfo()
                     {
                         // Score turns the rating into a one-decimal value, so a rating of 85
                         // becomes 8.5. Free takes the price of the first child of "offers" when
                         // there are two or more children, and otherwise the price of the single
                         // "offer" element.
                         Name = item.Element(nsAtom + "title").Value,
                         AppID = item.Element(nsAtom + "id").Value.Substring(9),
                         Version = item.Element(nsZuneRoot + "version").Value,
                         Score = Convert.ToDouble(item.Element(nsZuneRoot + "averageUserRating").Value, CultureInfo.InvariantCulture) / 10,
                         Free = item.Element(nsZuneRoot + "offers").Elements().Count() >= 2 ? Convert.ToDouble(item.Element(nsZuneRoot + "offers").Elements().ElementAt(0).Element(nsZuneRoot + "price").Value, CultureInfo.InvariantCulture) : Convert.ToDouble(item.Element(nsZuneRoot + "offers").Element(nsZuneRoot + "offer").Element(nsZuneRoot + "price").Value, CultureInfo.InvariantCulture),
                         Praise = -1,
                         Uri = ImageUrHelper.GetImageUri(item.Element(nsZuneRoot + "image").Element(nsZuneRoot + "id").Value.Substring(9)),
                         TitleColor = "white",
                     };

                  
          
               // Args is only set for non-search feeds.
               if (!_isSeach)
               {
                   
                   // This takes the second "link" element of the feed root and treats its href as
                   // a path under the catalog host.
                   Uri temp=new System.Uri("http://catalog.zune.net"+firstElement.Elements(nsAtom+"link").ElementAt(1).Attribute("href").Value);
                   // This keeps the first query parameter without the leading "?". For example,
                   // "?a=1&b=2" splits into "?a=1", which becomes "a=1".
                   string args = temp.Query.Split(new char[]{'&'})[0].Substring(1);

                   context.Result = new AppItemInfoList(items) { Args = args };

               }
               else
               {
                   context.Result = new AppItemInfoList(items);

               }

            }
            catch (XmlException ex)
            {
                // Only the message is kept, and context.Result stays unset in this case.
                context.Exception = new ParserException(ex.Message);
            }
        }
    }
}
