/*
 * Turns an XML response with a root data element into an AppItemInfoList on the DataContext,
 * tagging each item with the list type given to the constructor. The constructor flag chooses
 * between two schemas. The top-20 schema requires every field. The other schema tolerates a
 * missing icon, title color or old price and reads a total from appCount into Args. It reports an
 * empty category as a ParserException on the context instead of a result.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Recommend.Data;
using System.Globalization;
namespace Recommend.Core{
    public class Top20InfoParser: ParserBase {
        private bool _isTop20;
        private string _listType;

        public Top20InfoParser(bool isTop20,string listType) {
            this._isTop20 = isTop20;
            this._listType = listType;
        }
        public override void Parse(DataContext context) {
            // XDocument.Parse throws XmlException on malformed text.
            XDocument xd = XDocument.Parse(context.Context);
            XElement xe = xd.Element("data");
           
            // Every element in this branch is required, and a missing one makes .Value throw
            // NullReferenceException.
            if (this._isTop20) {
                context.Result = new AppItemInfoList(
                    from item in xe.Element("softdata").Elements()
                    select new AppItemInfo {
                        // Prices and scores parse with the invariant culture, so decimals use a
                        // dot. Softscore is on a tenfold scale, so 45 becomes 4.5.
                        Name=item.Element("softname").Value,
                        Version=item.Element("version").Value,
                        Free=Convert.ToDouble(item.Element("price").Value, CultureInfo.InvariantCulture),
                        Score=Convert.ToDouble(item.Element("softscore").Value, CultureInfo.InvariantCulture)/10,
                        Praise=Convert.ToInt32(item.Element("softratecount").Value),
                        Uri=item.Element("imgurl").Value,
                        AppID=item.Element("softid").Value,
                        TitleColor=item.Element("titlecolor").Value,
                        ListType=this._listType
                    });
            } else {
                // Value is the concatenated text of softdata, so the "-1" marker only matches when
                // softdata holds nothing else.
                if (xe.Element("softdata").Value!="-1") {
                    int count=Convert.ToInt32(xe.Element("appCount").Value);
                    context.Result = new AppItemInfoList(
                    from item in xe.Element("softdata").Elements()
                    select new AppItemInfo {
                        // Free becomes the negated old price when oldprice is present and
                        // non-empty, so 0.99 gives -0.99. Otherwise Free is the price. The icon
                        // falls back to a bundled image and the title color to white.
                        Name = item.Element("softname").Value,
                        Version = item.Element("version").Value,
                        Free = item.Element("oldprice")!=null? item.Element("oldprice").Value !=""? -Convert.ToDouble(item.Element("oldprice").Value, CultureInfo.InvariantCulture):Convert.ToDouble(item.Element("price").Value, CultureInfo.InvariantCulture) : Convert.ToDouble(item.Element("price").Value, CultureInfo.InvariantCulture),
                        Score = Convert.ToDouble(item.Element("softscore").Value, CultureInfo.InvariantCulture) / 10,
                        Praise = Convert.ToInt32(item.Element("softratecount").Value),
                        Uri = item.Element("imgurl") !=null?item.Element("imgurl").Value:"/Resources/Images/ApplicationIcon.png",
                        AppID = item.Element("softid").Value,
                        TitleColor = item.Element("titlecolor") != null && item.Element("titlecolor").Value!=""? item.Element("titlecolor").Value:"white",
                        ListType = this._listType
                    }){Args=count};
                } else {
                    // Result is not assigned in this case.
                    context.Exception = new ParserException("无此分类软件");
                }
               
            }
        }
    }
}
