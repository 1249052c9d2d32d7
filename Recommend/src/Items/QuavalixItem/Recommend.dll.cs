#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Polenter.Serialization;

namespace Recommend.Items.QuavalixItem
{
    // Recommend.Items.QuavalixItem.RatingItem
    public partial class RatingItem : System.Windows.Controls.UserControl
    {
        private System.IO.IsolatedStorage.IsolatedStorageSettings settings = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;

        public System.Action ColsedPopUp { get; set; }

        public RatingItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks "RatingApp" as rated before opening the Marketplace review page.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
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
            new MarketplaceReviewTask().Show();
        }

        /// <summary>
        /// Checking the box also marks the app as rated, then closes the popup through ColsedPopUp
        /// if one is set.
        /// </summary>
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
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
            if (ColsedPopUp != null)
            {
                ColsedPopUp();
            }
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ColsedPopUp != null)
            {
                ColsedPopUp();
            }
        }
    }

    // Recommend.Items.QuavalixItem.IntroduceItem
    public partial class IntroduceItem : System.Windows.Controls.UserControl
    {
        public System.Action ColsedPopUp { get; set; }

        public IntroduceItem()
        {
            InitializeComponent();
            // Moves to "VisualState" with transitions once the control is in the tree, since the
            // state change needs the loaded template.
            this.Loaded += (s, e) =>
            {
                VisualStateManager.GoToState(this, "VisualState", true);
            };
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ColsedPopUp != null)
            {
                ColsedPopUp();
            }
        }
    }
}

namespace Recommend.Core.Mangers
{
    // Recommend.Core.Mangers.Top20Cache<T>
    public class Top20Cache<T>
    {
        public T cacheList;
        private object objet = new object();
        public static System.IO.IsolatedStorage.IsolatedStorageSettings _settings = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;

        public static void SaveToIso(AppItemInfoList cacheList, Recommend.Data.AppItemInfo app)
        {
            // Skips the write when the first cached item already has the given app's AppID. With a
            // non-null app, the list must not be empty, because index 0 is read.
            if (app != null && cacheList[0].AppID == app.AppID)
            {
                return;
            }
            MemoryStream stream = new MemoryStream();
            SharpSerializer serializer = new SharpSerializer(true);
            List<Recommend.Data.AppItemInfo> list = new List<Recommend.Data.AppItemInfo>();
            // Exactly the first six entries are written, so the list must hold at least six items
            // or the indexer throws.
            for (int i = 0; i < 6; i++)
            {
                list.Add(cacheList[i]);
            }
            serializer.Serialize(list.ToList(), stream);
            Debug.WriteLine(cacheList.Count);
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // Any existing "top20" file is deleted, so the new file holds only this serialization.
            if (store.FileExists("top20"))
            {
                store.DeleteFile("top20");
            }
            using (IsolatedStorageFileStream file = store.CreateFile("top20"))
            {
                file.Write(stream.ToArray(), 0, (int)stream.Length);
            }
        }

        public static System.Collections.Generic.List<Recommend.Data.AppItemInfo> GetDataFromIso()
        {
            SharpSerializer serializer = new SharpSerializer(true);
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // OpenOrCreate leaves an empty file when none exists, so the length check below
            // returns null rather than throwing on a missing file.
            using (IsolatedStorageFileStream file = store.OpenFile("top20", FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                Debug.WriteLine(file.Length);
                if (file.Length != 0L)
                {
                    List<Recommend.Data.AppItemInfo> list = serializer.Deserialize(file) as List<Recommend.Data.AppItemInfo>;
                    return list;
                }
                return null;
            }
        }

        /// <summary>
        /// Writes the list into ApplicationSettings under cacheName at once, replacing any earlier
        /// value.
        /// </summary>
        public Top20Cache(T applist, string cacheName)
        {
            lock (objet)
            {
                cacheList = applist;
                if (_settings.Contains(cacheName))
                {
                    _settings[cacheName] = cacheList;
                    _settings.Save();
                }
                else
                {
                    _settings.Add(cacheName, cacheList);
                    _settings.Save();
                }
            }
        }

        /// <summary>
        /// Returns null when the key is missing or holds a value of another type.
        /// </summary>
        public static AppItemInfoList GetTop20Cache(string cacheName)
        {
            if (_settings.Contains(cacheName))
            {
                return _settings[cacheName] as AppItemInfoList;
            }
            return null;
        }

        public static System.Collections.ObjectModel.ObservableCollection<Recommend.Data.QuavaLixItemInfo> GetQuavalixCommentCache(string cacheName)
        {
            if (_settings.Contains(cacheName))
            {
                return _settings[cacheName] as ObservableCollection<Recommend.Data.QuavaLixItemInfo>;
            }
            return null;
        }

        public static System.Collections.ObjectModel.ObservableCollection<Recommend.Data.QuavaLixSubjectItem> GetSQuavalixSubjectCache(string cacheName)
        {
            if (_settings.Contains(cacheName))
            {
                return _settings[cacheName] as ObservableCollection<Recommend.Data.QuavaLixSubjectItem>;
            }
            return null;
        }

        public static T GetCache(string cacheNmae, T cacheList)
        {
            return default(T);
        }
    }
}

namespace Recommend.Controls.NewPopup
{
    // Recommend.Controls.NewPopup.PopCore
    public class PopCore
    {
        private Microsoft.Phone.Controls.PhoneApplicationPage _PhonePage;
        public static System.Collections.Generic.Stack<System.Windows.Controls.Primitives.Popup> PopupStack;
        public System.Windows.Controls.Grid HostGrid;
        private static System.Windows.Controls.Primitives.Popup HostPopup { get; set; }

