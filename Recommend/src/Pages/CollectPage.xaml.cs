/*
 * Page listing the user's collected apps. It binds collectList to CollectManager.Current.List on
 * the first Loaded and then unhooks, so later Loaded events do not assign the list again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Recommend.Core;

namespace Recommend.Pages
{
    public partial class CollectPage : PhoneApplicationPage
    {
        public CollectPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CollectPage_Loaded);
        }

        void CollectPage_Loaded(object sender, RoutedEventArgs e)
        {
            collectList.ItemsSource = CollectManager.Current.List;
            this.Loaded -= CollectPage_Loaded;
        }
    }
}
