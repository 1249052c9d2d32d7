/*
 * Turns an XML comment document in context.Context into a XAML Paragraph string for the
 * QuavaLixItemInfo passed in context.Param. Each text element becomes a wrapping TextBlock, each
 * img element becomes a 400 by 240 Image, and a softid element is stored in Tag. The finished
 * markup goes to info.Content and the item to context.Result. Malformed XML is reported as a
 * ParserException in context.Exception instead of being thrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Recommend.Data;

namespace Recommend.Core
{
    public class QuavaLixCommentParser : ParserBase
    {
        public override void Parse(DataContext context)
        {
            try
            {
                // Param must be a QuavaLixItemInfo; XML errors are the only exceptions caught.
                var info = context.Param as QuavaLixItemInfo;
                // Parsing the whole text first makes malformed XML fail before Tag or Content is
                // touched.
                XElement.Parse(context.Context);
                var stringReader = new StringReader(context.Context);
                var reader = XmlReader.Create(stringReader);
                // The default XAML namespace lets the resulting string be loaded as a Paragraph
                // element.
                string xmlns = "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'";
                string paragraph = "<Paragraph FontSize='25' " + xmlns + " >";
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "text")
                        {
                            reader.Read();
                            // Read moves onto the text node. The value gets a two-space indent and
                            // is escaped, because it lands inside a single-quoted attribute.
                            paragraph += String.Format("<InlineUIContainer><TextBlock TextWrapping='Wrap' FontSize='25' Text='{0}' Margin='0,5,0,5' /> </InlineUIContainer>  ", EscapeAttribute("  " + reader.Value));
                        }
                        if (reader.Name == "img")
                        {
                            reader.Read();
                            // ReadContentAsString returns the node's text, which is used as the
                            // image source.
                            paragraph += String.Format("<InlineUIContainer><Image Height='240' Width='400' Source='{0}' Margin='0,5,0,5' />  </InlineUIContainer>  ", EscapeAttribute(reader.ReadContentAsString()));
                        }
                        if (reader.Name == "softid")
                        {
                            reader.Read();
                            info.Tag = reader.ReadContentAsString();
                        }
                    }
                }
                paragraph += "</Paragraph>";
                info.Content = paragraph;
                context.Result = info;
            }
            catch (XmlException e)
            {
                context.Exception = new ParserException(e.Message);
            }
        }

        /// <summary>
        /// Makes text safe inside an XML attribute; null is returned unchanged. Replacing "&amp;"
        /// first keeps the entities added by later replacements from being escaped again, so
        /// "a&amp;'b" becomes "a&amp;amp;&amp;apos;b".
        /// </summary>
        private static string EscapeAttribute(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("&", "&amp;")
                        .Replace("<", "&lt;")
                        .Replace(">", "&gt;")
                        .Replace("'", "&apos;")
                        .Replace("\"", "&quot;");
        }
    }
}
