using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Threading;
using Recommend.Core;
using Recommend.Core.Mangers;
using Recommend.Data;

namespace Recommend.Items
{
    /// <summary>
    /// 评测列表
    /// </summary>
    public partial class QuavaLixCommentList : UserControl
    {
        private DispatcherTimer timer = new DispatcherTimer();

        public QuavaLixCommentList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the reviews cached under "quavaLixComment" 0.2 s later, while the request runs; the
        /// server's list then replaces them and is cached under the same key.
        /// </summary>
        public void LoadCommentItemList()
        {
            this.timer.Interval = TimeSpan.FromSeconds(0.2);
            this.timer.Tick += (s, e) =>
            {
                commentList.ItemsSource = Top20Cache<ObservableCollection<QuavaLixItemInfo>>.GetQuavalixCommentCache("quavaLixComment");
                timer.Stop();
            };
            this.timer.Start();
            AppInfoManager helper = new AppInfoManager();

            helper.GetQuavaLixItemList(args =>
            {
                if (args.Exception == null)
                {
                    new Top20Cache<ObservableCollection<QuavaLixItemInfo>>(args.Result, "quavaLixComment");

                    commentList.ItemsSource = null;
                    commentList.ItemsSource = args.Result;
                }
                progressBar.IsIndeterminate = false;
            });
        }

        private void commentList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (commentList.SelectedIndex != -1)
            {
                var value = commentList.SelectedItem as QuavaLixItemInfo;
                NavigationMessage message = new NavigationMessage();
                message.TargetUri = new Uri("/Pages/QuavaLixDianPing.xaml", UriKind.Relative);
                message.Params["item"] = value;
                // Resetting to -1 lets the same review be tapped again; the -1 check ignores the
                // change this raises.
                commentList.SelectedIndex = -1;
                CustomNavigateService.Current.Navigate(message);
            }
        }
    }
}
