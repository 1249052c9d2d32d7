/*
 * Code-behind for an app detail item whose DataContext must be an AppItemInfo. It collapses the
 * description to 150 pixels on load and toggles it through the TextBlockExpanded attached
 * property. The download button records analytics events and opens the store detail page for
 * AppID. The praise button asks TopAppManager to record a vote and, on success, increments the
 * item's Praise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Diagnostics;
using Microsoft.Phone.Tasks;
using Recommend.Core;
using Recommend.Controls;
using Recommend.Data;
using UmengSDK;
namespace Recommend.Items
{
    public partial class AppInfoItem : UserControl
    {
        /// <summary>
        /// Loaded runs again whenever the control re-enters the tree, so the description returns to
        /// its collapsed state each time.
        /// </summary>
        private void AppInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.AppInfoText.Height = 150;
            this.swtichButon.Content = App.Current.Resources["Button_Show_String"];
            TextBlockExpanded.SetIsExpanded(this.AppInfoText, false);
        }
        /// <summary>
        /// 展开全文的按钮
        /// </summary>
        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // The new state is computed first, so the button label matches what is now shown.
            bool isExpanded = !TextBlockExpanded.GetIsExpanded(AppInfoText);
              TextBlockExpanded.SetIsExpanded(this.AppInfoText, isExpanded);
              if (isExpanded)
              {
                  (sender as HyperlinkButton).Content = App.Current.Resources["Button_Hide_String"];
              }
              else
              {
                  (sender as HyperlinkButton).Content = App.Current.Resources["Button_Show_String"];
              }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
           
            // Any failure, including a DataContext that is not an AppItemInfo, is swallowed, and
            // the tap then does nothing.
            try
            {
                var info = this.DataContext as AppItemInfo;
                System.Diagnostics.Debug.WriteLine(info.Umeng);
                // The per-app event is only sent for items marked "umeng"; its label joins AppID
                // and Name with no separator.
                if (info.Umeng == "umeng")
                {
                    UmengAnalytics.onEvent("Get_Download", info.AppID+info.Name);
                }
                UmengAnalytics.onEvent("AllAppDownload", "点击数量");
                Debug.WriteLine(info.AppID);
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask
                {
                    ContentIdentifier = info.AppID,
                    ContentType = MarketplaceContentType.Applications
                };

                marketplaceDetailTask.Show();
            }
            catch
            { 
            }
        }

        private void Top_Click(object sender, RoutedEventArgs e)
        {
            var appManger = new AppInfoManager();
            var listType = ( this.DataContext as AppItemInfo).ListType;
            // This unbraced if governs the whole if/else below: with an empty ListType, neither
            // the praise nor the error message happens. A null ListType still passes.
            if(listType != String.Empty)
            if (TopAppManager.TopApp((this.DataContext as AppItemInfo).AppID,listType))
            {
                ( this.DataContext as AppItemInfo).Praise+=1;
            }
            else
            {
                InformBar.ShowText(App.Current.Resources["Prasie_Error_String"] + "", TimeSpan.FromSeconds(2.0), EffectType.Base);
            }
        }

        public AppInfoItem()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(AppInfoItem_Loaded);
           
        }
    }
}
