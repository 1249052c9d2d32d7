/*
 * Screenshot viewer: splits the ";"-separated "Images" string from the navigation message into
 * numbered items, binds them and selects the one given by "Index".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
namespace Recommend.Pages
{
    public partial class ScreenCapPage : PhoneApplicationPage
    {
        public ScreenCapPage()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(ScreenCapPage_Loaded);
        }

        void ScreenCapPage_Loaded(object sender, RoutedEventArgs e)
        {
            var message = CustomNavigateService.Current.GetMessage();
            List<ImageItem> itemList = new List<ImageItem>();
            var imageUri = message.Params["Images"].ToString();
            // For "a.png;b.png" this gives two items with SortID 1 and 2; a trailing ";" would add
            // one more item with an empty URI.
            var uris = imageUri.Split(';');
            for (int i = 0; i < uris.Count(); i++)
            {
                itemList.Add(new ImageItem() { SortID = i + 1, ImageUri = uris.ElementAt(i) });
            }
            view.List.ItemsSource = itemList;
            // Index is zero-based against the bound list, while SortID starts at 1.
            view.List.SelectedIndex = Convert.ToInt32(message.Params["Index"]);
            Loaded -= new RoutedEventHandler(ScreenCapPage_Loaded);
        }

    }


    #region 数据类型
    /// <summary>
    /// Display record for one screenshot: its 1-based position and its URI string.
    /// </summary>
    public class ImageItem
    {
        public int SortID
        {
            get;
            set;
        }
        public string ImageUri
        {
            get;
            set;
        }
    }
    #endregion
}
