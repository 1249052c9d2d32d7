/*
 * Schedules PupupRating.ShowIntro to run once, 2.5 seconds after the call, through a
 * DispatcherTimer that stops itself on its first tick.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Threading;

namespace Recommend.Core.Mangers {
    public class ShowIntroWindow {
        private static IsolatedStorageSettings settings=IsolatedStorageSettings.ApplicationSettings;
       public static void Show(PhoneApplicationPage page) {         
            DispatcherTimer timer=new DispatcherTimer();
            // The intro is scheduled when Introed is absent, which also stores "true", or when it
            // holds anything other than "true". Once "true" is stored, nothing is scheduled.
            if (settings.Contains("Introed")) {
                if (settings["Introed"].ToString() != "true") {
                    timer.Interval = TimeSpan.FromSeconds(2.5);
                    timer.Tick += (s, e) => {
                        PupupRating.ShowIntro();
                        timer.Stop();
                    };
                    timer.Start();
                }
            } else {
                settings.Add("Introed","true");               
                timer.Interval = TimeSpan.FromSeconds(2.5);
                timer.Tick += (s, e) => {
                    PupupRating.ShowIntro();
                    timer.Stop();
                };
                timer.Start();
            }
        }
    }
}
