/*
 * Fetches update and promotion info from a server, shows it as timed message boxes, and separately
 * schedules a rating prompt. GetUpDateAndActive sends the configured Version and Channel plus a
 * device id to AppInfoManager. Its callback dg passes a successful result to ShowUpDateAndActive,
 * which shows the update prompt five seconds later and the promotion prompt five seconds after
 * that. ShowRating reads the RatingApp entry in isolated-storage settings to decide whether, and
 * after how long, to show the rating window.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Recommend.Data;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Info;
using System.Windows.Threading;
using Recommend.Core.Mangers;


namespace Recommend.Core
{
    public class UpDateAndActiveMenager
    {
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// A request that ends with an Exception is dropped without any message to the user.
        /// </summary>
        private static Action<CallBackArgs<UpDateAndActiveInfo>> dg = delegate(CallBackArgs<UpDateAndActiveInfo> args)
        {
            if (args.Exception == null)
            {
                ShowUpDateAndActive(args.Result);
            }

        };

        private static void ShowUpDateAndActive(UpDateAndActiveInfo info)
        {
            DispatcherTimer udtimer = new DispatcherTimer();
            DispatcherTimer actimer = new DispatcherTimer();
            udtimer.Interval = TimeSpan.FromSeconds(5);
            actimer.Interval = TimeSpan.FromSeconds(5);

            // actimer starts only inside this tick, after any update box has been dismissed, so
            // the two prompts come one after the other; it starts even when there is no update.
            udtimer.Tick += (s, e) =>
            {

                if (info.HasUpDate)
                {
                 MessageBoxResult result=  MessageBox.Show(info.UpDateInfo.Content, info.UpDateInfo.Title, MessageBoxButton.OKCancel);
                 if (result == MessageBoxResult.OK)
                 {
                     var market = new MarketplaceDetailTask();
                     market.Show();
                 }
                }

                actimer.Start();
                // Stopping here makes the timer fire once; without it the update prompt would come
                // back every five seconds.
                udtimer.Stop();

            };

            actimer.Tick += (s, e) =>
            {
               
                    // A true result from CanActive for this ID suppresses the promotion even when
                    // the server flagged one.
                    if (TopAppManager.CanActive(info.ActiveInfo.ID.ToString()))
                    {
                        info.HasActive = false;
                    }
                
                    if (info.HasActive)
                        {
                            var result = MessageBox.Show(info.ActiveInfo.Content, info.ActiveInfo.Title, MessageBoxButton.OKCancel);
                            if (result == MessageBoxResult.OK)
                            {
                                WebBrowserTask webBrowserTask = new WebBrowserTask();
                                // UriKind.Absolute makes the Uri constructor throw, inside the
                                // tick handler, if Link is relative or not a valid URI.
                                webBrowserTask.Uri = new Uri(info.ActiveInfo.Link, UriKind.Absolute);
                                webBrowserTask.Show();

                            }
                        }
                
             
               
                actimer.Stop();
               
            };

            udtimer.Start();
        }


 public void  ShowRating()
 {

         DispatcherTimer ratingTimer = new DispatcherTimer();
         // With no RatingApp entry the prompt comes after 50 seconds, with an entry other than
         // "rated" after 40 seconds, and once the value is "rated" nothing is scheduled.
         if (settings.Contains("RatingApp"))
         {
             if (settings["RatingApp"].ToString() != "rated")
             {
                 ratingTimer.Interval = TimeSpan.FromSeconds(40);
                 ratingTimer.Tick += (ee, ss) =>
                 {
                     PupupRating.ShowRatingWin();
                     ratingTimer.Stop();
                 };
                 ratingTimer.Start();
             }
         }
         else
         {
             ratingTimer.Interval = TimeSpan.FromSeconds(50);
             ratingTimer.Tick += (ee, ss) =>
             {
                 PupupRating.ShowRatingWin();
                 ratingTimer.Stop();
             };
             ratingTimer.Start();
         }
 }




        public static void  GetUpDateAndActive()
        {
            AppInfoManager manager = new AppInfoManager();
            var configurationManager = AppConfigurationManager.Current;

            object deviceUniqueID;
            string result;
            // The DeviceUniqueId bytes are sent Base64-encoded; when the property cannot be read,
            // a fixed string is sent instead.
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out deviceUniqueID))
            {

                byte[] uniqueId = (byte[])deviceUniqueID;
                result = Convert.ToBase64String(uniqueId);
                Debug.WriteLine(result);

            }
            else
            {
                result = "2222222222222";
            }
            // Indexing AppSettings throws KeyNotFoundException if Setup.xml has no Version or
            // Channel entry.
            manager.GetUpDateAndActive(dg, configurationManager.AppSettings["Version"], result, configurationManager.AppSettings["Channel"]);
        }
    }

  

  
    }