        public PopCore(Microsoft.Phone.Controls.PhoneApplicationPage phonePage)
        {
            _PhonePage = phonePage;
            // Removing before adding keeps the handler from being attached twice to the same page.
            _PhonePage.BackKeyPress -= PhonePageBackPress;
            _PhonePage.BackKeyPress += PhonePageBackPress;
            ShowHost();
        }

        public PopCore()
        {
        }

        /// <summary>
        /// Back closes the topmost popup and cancels the page's back navigation. Once the last
        /// popup closes, the host is closed and both handlers are detached. With no popups, back is
        /// not cancelled and the page handles it as usual.
        /// </summary>
        private void PhonePageBackPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (PopupStack.Count != 0)
            {
                Popup popup = PopupStack.Pop();
                if (popup != null)
                {
                    popup.IsOpen = false;
                }
                if (PopupStack.Count == 0)
                {
                    HostPopup.IsOpen = false;
                    HostGrid.MouseLeftButtonUp -= HostGrid_MouseLeftButtonUp;
                    _PhonePage.BackKeyPress -= PhonePageBackPress;
                }
                e.Cancel = true;
                return;
            }
            HostGrid.MouseLeftButtonUp -= HostGrid_MouseLeftButtonUp;
            _PhonePage.BackKeyPress -= PhonePageBackPress;
        }

        public static void ShowPopup(System.Windows.FrameworkElement UI, int VerticalX, int HorizontalY)
        {
            // VerticalX sets VerticalOffset and HorizontalY sets HorizontalOffset.
            Popup popup = new Popup
            {
                VerticalOffset = VerticalX,
                HorizontalOffset = HorizontalY,
                Child = UI,
                IsOpen = true
            };
            PopupStack.Push(popup);
        }

        private void ShowHost()
        {
            // This 480x800 grid covers the screen under the popups, so a tap outside them reaches
            // HostGrid_MouseLeftButtonUp. A Transparent brush is hit-testable where a null
            // background would not be.
            HostGrid = new Grid
            {
                Height = 800d,
                Width = 480d,
                Background = new SolidColorBrush(Colors.Transparent)
            };
            HostGrid.MouseLeftButtonUp += HostGrid_MouseLeftButtonUp;
            HostPopup = new Popup
            {
                Child = HostGrid,
                IsOpen = true
            };
            // PopupStack and HostPopup are static and are replaced every time a PopCore is built
            // with a page. ShowPopup and RemoveCurrentPop need that to have happened first, or the
            // stack is null.
            PopupStack = new Stack<Popup>();
        }

        /// <summary>
        /// A tap on the host closes only the topmost popup, like one back press.
        /// </summary>
        private void HostGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PopupStack.Count != 0)
            {
                Popup popup = PopupStack.Pop();
                if (popup != null)
                {
                    popup.IsOpen = false;
                }
                if (PopupStack.Count == 0)
                {
                    HostPopup.IsOpen = false;
                    _PhonePage.BackKeyPress -= PhonePageBackPress;
                }
                return;
            }
            HostGrid.MouseLeftButtonUp -= HostGrid_MouseLeftButtonUp;
            _PhonePage.BackKeyPress -= PhonePageBackPress;
        }

        /// <summary>
        /// Closes every popup on the stack and the host, then detaches the handlers. It does
        /// nothing when the stack is empty.
        /// </summary>
        public void RemoveAllPopup()
        {
            if (PopupStack.Count != 0)
            {
                foreach (Popup popup in PopupStack)
                {
                    popup.IsOpen = false;
                }
                HostPopup.IsOpen = false;
                HostGrid.MouseLeftButtonUp -= HostGrid_MouseLeftButtonUp;
                _PhonePage.BackKeyPress -= PhonePageBackPress;
            }
        }

        public static void RemoveCurrentPop()
        {
            if (PopupStack.Count != 0)
            {
                Popup popup = PopupStack.Pop();
                if (popup != null)
                {
                    popup.IsOpen = false;
                }
                // With the last popup gone the host closes too; the page's back handler then finds
                // the stack empty, detaches itself and lets the back press through.
                if (PopupStack.Count == 0)
                {
                    HostPopup.IsOpen = false;
                }
            }
        }
    }
}

