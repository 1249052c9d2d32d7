/*
 * Main panorama page: it shows the cached top-20 list at once, replaces it with a fresh download
 * the first time panel 1 is selected, and loads panels 2 and 3 on their first visit. Two one-shot
 * timers run after construction: one shows a shake hint toast and a network warning, and the
 * other, started on the first layout pass, fetches the update count and refreshes the pinned tile.
 * Leaving with the back key asks for confirmation and saves the collected items.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Scheduler;
using UpdateTile;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Recommend.Items;
using Coding4Fun.Phone.Controls;
using Recommend.Core.Mangers;
using Recommend.Core;
using Recommend.Data;

namespace Recommend.Pages
{
    public partial class AppMainPage : PhoneApplicationPage
    {
        DispatcherTimer timer = new DispatcherTimer();
        DispatcherTimer timer1 = new DispatcherTimer();
        private List<AppItemInfo> top20List = new List<AppItemInfo>();
        public AppMainPage()
        {
            // The cached list is read before the page is built and bound right after, so the list
            // has content before any network call; later code treats a null cache as having
            // nothing to compare.
            top20List = Top20Cache<AppItemInfoList>.GetDataFromIso();
            InitializeComponent();
            ShowIntroWindow.Show(this);
            this.appList.ItemsSource = top20List;
            LayoutUpdated += new EventHandler(AppMainPage_LayoutUpdated);
            timer.Interval = TimeSpan.FromSeconds(1.5);
            // The handler stops its own timer, so the hint toast and the network check happen
            // once, 1.5 seconds after construction.
            timer.Tick += (s, e) =>
            {
                ToastPrompt toast = new ToastPrompt()
                {
                    Message = "手机摇一摇，惊喜马上来~~",
                };
                toast.Show();
                var shakemanager = new ShakeManager();
                bool isNetwork = DeviceNetworkInformation.IsNetworkAvailable;
                if (!isNetwork)
                {
                    MessageBox.Show("当前网络不可用");
                }
                timer.Stop();
            };
            timer.Start();
            this.PanoramaPage.Loaded += (s, e) =>
            {
                this.PanoramaPage.Background = App.RootFrame.Background;
            };
        }
        /// <summary>
        /// LayoutUpdated fires repeatedly; removing this handler at the end keeps timer1 from
        /// gaining another Tick handler on each layout pass, and removal with a new delegate works
        /// because delegates compare equal by target and method.
        /// </summary>
        void AppMainPage_LayoutUpdated(object sender, EventArgs e)
        {
            //异步获取更新，数量
            timer1.Interval = TimeSpan.FromSeconds(2);
            timer1.Tick += (o, j) =>
            {
                GetNums();
                UpDateAndActiveMenager.GetUpDateAndActive();
                timer1.Stop();
            };
            timer1.Start();
            LayoutUpdated -= new EventHandler(AppMainPage_LayoutUpdated);
        }

        bool isToped = false;
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Any answer but OK cancels the back navigation and keeps the page open; OK saves
                // the collected items before leaving, and an exception from the dialog or the save
                // is swallowed so the back press goes ahead.
                if (MessageBox.Show(Application.Current.Resources["Exit_OK_String"] + "",
                                  Application.Current.Resources["Exit_Tooltip_String"] + "",
                                  MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    e.Cancel = true;
                else
                {
                    CollectManager.Current.Save();
                }
            }
            catch { }
        }
        private void PanoramaPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // isToped is set before the request, so the top-20 download starts only on the first
            // visit to panel 1, even if that request fails.
            if (this.PanoramaPage.SelectedIndex == 1 && !isToped)
            {
                isToped = true;
                AppInfoManager manager = new AppInfoManager();
                manager.GetTop20List(args =>
                {
                    this.busy.IsIndeterminate = false;
                    if (args.Exception == null)
                    {
                        //缓存
                        //若果本地缓存的数据存在
                        if (top20List != null)
                        {
                            //存对比结果
                            Top20Cache<AppItemInfoList>.SaveToIso(args.Result, top20List[0]);
                        }
                        else
                        {
                            Top20Cache<AppItemInfoList>.SaveToIso(args.Result, null);
                        }
                        this.appList.ItemsSource = null;
                        this.appList.ItemsSource = args.Result;
                        this.busy.IsIndeterminate = false;
                    }
                    else
                    {
                        // On failure the cached list stays bound and only a three-second tray
                        // message is shown.
                        SystemTrayHelper.ShowText(this, args.Exception.Message, TimeSpan.FromSeconds(3));
                    }
                });
            }
            if (this.PanoramaPage.SelectedIndex == 2 && this.SubjectList.SubjectList.ItemsSource == null)
            {
                this.SubjectList.LoadData();
            }
            if (this.PanoramaPage.SelectedIndex == 3 && this.commentItem.commentList.ItemsSource == null)
            {
                this.commentItem.LoadCommentItemList();
            }
            // Once all three lists have a source, the handler detaches itself so later swipes do
            // no checks; until then, empty panels are loaded again on their next visit.
            if (this.appList.ItemsSource != null && this.commentItem.commentList.ItemsSource != null && this.SubjectList.SubjectList.ItemsSource != null)
            {
                this.PanoramaPage.SelectionChanged -= new EventHandler<SelectionChangedEventArgs>(PanoramaPage_SelectionChanged);
            }
        }
        private void ChangeBackgroundClick(object sender, EventArgs e)
        {
            NavigationService.Navigate(new System.Uri("/Pages/SelectBackground.xaml", UriKind.Relative));
        }

        public void GetNums()
        {
            // The count arrives through UpdateCompleted and is marshalled to the UI thread; any
            // value other than "0" reveals the badge border, and the text is written either way.
            OnlyGetNum update = new OnlyGetNum();
            update.GetNum();
            update.UpdateCompleted = (x =>
            {
                Dispatcher.BeginInvoke(() =>
                {
                    if (x != "0")
                    {
                        this.firstAppItem1.border1.Visibility = Visibility.Visible;
                    }
                    this.firstAppItem1.UpdateText.Text = x;
                });

            });
            // Refreshes a pinned main-page tile: without the "autoUpate" task both faces use
            // 2.png, and with it the back face shows the tile background image; with no pinned
            // tile nothing changes here.
            ShellTile shellTile = ShellTile.ActiveTiles.FirstOrDefault(s => s.NavigationUri.ToString().Contains("AppMainPage"));
            if (shellTile != null)
            {
                string taskName = "autoUpate";

                periodicTask = ScheduledActionService.Find(taskName) as PeriodicTask;
                if (periodicTask == null)
                {
                    var tileData = new StandardTileData
                    {
                        BackgroundImage = new Uri("2.png", UriKind.Relative),
                        Title = "爱应用",
                        BackBackgroundImage = new Uri("2.png", UriKind.Relative)
                    };
                    shellTile.Update(tileData);
                    return;
                }
                var tileData1 = new StandardTileData
                {
                    BackgroundImage = new Uri("2.png", UriKind.Relative),
                    Title = "爱应用",
                    BackBackgroundImage = new Uri("Resources/Images/TileBackground.jpg", UriKind.Relative)
                };
                shellTile.Update(tileData1);
            }
        }
        private PeriodicTask periodicTask;

        private void QQqunClick(object sender, EventArgs e)
        {
            WebBrowserTask task = new WebBrowserTask();
            task.Uri = new Uri("http://bbs.forum.example/forum.php?mod=viewthread&tid=23734&mobile=yes");
            task.Show();
        }

        private void LunTanClick(object sender, EventArgs e)
        {
            WebBrowserTask task = new WebBrowserTask();
            task.Uri = new Uri("http://bbs.forum.example");
            task.Show();
        }
    }
}
