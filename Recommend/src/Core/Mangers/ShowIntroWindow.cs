using System;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Threading;

namespace Recommend.Core.Mangers {
    public class ShowIntroWindow {
        private static IsolatedStorageSettings settings=IsolatedStorageSettings.ApplicationSettings;
       /// <summary>
       /// The intro is shown 2.5 seconds after the call. On the first run, "Introed" is recorded
       /// and the intro is scheduled.
       /// </summary>
       public static void Show(PhoneApplicationPage page) {         
            DispatcherTimer tiemer=new DispatcherTimer();
            if (settings.Contains("Introed")) {
                if (settings["Introed"].ToString() != "true") {
                    tiemer.Interval = TimeSpan.FromSeconds(2.5);
                    tiemer.Tick += (s, e) => {
                        PupupRating.ShowIntro();
                        // Stopping inside Tick makes the timer fire exactly once.
                        tiemer.Stop();
                    };
                    tiemer.Start();
                }
            } else {
                // Writing the key before the timer fires means a second call no longer takes this
                // branch.
                settings.Add("Introed","true");               
                tiemer.Interval = TimeSpan.FromSeconds(2.5);
                tiemer.Tick += (s, e) => {
                    PupupRating.ShowIntro();
                    tiemer.Stop();
                };
                tiemer.Start();
            }
        }
    }
}