namespace Recommend.Converter
{
    // Recommend.Converter.QuavaLixDianPingConvert
    public class QuavaLixDianPingConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or empty strings collapse the element, and any other string shows it. A
            // non-string value makes the cast throw.
            if ((string)value == "" || (string)value == null)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public QuavaLixDianPingConvert()
        {
        }
    }
}

namespace Recommend.Controls
{
    // Recommend.Controls.CustomBarButton
    public class CustomBarButton : Microsoft.Phone.Shell.ApplicationBarIconButton
    {
        private ICommand _command;

        public System.Windows.Input.ICommand Command
        {
            get
            {
                return _command;
            }
            set
            {
                // Unhooking the old command keeps it from updating this button after being
                // replaced.
                if (_command != null)
                {
                    _command.CanExecuteChanged -= _command_CanExecuteChanged;
                }
                _command = value;
                if (_command != null)
                {
                    _command.CanExecuteChanged += _command_CanExecuteChanged;
                }
            }
        }

        /// <summary>
        /// IsEnabled follows CanExecute for the current CommandParameter whenever the command
        /// raises CanExecuteChanged.
        /// </summary>
        private void _command_CanExecuteChanged(object sender, System.EventArgs e)
        {
            IsEnabled = _command.CanExecute(CommandParameter);
        }

        public object CommandParameter { get; set; }

        public CustomBarButton()
        {
            Click += CustomBarButton_Click;
        }

        private void CustomBarButton_Click(object sender, System.EventArgs e)
        {
            if (Command != null)
            {
                if (!Command.CanExecute(CommandParameter))
                {
                    IsEnabled = false;
                    return;
                }
                Command.Execute(CommandParameter);
            }
        }
    }

    // Recommend.Controls.FlowControl
    public class FlowControl : System.Windows.Controls.ContentControl
    {
        private System.Windows.Media.PlaneProjection _3D;
        private bool _isDown;

        private System.Windows.Point Center
        {
            get
            {
                return new Point(ActualWidth / 2d, ActualHeight / 2d);
            }
        }

        public double MaxRotationX { get; set; }
        public double MaxRotationY { get; set; }

        public FlowControl()
        {
            DefaultStyleKey = typeof(FlowControl);
            _3D = new PlaneProjection();
            Projection = _3D;
            _3D.CenterOfRotationX = 0.5;
            _3D.CenterOfRotationY = 0.5;
            MaxRotationX = 15d;
            MaxRotationY = 15d;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            _isDown = true;
            // Capture keeps move and up events arriving after the finger leaves the control.
            CaptureMouse();
            SetPlane(e.GetPosition(this));
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            if (_isDown)
            {
                SetPlane(e.GetPosition(this));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            _isDown = false;
            _3D.RotationX = 0d;
            _3D.RotationY = 0d;
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Leaving resets the tilt the same way as releasing.
        /// </summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            ReleaseMouseCapture();
            _isDown = false;
            _3D.RotationX = 0d;
            _3D.RotationY = 0d;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// The offset from the centre is clamped to the half size, so each rotation stays within
        /// plus or minus its maximum. For a 200x100 control, a press at (150,25) gives an offset of
        /// (50,-25), so RotationX = 15*50/100 = 7.5 and RotationY = 15*-25/50 = -7.5.
        /// </summary>
        private void SetPlane(System.Windows.Point p)
        {
            // A zero-sized control is skipped, which keeps the divisions below from using a zero
            // half size.
            if (Center.X != 0d && Center.Y != 0d)
            {
                Point offset = new Point(p.X - Center.X, p.Y - Center.Y);
                if (Math.Abs(offset.X) > Center.X)
                {
                    offset.X = offset.X > 0d ? Center.X : -Center.X;
                }
                if (Math.Abs(offset.Y) > Center.Y)
                {
                    offset.Y = offset.Y > 0d ? Center.Y : -Center.Y;
                }
                _3D.RotationX = MaxRotationX * offset.X / Center.X;
                _3D.RotationY = MaxRotationY * offset.Y / Center.Y;
            }
        }
    }
}

namespace Recommend
{
    // Recommend.VisualHelpercs
    public static class VisualHelpercs
    {
        /// <summary>
        /// Depth-first search that returns the first descendant of type T in pre-order, checking
        /// each child before its subtree, or null if there is none.
        /// </summary>
        public static T GetTemplateElement<T>(this System.Windows.DependencyObject ui) where T : System.Windows.DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(ui); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(ui, i);
                if (child is T)
                {
                    return child as T;
                }
                T found = GetTemplateElement<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Returns null when no group has the given name.
        /// </summary>
        public static System.Windows.VisualStateGroup GetVisualStateGroup(this System.Windows.FrameworkElement ui, string name)
        {
            IList groups = VisualStateManager.GetVisualStateGroups(ui);
            foreach (object item in groups)
            {
                VisualStateGroup group = item as VisualStateGroup;
                if (group.Name == name)
                {
                    return group;
                }
            }
            return null;
        }
    }

