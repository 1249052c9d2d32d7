/*
 * Rating prompt. Its rate button and its checkbox both record "rated" under the "RatingApp" key in
 * application settings; the rate button then opens the store's review page, the checkbox closes
 * the popup through ClosePopUp, and the other button only closes it.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Tasks;

namespace Recommend.Items.QuavalixItem
{
    public partial class RatingItem : UserControl
    {
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public Action ClosePopUp { get; set; }

        public RatingItem()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Save runs only when the key is added; replacing an existing value leaves it in
            // memory until settings are next saved.
            if (settings.Contains("RatingApp"))
            {
                settings["RatingApp"] = "rated";
            }
            else
            {
                settings.Add("RatingApp", "rated");
                settings.Save();
            }
            // The review page opens even though the popup itself stays open.
            new MarketplaceReviewTask().Show();
        }

        /// <summary>
        /// Checking the box also marks the app as rated, then closes the popup through ClosePopUp
        /// if one is set.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (settings.Contains("RatingApp"))
            {
                settings["RatingApp"] = "rated";
            }
            else
            {
                settings.Add("RatingApp", "rated");
                settings.Save();
            }
            if (ClosePopUp != null)
            {
                ClosePopUp();
            }
        }

        /// <summary>
        /// Closes without recording anything, so the prompt can be shown again later.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (ClosePopUp != null)
            {
                ClosePopUp();
            }
        }
    }
}
