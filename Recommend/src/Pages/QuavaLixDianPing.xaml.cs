/*
 * Page that shows the body of one review. On load it takes the review passed in the navigation
 * message and asks AppInfoManager for it; the callback parses the body XAML into rickText, keeps
 * the softid in Tag, or shows the error for three seconds. Tapping an image inside the text opens
 * the image viewer page with that Image.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Recommend.Controls.NewPopup;
using Recommend.Core;
using Recommend.Data;

namespace Recommend.Pages
{
    public partial class QuavaLixDianPing : PhoneApplicationPage
    {
        private PopCore pop;

        public QuavaLixDianPing()
        {
            InitializeComponent();
            Loaded += QuavaLixDianPing_Loaded;
        }

        private void QuavaLixDianPing_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationMessage message = CustomNavigateService.Current.GetMessage();
            AppInfoManager manager = new AppInfoManager();
            // The navigation message must carry a QuavaLixItemInfo under "item".
            manager.GetQuavaLixComment(OnQuavaLixCommentLoaded, message.Params["item"] as QuavaLixItemInfo);
            // Loaded fires again when the page is returned to; detaching keeps the request to one
            // per page.
            Loaded -= QuavaLixDianPing_Loaded;
        }

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Marks the tap handled so it goes no further up the tree.
            e.Handled = true;
            // Lists the elements inside rickText that lie under the tap point.
            IEnumerable<UIElement> elements = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(grid), rickText);
            foreach (UIElement element in elements)
            {
                // Each Image found under the point starts a navigation.
                if (element is Image)
                {
                    Image image = element as Image;
                    NavigationMessage message = new NavigationMessage();
                    message.TargetUri = new Uri("/Pages/ExplorerImage.xaml", UriKind.Relative);
                    message.Params["image"] = image;
                    CustomNavigateService.Current.Navigate(message);
                }
            }
        }

        /// <summary>
        /// Shows the loaded review in rickText: its Content is the XAML of one Paragraph. The
        /// review's softid is kept in the page's Tag.
        /// </summary>
        private void OnQuavaLixCommentLoaded(CallBackArgs<QuavaLixItemInfo> args)
        {
            if (args.Exception == null)
            {
                // The body must be XAML whose root is a Paragraph and that declares the XAML
                // namespace, as XamlReader.Load requires.
                var paragraph = XamlReader.Load(args.Result.Content) as Paragraph;
                // Clearing first makes a new load replace the text rather than append to it.
                rickText.Blocks.Clear();
                rickText.Blocks.Add(paragraph);
                this.Tag = args.Result.Tag;
            }
            else
            {
                InformBar.ShowText(args.Exception.Message, TimeSpan.FromSeconds(3), EffectType.Base);
            }
        }
    }
}