    // Recommend.SystemTrayHelper
    public static class SystemTrayHelper
    {
        public static void ShowText(System.Windows.UIElement ui, string text, System.TimeSpan span)
        {
            SystemTray.ProgressIndicator = new ProgressIndicator
            {
                Text = text,
                IsVisible = true
            };
            // The status bar is shown at half opacity and hidden after span. The timer stops on
            // its first tick, so it hides only once. Each call replaces the current
            // ProgressIndicator.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = span;
            SystemTray.SetIsVisible(ui, true);
            SystemTray.SetOpacity(ui, 0.5);
            timer.Tick += (s, e) =>
            {
                SystemTray.SetIsVisible(ui, false);
                timer.Stop();
            };
            timer.Start();
        }
    }
}

namespace Recommend.Core
{
    // Recommend.Core.ColorHelper
    public class ColorHelper
    {
        /// <summary>
        /// Bits 11-15 go to red, 5-10 to green and 0-4 to blue, each scaled to 0-255. For 0xF800
        /// this gives (255, 255, 0, 0).
        /// </summary>
        public static System.Windows.Media.Color Color16To32(ushort color)
        {
            byte red = (byte)((color >> 11 & 31) * 255 / 31);
            byte green = (byte)((color >> 5 & 63) * 255 / 63);
            byte blue = (byte)((color & 31) * 255 / 31);
            return Color.FromArgb(255, red, green, blue);
        }

        public ColorHelper()
        {
        }
    }
}

namespace Recommend.Pages
{
    // Recommend.Pages.QuavaLixDianPing
    public partial class QuavaLixDianPing : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        private Recommend.Controls.NewPopup.PopCore pop;

        public QuavaLixDianPing()
        {
            InitializeComponent();
            Loaded += QuavaLixDianPing_Loaded;
        }

        private void QuavaLixDianPing_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Navigation.NavigationMessage message = System.Windows.Navigation.CustomNavigateService.Current.GetMessage();
            Recommend.Core.AppInfoManager manager = new Recommend.Core.AppInfoManager();
            // The navigation message must carry a QuavaLixItemInfo under "item".
            manager.GetQuavaLixComment(new Action<Recommend.Core.CallBackArgs<Recommend.Data.QuavaLixItemInfo>>(OnQuavaLixCommentLoaded), message.Params["item"] as Recommend.Data.QuavaLixItemInfo);
            // Detaching makes the comment load only on the first Loaded, even though Loaded can
            // fire again when the page re-enters the tree.
            Loaded -= QuavaLixDianPing_Loaded;
        }

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Marking the tap handled stops it from bubbling further.
            e.Handled = true;
            // Hit-tests rickText at the tap point. Every Image found there starts its own
            // navigation to the full-screen viewer with that image.
            IEnumerable<UIElement> elements = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(grid), rickText);
            foreach (UIElement element in elements)
            {
                if (element is Image)
                {
                    Image image = element as Image;
                    System.Windows.Navigation.NavigationMessage message = new System.Windows.Navigation.NavigationMessage();
                    message.TargetUri = new Uri("/Pages/ExplorerImage.xaml", UriKind.Relative);
                    message.Params["image"] = image;
                    System.Windows.Navigation.CustomNavigateService.Current.Navigate(message);
                }
            }
        }
    }
}
