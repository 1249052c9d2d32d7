/*
 * Shows a text in the system tray's progress indicator for a while: the element's tray is made
 * visible at half opacity, and a dispatcher timer hides it again once the span has passed.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Shell;

namespace Recommend
{
    public static class SystemTrayHelper
    {
        public static void ShowText(UIElement ui, string text, TimeSpan span)
        {
            SystemTray.ProgressIndicator = new ProgressIndicator
            {
                Text = text,
                IsVisible = true
            };
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = span;
            SystemTray.SetIsVisible(ui, true);
            SystemTray.SetOpacity(ui, 0.5);
            // Stopping the timer inside its first tick makes it fire once, so the tray is hidden a
            // single time.
            timer.Tick += (s, e) =>
            {
                SystemTray.SetIsVisible(ui, false);
                timer.Stop();
            };
            timer.Start();
        }
    }
}
