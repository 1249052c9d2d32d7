/*
 * Topic page: on first load it takes the topic item from the navigation message, binds it as the
 * page's data context and fetches the apps in that topic by its TopicID. Picking an app forwards
 * it to the app info page through the same navigation service.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Markup;
using Recommend;
using Recommend.Data;
using Recommend.Core;
namespace Recommend.Pages
{
    public partial class QuavalixSubjectPage : PhoneApplicationPage
    {
        public QuavalixSubjectPage()
        {
            InitializeComponent();
            Loaded += QuavalixSubjectPage_Loaded;
        }
        /// <summary>
        /// Runs once per page instance and then unsubscribes, so coming back to this page does not
        /// fetch again. The "item" parameter must be a QuavaLixSubjectItem, because its TopicID is
        /// read with no null check.
        /// </summary>
        private void QuavalixSubjectPage_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationMessage message = CustomNavigateService.Current.GetMessage();
            AppInfoManager manager = new AppInfoManager();
            QuavaLixSubjectItem item = message.Params["item"] as QuavaLixSubjectItem;
            DataContext = item;
            manager.GetQuavaLixSubjectItem(args =>
            {
                if (args.Exception == null)
                {
                    this.SubjectList.ItemsSource = args.Result;
                    // The progress bar stops only on success; a failed fetch leaves the indicator
                    // running and the list empty.
                    progress.IsIndeterminate = false;
                }
            }, item.TopicID);
            Loaded -= QuavalixSubjectPage_Loaded;
        }

        private void SubjectList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 is the cleared state set below; this check keeps that reset from starting a
            // second navigation.
            if (this.SubjectList.SelectedIndex != -1)
            {
                NavigationMessage message = new NavigationMessage();
                AppItemInfo item = this.SubjectList.SelectedItem as AppItemInfo;
                // Umeng is set to "umeng" on the selected item object itself before it is passed
                // to the info page.
                item.Umeng = "umeng";
                message.Params.Add("AppItemInfo", item);
                message.TargetUri = new System.Uri("/Recommend;component/Pages/AppInfoPage.xaml", UriKind.Relative);
                this.SubjectList.SelectedIndex = -1;
                CustomNavigateService.Current.Navigate(message);
            }
        }
    }
}
