/*
 * About panel control: two buttons open the store review page or a web page, and one button
 * toggles a periodic background task named "autoUpate", pinning a main-page start tile when it
 * turns the task on. The toggle button's caption tracks whether that task is registered; it is set
 * in the constructor and again after each toggle. The background grid is shown only on devices
 * reporting more than 200,000,000 bytes of total memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Info;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using System.Diagnostics;
using Microsoft.Phone.Scheduler;
using System.IO;
namespace Recommend.Items
{
    public partial class AppAboutItem : UserControl
    {
        public AppAboutItem()
        {
            InitializeComponent();
            // Skips the device and scheduler calls when the control is rendered in the design
            // tool.
            if (DesignerProperties.IsInDesignTool) return;

            GetCurrentMemery();
            string taskName = "autoUpate";
            // An existing registration switches the caption to the turn-off text.
            periodicTask = ScheduledActionService.Find(taskName) as PeriodicTask;
            if (periodicTask != null)
            {
                this.UpdteButton.Content = "关闭软件更新数提示";
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Phone.Tasks.MarketplaceReviewTask task = new Microsoft.Phone.Tasks.MarketplaceReviewTask();
            task.Show();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Phone.Tasks.WebBrowserTask task = new Microsoft.Phone.Tasks.WebBrowserTask();
            task.Uri = new System.Uri("http://bbs.forum.example/forum.php?mod=post&action=newthread&fid=104&mobile=yes", UriKind.Absolute);
            task.Show();
        }

        private PeriodicTask periodicTask;
        ShellTile shellTile;

        private void UpdateClick(object sender, RoutedEventArgs e)
        {
            string taskName = "autoUpate";
            // A fresh lookup picks the direction: found means remove the task and show the off
            // message, not found means create and register it.
            periodicTask = ScheduledActionService.Find(taskName) as PeriodicTask;
            if (periodicTask != null)
            {
                RemoveAgent(taskName);
                InformBar.IsCover = true;
                InformBar.ShowText("已关闭后台更新", TimeSpan.FromSeconds(3), EffectType.Base);
                this.UpdteButton.Content = "打开软件更新数提示";
                return;
            }

            periodicTask = new PeriodicTask(taskName);

            periodicTask.Description = "自动获取应用数更新";

            // If the scheduler refuses the add, the handler returns silently, with no message and
            // no caption change.
            try
            {
                ScheduledActionService.Add(periodicTask);

            }
            catch
            {
                return;
            }
            InformBar.IsCover = true;
            InformBar.ShowText("已开启后台更新", TimeSpan.FromSeconds(3), EffectType.Base);
            this.UpdteButton.Content = "关闭软件更新数提示";
            // Looks for an already pinned tile whose navigation URI contains "AppMainPage"; one is
            // created only when none exists, so repeated enables do not pin duplicates.
            shellTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("AppMainPage"));
            if (shellTile == null)
            {
                var tileData1 = new StandardTileData
                {
                    BackgroundImage = new Uri("2.png", UriKind.Relative),
                    Title = "爱应用",
                    BackBackgroundImage = new Uri("Resources/Images/TileBackground.jpg", UriKind.Relative)


                };
                ShellTile.Create(new Uri("/AppMainPage.xaml", UriKind.Relative), tileData1);
            }
        }
        /// <summary>
        /// Swallows any exception from Remove, so a failed removal does not escape into the click
        /// handler.
        /// </summary>
        private void RemoveAgent(string name)
        {
            try
            {
                ScheduledActionService.Remove(name);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// 获取当前内存，展示不同底部图片
        /// </summary>
        private void GetCurrentMemery()
        {
            var memory = DeviceStatus.DeviceTotalMemory;
            Debug.WriteLine(memory);
            // For example, a device reporting 536,870,912 bytes shows the grid, while one
            // reporting 200,000,000 bytes or fewer collapses it.
            if (memory > 200000000)
            {
                this.BackgroundGrid.Visibility = Visibility.Visible;

            }
            else
            {
                this.BackgroundGrid.Visibility = Visibility.Collapsed;
            }
        }

    }
}
