/*
 * Page for picking a background, either from bundled images or from modes offered by
 * App.BackgroudManger; both sources implement ISelectImage. A pick goes through SetBackgroud,
 * whose handler previews the image in the "Opened" state. It also swaps the bar's mode buttons for
 * a single confirm button. Confirming saves the image, applies it as a brush, and plays the
 * "Closed" state. The page goes back only once that state change is reported.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace Recommend.Pages
{
    public partial class SelectBackground : PhoneApplicationPage, ISelectImage
    {

        public SelectBackground()
        {
            InitializeComponent();
            
            this.Loaded += new RoutedEventHandler(SelectBackground_Loaded);
            imageList.SelectionChanged += new SelectionChangedEventHandler(imageList_SelectionChanged);

        }

        void imageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 raises SelectionChanged again, which this guard ignores;
            // the reset also lets the same image be tapped twice.
            if (imageList.SelectedIndex != -1)
            {
                SetBackgroud(this);
                
                imageList.SelectedIndex = -1;
            }
        }

        bool isSave;

        void SelectBackground_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> list = new List<string>();
            // Package-relative paths, later opened with Application.GetResourceStream in GetImage.
            list.Add("Resources/Images/BackgroundImage/2.jpg");
            list.Add("Resources/Images/BackgroundImage/4.jpg");
            list.Add("Resources/Images/BackgroundImage/7.jpg");
            list.Add("Resources/Images/BackgroundImage/8.jpg");
            imageList.ItemsSource = list;
            UpDateBar(false);

        }


        /// <summary>
        /// A new ApplicationBar replaces the old one on each call, dropping the earlier buttons and
        /// their handlers. With false it offers one button per manager mode; with true it offers
        /// only the confirm button.
        /// </summary>
        private void UpDateBar(bool isSelect)
        {
            ApplicationBar = new ApplicationBar();
            ApplicationBar.Opacity = 0.5;
            if (!isSelect)
            {
                
                foreach (var item in App.BackgroudManger.ModeList)
                {

                    AddBarItem(true, item, "Resources/Images/BarIcos/media.png", (s, e) =>
                    {

                        // The button text is used as the mode value, so it must match the strings
                        // in ModeList.
                        App.BackgroudManger.Mode = (s as ApplicationBarIconButton).Text;
                        SetBackgroud(App.BackgroudManger);
                    });

                }
            }
            else
            {
                AddBarItem(true, "确定", "Resources/Images/BarIcos/check.png", (s, e) =>
                {
                    // The image is saved and applied first; then the Closed transition starts.
                    App.BackgroudManger.SaveImage(BackgroundImage.Source as BitmapImage);
                    App.BackgroudManger.SetBackgroud(new ImageBrush()
                    {
                        ImageSource = BackgroundImage.Source,
                        Opacity = 0.5,
                        Stretch = Stretch.UniformToFill
                    });
                    // The handler starts as null so the lambda can refer to itself and
                    // unsubscribe, which makes GoBack run once, after the state change.
                    EventHandler<VisualStateChangedEventArgs> handle = null;
                    
                    Close();
                    ImageSelectStateGroup.CurrentStateChanged += handle = (sender, args) =>
                    {
                        ImageSelectStateGroup.CurrentStateChanged -= handle;
                        NavigationService.GoBack();
                    }; 
                    
                    
                    
                });
            }
        }





        /// <summary>
        /// Subscribes the handler once, which shows the image as a preview, records IsSave and
        /// switches the bar to confirm mode; it unsubscribes itself when it fires.
        /// </summary>
        private void SetBackgroud(ISelectImage selectImage)
        {

            selectImage.ImageSelected -= OnImageSelected;
            selectImage.ImageSelected += OnImageSelected;

            selectImage.GetImage();
        }

        /// <summary>
        /// Leaving by back ends the page, so a chooser that was cancelled leaves no handler behind
        /// on the manager for a later pick.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back)
            {
                App.BackgroudManger.ImageSelected -= OnImageSelected;
            }
            base.OnNavigatedFrom(e);
        }

        void OnImageSelected(object s, ImageSelectEventArgs e)
        {
            (s as ISelectImage).ImageSelected -= OnImageSelected;
            BitmapImage image = new BitmapImage();
            // GetImage disposes the stream once the event returns, so the image must take its
            // source from the stream inside this handler.
            image.SetSource(e.Stream);
            BackgroundImage.Source = image;
            Show();
            isSave = e.IsSave;
            UpDateBar(true);
        }



        /// <summary>
        /// Does nothing when there is no ApplicationBar. When isbutton is false it adds a text-only
        /// menu item and ignores the icon path.
        /// </summary>
        private void AddBarItem(bool isbutton, string text, string uri, EventHandler handler)
        {
            if (ApplicationBar != null)
            {
                if (isbutton)
                {
                    ApplicationBarIconButton button = new ApplicationBarIconButton();
                    button.Text = text;
                    button.IconUri = new Uri(uri, UriKind.RelativeOrAbsolute);
                    button.Click += handler;
                    ApplicationBar.Buttons.Add(button);
                }
                else
                {

                    ApplicationBarMenuItem menu = new ApplicationBarMenuItem();
                    menu.Text = text;
                    menu.Click += handler;
                    ApplicationBar.MenuItems.Add(menu);
                }


            }

        }



        #region ISelectImage 成员


        private void Show()
        {
            // "Opened" and "Closed" must exist as visual states on this page.
            VisualStateManager.GoToState(this, "Opened", true);
        }

        private void Close()
        {
            VisualStateManager.GoToState(this, "Closed", true);
        }

        public event EventHandler<ImageSelectEventArgs> ImageSelected;

        public void GetImage()
        {
            // Needs a selected item. It is called only from the SelectionChanged branch, which
            // checks SelectedIndex first.
            StreamResourceInfo info = Application.GetResourceStream(new Uri(imageList.SelectedItem.ToString(), UriKind.RelativeOrAbsolute));
            if (ImageSelected != null)
            {
                // Bundled images always report IsSave as true.
                ImageSelected(this, new ImageSelectEventArgs() { Stream = info.Stream, IsSave = true});
            }
            info.Stream.Dispose();
        }



        #endregion
    }
}
