/*
 * Backs an about panel with three actions: open the marketplace review page, open a forum post
 * form in the browser, and turn a background periodic task named "autoUpate" on or off. The toggle
 * button's label shows the registered state. The constructor sets it once, and UpdateClick updates
 * it after each change. Turning the task on also pins a start tile for AppMainPage when no such
 * tile exists yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Tasks;
using System.Windows.Resources;
using System.IO;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone;
namespace Recommend.Items
{
    public partial class AboutPageItem : UserControl
    {
        private PeriodicTask periodicTask;
        ShellTile shellTile;

        public AboutPageItem()
        {
            InitializeComponent();
            string taskName = "autoUpate";
            // Find returns null when no task with this name is registered. In that case the button
            // keeps the label set in XAML.
            periodicTask = ScheduledActionService.Find(taskName) as PeriodicTask;
            if (periodicTask != null)
            {
               UpdteButton.Content="关闭软件更新数提示";
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask task = new MarketplaceReviewTask();
            task.Show();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
           WebBrowserTask task = new WebBrowserTask();
           task.Uri = new Uri("http://bbs.forum.example/forum.php?mod=post&action=newthread&fid=104&mobile=yes");
           task.Show();
        }

        private void UpdateClick(object sender, RoutedEventArgs e)
        {
            string taskName = "autoUpate";
            // The service is queried again instead of trusting the field, because the task may
            // have been added or removed since the control was built.
            periodicTask = ScheduledActionService.Find(taskName) as PeriodicTask;
            if (periodicTask != null)
            {
                // RemoveAgent ignores every exception, so the banner and label change to "off"
                // even if the removal failed.
                RemoveAgent(taskName);
                InformBar.IsCover=true;
                InformBar.ShowText("已关闭后台更新",TimeSpan.FromSeconds(3),EffectType.Base);
               UpdteButton.Content = "打开软件更新数提示";
            }
            else
            {
                periodicTask = new PeriodicTask(taskName);
                periodicTask.Description = "自动获取应用数更新";
                try
                {
                    ScheduledActionService.Add(periodicTask);
                }
                catch
                {
                    // If the service refuses to add the task, the method quietly stops here. No
                    // banner, label change or tile is produced.
                    return;
                }
                InformBar.IsCover=true;
                InformBar.ShowText("已开启后台更新",TimeSpan.FromSeconds(3),EffectType.Base);
                UpdteButton.Content = "关闭软件更新数提示";
                // Any tile whose navigation URI contains "AppMainPage" counts as already pinned,
                // so a second one is not created.
                shellTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("AppMainPage"));
                if (shellTile==null)
                {
                    StandardTileData data = new StandardTileData
                {
                    BackgroundImage = new Uri("2.png",UriKind.Relative),
                    Title = "爱应用",
                    BackBackgroundImage = new Uri("Resources/Images/TileBackground.jpg", UriKind.Relative),

                };

                   ShellTile.Create(new Uri("/AppMainPage.xaml", UriKind.Relative), data);
                }
            }
          
        }
        /// <summary>
        /// This removes a scheduled action by name and discards any exception, including the one
        /// thrown when no such action exists.
        /// </summary>
        public void RemoveAgent(string name)
        {
            try
            {
                ScheduledActionService.Remove(name);
            }
            catch (Exception)
            {
            }
        }
    }
}
