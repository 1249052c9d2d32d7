/*
 * A user control whose category TextBlocks all route clicks to one handler. The handler picks a
 * page by the clicked block's text and reads that page's relative URI string from application
 * resources. It then navigates through CustomNavigateService.Current, using a fresh
 * NavigationMessage with only TargetUri set. Text that matches none of the six labels does
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Recommend.Core;
namespace Recommend.Items.Main
{
    public partial class FirstAppItem : UserControl
    {
        public FirstAppItem()
        {
            // Loads the control's XAML markup, which must happen before any click handler runs.
            InitializeComponent();
        }

        //点击分类获取分类Uri
        private void GotoAppList(object sender, MouseButtonEventArgs e)
        {
            // A sender that is not a TextBlock leaves textblock null, and reading Text throws.
            TextBlock textblock = sender as TextBlock;
            switch (textblock.Text)
            {
                // Matching is on the exact displayed text, so changing a label in the XAML without
                // changing its case here silently disables that link.
                case "中文应用":
                    //中文软件
                    NavigationMessage message = new NavigationMessage();
                    // Because the URI is built as relative, the resource must hold an app-relative
                    // page path; an absolute URI string makes the Uri constructor throw.
                    message.TargetUri = new System.Uri(Application.Current.Resources["Uri_ChinaAppPage"].ToString(), System.UriKind.Relative);
                    CustomNavigateService.Current.Navigate(message);
                    break;
                case "限时免费":
                    //限时免费
                    NavigationMessage message_limitPrice = new NavigationMessage();
                    message_limitPrice.TargetUri = new System.Uri(Application.Current.Resources["Uri_XianShiPage"].ToString(), System.UriKind.Relative);
                    CustomNavigateService.Current.Navigate(message_limitPrice);
                    break;
                case "最新更新":
                    //最新更新
                    border1.Visibility = System.Windows.Visibility.Collapsed;
                    NavigationMessage message_update = new NavigationMessage();
                    message_update.TargetUri = new System.Uri(Application.Current.Resources["Uri_UpdateNewPage"].ToString(), System.UriKind.Relative);
                    CustomNavigateService.Current.Navigate(message_update);
                    break;
                case "装机必备":
                    //装机必备
                    NavigationMessage message_zhuangji = new NavigationMessage();
                    message_zhuangji.TargetUri = new System.Uri(Application.Current.Resources["Uri_DiySoftPage"].ToString(), System.UriKind.Relative);
                    CustomNavigateService.Current.Navigate(message_zhuangji);
                    break;
                case "完全免费":
                    //完全免费
                    NavigationMessage message_freeApp = new NavigationMessage();
                    message_freeApp.TargetUri = new System.Uri(Application.Current.Resources["Uri_FreeAppPage"].ToString(), System.UriKind.Relative);
                    CustomNavigateService.Current.Navigate(message_freeApp);
                    break;
                case "最受欢迎":
                    //最受欢迎
                    NavigationMessage message_like = new NavigationMessage();
                    message_like.TargetUri = new System.Uri(Application.Current.Resources["Uri_LikePage"].ToString(), System.UriKind.Relative);
                    CustomNavigateService.Current.Navigate(message_like);
                    break;
            }
        }
    }
}
