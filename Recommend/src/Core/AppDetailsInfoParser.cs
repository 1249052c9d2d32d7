/*
 * Fills the AppItemInfo passed in the context's Param from an XML reply. It reads
 * data/softdata/soft, copies softcontent and softdp, and joins the text of every child of images
 * with ';', so "a" and "b" give "a;b". It stores the info as the Result. Only XmlException is
 * caught; it becomes a ParserException on the context's Exception, and Result is left unset.
 */
using System;
using System.Linq;
using System.Xml.Linq;
namespace Recommend.Core
{
    public class AppDetailsInfoParser : ParserBase
    {
       

        public override void Parse(DataContext context)
        {
           
            Data.AppItemInfo info = context.Param as Data.AppItemInfo;
            try
            {
                XDocument doc = XDocument.Parse(context.Context);
                var dataEle = doc.Element("data");
                var softDateEle = dataEle.Element("softdata");
                var soft = softDateEle.Element("soft");
                info.Content = soft.Element("softcontent").Value;
                info.SoftComment = soft.Element("softdp").Value;
                var images = soft.Element("images").Elements();
                // Images is reset before appending, so a reused info object does not keep
                // screenshots from an earlier parse.
                info.Images = string.Empty;
                var count = images.Count();
                for (int i = 0; i < count; i++)
                {
                    var image = images.ElementAt(i);
                    info.Images += image.Value;
                    // The separator goes between items only: one image gives no ';', and none
                    // gives an empty string.
                    if (i != count - 1)
                        info.Images += ";";
                }
                context.Result = info;
                
            }
            catch (System.Xml.XmlException)
            {
                
                ParserException e = new ParserException("返回格式有误，无法获得程序详细信息");
                context.Exception = e;
            }
            
        }
    }
}
