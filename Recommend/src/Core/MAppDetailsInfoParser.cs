/*
 * Fills the AppItemInfo in the context's Param from an Atom entry that carries a second catalog
 * namespace. It copies the Atom content text and turns each screenshot id into an image URI
 * through ImageUrHelper. The URIs are joined with ';' into Images, and the info becomes the
 * context's Result. Nothing is caught, so malformed XML or a missing element throws to the caller.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Recommend.Data;

namespace Recommend.Core
{
   public class MAppDetailsInfoParser : ParserBase
    {
       public override void Parse(DataContext context)
       {
           XDocument doc = XDocument.Parse(context.Context);
           XElement root = doc.Root;
           AppItemInfo info = context.Param as AppItemInfo;
           XNamespace w3 = "http://www.w3.org/2005/Atom";
           XNamespace catlog = "http://schemas.zune.net/catalog/apps/2008/02";
           info.Content = root.Element(w3 + "content").Value;
           info.Images = "";
           // Each id has its first nine characters dropped, so an id shorter than nine throws. The
           // query is lazy, and each ElementAt below runs it again, calling the helper again.
           var screenElements = root.Element(catlog + "screenshots").Elements().Select(item=>
               ImageUrHelper.GetScreensImageUri(item.Element(catlog + "id").Value.Substring(9)));
           var count = screenElements.Count();
           for (int i = 0; i < count; i++)
           {
               string val = screenElements.ElementAt(i);
               info.Images += val;
               if (i != count - 1)
                   info.Images += ";";

           }
           context.Result = info;
       }
   }
}
