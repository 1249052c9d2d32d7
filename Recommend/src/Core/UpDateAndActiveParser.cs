/*
 * Reads the server's data element into an UpDateAndActiveInfo. An isscore of 1 queues the rating
 * prompt on the UI dispatcher, an updateStatus of 1 fills the update notice, and an activityStatus
 * of 1 fills the activity ID, title, content and link.
 */
using System;
using System.Xml.Linq;
using Recommend.Data;
using System.Windows;

namespace Recommend.Core
{
    /// <summary>
    /// 升级和激活解析器
    /// </summary>
    public class UpDateAndActiveParser : ParserBase
    {
        public override void Parse(DataContext context)
        {
            var result = new UpDateAndActiveInfo();
            XDocument docModel = XDocument.Parse(context.Context);
            // The root element must be named data; otherwise Element returns null and the next
            // access throws.
            var data = docModel.Element("data");
            //评星处理
            System.Diagnostics.Debug.WriteLine(data.Element("isscore").Value);
            if (data.Element("isscore").Value == "1")
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        UpDateAndActiveMenager manager = new UpDateAndActiveMenager();
                        manager.ShowRating();
                    });
            }

            XElement softUpadte = data.Element("softUpadte");

            if (softUpadte.Element("updateStatus").Value == "1")
            {
                XElement up = data.Element("softUpadte");
                result.HasUpDate = true;
                result.UpDateInfo.Title = up.Element("noticTitle").Value;
                result.UpDateInfo.Content = up.Element("noticContent").Value;
            }
            XElement softActivity = data.Element("softActivity");
            if (softActivity.Element("activityStatus").Value == "1")
            {
                XElement active = data.Element("softActivity");
                result.HasActive = true;
                // Convert.ToInt32 throws on a non-numeric activityID, and the exception leaves
                // Parse without setting Result.
                result.ActiveInfo.ID = Convert.ToInt32(active.Element("activityID").Value);
                result.ActiveInfo.Title = active.Element("activityTitle").Value;
                result.ActiveInfo.Content = active.Element("activityContent").Value;
                result.ActiveInfo.Link = active.Element("activityLink").Value;
            }

            // Any section whose status is not 1 keeps the values result was constructed with.
            context.Result = result;
        }
    }
}
