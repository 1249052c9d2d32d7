/*
 * Opens the Marketplace detail page for an app after logging two Umeng analytics events. The
 * parameter is a string list whose first element is the app's content identifier.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using UmengSDK;
using Microsoft.Phone.Tasks;
using System.Diagnostics;
namespace Recommend.Command
{
    public class DownLoadCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {


            // Only a non-null List<string> enables the command; its length is not checked here.
            return (parameter != null && parameter is List<string>);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Any exception here is written to debug output and shown to the user in the inform bar.
            try
            {

                List<string> appinfo = parameter as List<string>;

                // The event label joins the first two elements; a list shorter than two makes this
                // indexing throw, which the catch reports.
                UmengAnalytics.onEvent("Get_Download", appinfo[0] + appinfo[1]);
                UmengAnalytics.onEvent("AllAppDownload", "点击数量");

                MarketplaceDetailTask task = new MarketplaceDetailTask();
                task.ContentType = MarketplaceContentType.Applications;
                task.ContentIdentifier = appinfo[0];
                // Show opens the Marketplace detail page for the identifier set above.
                task.Show();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                InformBar.ShowText(e.Message, TimeSpan.FromSeconds(2), EffectType.Base);
            }
        }
    }
}
