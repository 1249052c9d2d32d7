/*
 * A search page built around an auto-complete box. Each text change asks a catalog service for
 * matching application titles and shows them as suggestions, and pressing Enter or picking a
 * suggestion runs the app search through AppInfoManager. Results are held in a queue and moved
 * into the list six at a time: once when the search returns, then each time the list raises
 * ScrollEnd.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Recommend.Core;
using Recommend.Data;
using System.Diagnostics;
using System.Linq;

namespace Recommend.Pages
{
    public partial class SeachPage : PhoneApplicationPage
    {
        List<string> xmlResult;


        /// <summary>
        /// The number of results AddItems moves from the queue into the list on each call.
        /// </summary>
        int _loadCount = 6;
        public SeachPage()
        {
            InitializeComponent();
            xmlResult = new List<string>();
            this.seachText.KeyUp += new System.Windows.Input.KeyEventHandler(seachText_KeyUp);
            this.seachText.SelectionChanged += new SelectionChangedEventHandler(seachText_SelectionChanged);
        }

        void seachText_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.seachText.SelectedItem != null)
            {
                focus.Focus();

                Seach(seachText.Text);
            }
        }

        void seachText_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                focus.Focus();
                Seach(seachText.Text);
                System.Diagnostics.Debug.WriteLine(seachText.Text);
            }
        }

        /// <summary>
        /// Recorded in OnNavigatedTo and read in Loaded, so the box gets focus only when the page
        /// is reached by a new navigation.
        /// </summary>
        NavigationMode _mode;
        //负责处理输入框的光标
        void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (_mode == System.Windows.Navigation.NavigationMode.New)
            {
                seachText.Focus();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            _mode = e.NavigationMode;
        }


        private void seachText_TextChanged(object sender, RoutedEventArgs e)
        {
            AutoCompleteBox box = sender as AutoCompleteBox;
            box.IsDropDownOpen = true;
            //查询
            string uri = "http://catalog.zune.net/v3.2/en-US/?prefix=" + Uri.EscapeDataString(box.Text ?? string.Empty) + "&includeApplications=true&includeAlbums=false&includeArtists=false&includeTracks=false&includePodcasts=false";
            // A new WebClient is made for each text change. Each response that completes replaces
            // the suggestions, whichever request it belongs to.
            WebClient webClient = new WebClient();
            webClient.DownloadStringAsync(new Uri(uri));
            webClient.DownloadStringCompleted += webClient_DownloadStringCompleted;

        }

        public void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // The reply is parsed as an Atom feed, and each entry's title becomes one
                // suggestion.
                XElement feed = XElement.Parse(e.Result);
                XNamespace atom = "http://www.w3.org/2005/Atom";
                IEnumerable<string> entries =
                    from title in feed.Elements(atom + "entry")
                    select title.Element(atom + "title").Value;

                xmlResult = entries.ToList();

                seachText.ItemsSource = null;
                seachText.ItemsSource = xmlResult;
                // Tells the AutoCompleteBox that the suggestions are ready to show.
                seachText.PopulateComplete();
            }
        }

        string _lastKey;
        private void Seach(string key)
        {
            // _lastKey is set before the reply arrives, so searching the same key again is skipped
            // even if the earlier search failed.
            if (_lastKey != key)
            {
                AppInfoManager manager = new AppInfoManager();
                isBusy.Visibility = Visibility.Visible;
                _lastKey = key;
                manager.SeachAppInfo((args) =>
                {
                    if (args.Exception == null)
                    {
                        // When there are no results, the earlier list stays on screen.
                        if (args.Result.Count == 0)
                        {
                            InformBar.ShowText((string)Application.Current.Resources["Seach_None_String"], TimeSpan.FromSeconds(2), EffectType.Base);
                            isBusy.Visibility = Visibility.Collapsed;
                            return;
                        }
                        InformBar.ShowText(string.Format((string)Application.Current.Resources["Seach_OK_String"], args.Result.Count), TimeSpan.FromSeconds(4), EffectType.MiddleToRight);
                        // All results are queued and a new empty list is bound; AddItems then
                        // shows the first batch.
                        _list = new Queue<AppItemInfo>(args.Result);
                        seachList.ItemsSource = null;
                        seachList.ItemsSource = new AppItemInfoList();
                        AddItems();

                    }

                    isBusy.Visibility = Visibility.Collapsed;
                }, key);
            }
        }


        Queue<AppItemInfo> _list;
        private void seachList_ScrollEnd(object sender, EventArgs e)
        {
            AddItems();
        }

        private void AddItems()
        {
            // Each call adds up to six items and shows the bottom notice when the queue runs dry.
            // For example, 14 results show 6, then 12, and the third call adds the last 2 and then
            // shows the notice.
            var list = seachList.ItemsSource as AppItemInfoList;
            for (int i = 0; i < _loadCount; i++)
            {
                if (_list.Count > 0)
                {
                    list.Add(_list.Dequeue());
                }
                else
                {
                    InformBar.ShowText("已经到底部！", TimeSpan.FromSeconds(2), EffectType.Base);
                    break;
                }
            }
        }
    }
}
