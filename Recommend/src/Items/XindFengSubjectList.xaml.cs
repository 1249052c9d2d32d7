/*
 * Shows a list of subjects by drawing on two sources. After 0.2 s it shows the cached list.
 * Meanwhile it asks AppInfoManager for fresh data, writes that data back to the cache, shows it
 * and stops the progress bar. Picking an item passes it to QuavalixSubjectPage through
 * CustomNavigateService under the "item" key.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Recommend.Core;
using Recommend.Core.Mangers;
using Recommend.Data;
using System.Windows.Threading;

namespace Recommend.Items
{
    public partial class XindFengSubjectList : UserControl
    {
        private DispatcherTimer timer = new DispatcherTimer();

        public XindFengSubjectList()
        {
            InitializeComponent();
        }

        public void LoadData()
        {
            // The timer fires once, 0.2 s after loading, to show the cached list from the
            // "quavaLixSuject" key while the network request is still running.
            this.timer.Interval = TimeSpan.FromSeconds(0.2);
            this.timer.Tick += (s, e) =>
            {
                SubjectList.ItemsSource = Top20Cache<ObservableCollection<QuavaLixSubjectItem>>.GetSQuavalixSubjectCache("quavaLixSuject");
                timer.Stop();
            };
            this.timer.Start();
            AppInfoManager helper = new AppInfoManager();
            
            helper.GetQuavaLixSubject( args =>
                {
                    // This stores the fresh result under "quavaLixSuject". The key must match the
                    // one the timer reads.
                    new Top20Cache<ObservableCollection<QuavaLixSubjectItem>>(args.Result, "quavaLixSuject");
                    
                    // Clearing ItemsSource first makes the list rebind even if the new collection
                    // is the same instance already bound.
                    SubjectList.ItemsSource = null;
                    SubjectList.ItemsSource = args.Result;
                    progerssBar.IsIndeterminate = false;
                });
            }

        private void SubjectList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 below raises SelectionChanged again. This guard ignores
            // that second call, and the reset lets the same item be picked again later.
            if (SubjectList.SelectedIndex != -1)
            {
                var value = SubjectList.SelectedItem as QuavaLixSubjectItem;
                NavigationMessage message = new NavigationMessage();
                message.TargetUri = new Uri("/Pages/QuavalixSubjectPage.xaml", UriKind.Relative);
                message.Params["item"] = value;
                SubjectList.SelectedIndex = -1;
                CustomNavigateService.Current.Navigate(message);
            }
        }
    }
}
