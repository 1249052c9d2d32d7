/*
 * Turns a tap on a list entry into navigation: the entry's NavigateUriName keys an application
 * resource holding a relative URI, which is sent through CustomNavigateService.
 */
using Microsoft.Phone.Controls;
using Recommend.Data;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Recommend.Items
{
    public partial class TwoPageItem : UserControl
    {
        public TwoPageItem()
        {
            InitializeComponent();
        }

        private void moduleList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection afterwards raises this event again with -1, which this check
            // skips; clearing also lets the same entry be tapped again.
            if ((sender as ListBox).SelectedIndex != -1)
            {
                PageItemInfo pageItem = (sender as ListBox).SelectedItem as PageItemInfo;
                // Entries whose key isn't a resource are just deselected.
                if (App.Current.Resources.Contains(pageItem.NavigateUriName))
                {
                    NavigationMessage message = new NavigationMessage();
                    message.TargetUri = new Uri(App.Current.Resources[pageItem.NavigateUriName].ToString(), UriKind.Relative);
                    CustomNavigateService.Current.Navigate(message);
                }
                (sender as ListBox).SelectedIndex = -1;
            }
        }
    }
}
