/*
 * Detail page for an app whose AppItemInfo arrives in the "AppItemInfo" parameter of the current
 * CustomNavigateService message. On the first layout pass, it shows that item at once and requests
 * full details from AppInfoManager. On success, the page binds to the detailed result and fills
 * the screenshot list; on failure, it shows the error and disables the item control. The page also
 * adds the app to the collection and opens ScreenCapPage at a tapped screenshot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using UmengSDK;
using Recommend.Core;
using Recommend.Data;

namespace Recommend.Pages
{
    public partial class AppInfoPage : PhoneApplicationPage
    {
        private void AppInfoPage_LayoutUpdated(object sender, EventArgs e)
        {
            NavigationMessage data = CustomNavigateService.Current.GetMessage();
            AppInfoManager manager = new AppInfoManager();
            this.DataContext = data.Params["AppItemInfo"];
            this.appInfoItem.DataContext =  data.Params["AppItemInfo"];
            manager.GetDetailInfo(args =>
             {
                
                 if (args.Exception == null)
                 {
                     // Clearing the item's DataContext and then setting the same object again
                     // makes its bindings re-evaluate, since assigning an unchanged value raises
                     // no change.
                     this.appInfoItem.DataContext = null;
                     this.DataContext = args.Result;
                     
                     this.appInfoItem.DataContext = data.Params["AppItemInfo"];
                     // "a.jpg;b.jpg" gives two list entries. A null or empty string leaves the
                     // list unset.
                     if (args.Result.Images != null && args.Result.Images != String.Empty)
                     {
                         this.capList.ItemsSource = args.Result.Images.Split(';');
                     }
                    
                     
                 }
                 else
                 {
                     // The item control is disabled, so its buttons cannot act on an item whose
                     // details failed to load.
                     InformBar.ShowText(args.Exception.Message, TimeSpan.FromSeconds(2.0), EffectType.Base);
                     this.appInfoItem.IsEnabled = false;
                 }

             }, data.Params["AppItemInfo"] as AppItemInfo);
            // Unhooking after the first pass means the message is read and the details are
            // requested once; otherwise every layout pass would repeat both.
            this.LayoutUpdated -= this.AppInfoPage_LayoutUpdated;
        }
        public AppInfoPage()
        {
            InitializeComponent();
            this.LayoutUpdated += AppInfoPage_LayoutUpdated;
        }
        void AddCollect_Click(object sender, EventArgs e)
        {
            // AddItem's boolean result alone picks the success or error message.
            var isAdded = CollectManager.Current.AddItem(this.DataContext as AppItemInfo);
            if (isAdded)
            {
                InformBar.ShowText(App.Current.Resources["Collect_OK_String"].ToString(), TimeSpan.FromSeconds(3.0), EffectType.Base);
            }
            else
            {
                InformBar.ShowText(App.Current.Resources["Collect_Error_String"].ToString(), TimeSpan.FromSeconds(3.0), EffectType.Base);
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 after navigating lets the same screenshot be tapped
            // again; the resulting change event is ignored by this check.
            if ((sender as ListBox).SelectedIndex != -1)
            {
                var msg = new NavigationMessage();
                msg.TargetUri = new Uri("/Pages/ScreenCapPage.xaml", UriKind.Relative);
                msg.Params["Images"] = (this.DataContext as AppItemInfo).Images;
                // The index matches the position in the ';'-split Images string, so ScreenCapPage
                // can open at the tapped image.
                msg.Params["Index"] = (sender as ListBox).SelectedIndex;
                CustomNavigateService.Current.Navigate(msg);
                (sender as ListBox).SelectedIndex = -1;
            }
        }
    }
}
