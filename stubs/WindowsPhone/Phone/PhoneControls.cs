// Plain stand-in for the phone's controls (Microsoft.Phone.Controls, Microsoft.Phone.Shell application bar) and
// for the phone toolkit's gesture service and progress bar, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; } = SupportedPageOrientation.Portrait;
        public PageOrientation Orientation { get; set; } = PageOrientation.PortraitUp;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnBackKeyPress(CancelEventArgs e) => BackKeyPress?.Invoke(this, e);

        internal void RaiseBackKeyPress(CancelEventArgs e) => OnBackKeyPress(e);
    }

    public class PhoneApplicationFrame : Frame
    {
        /// <summary>
        /// The phone's back key: the page's OnBackKeyPress first; unless cancelled, goes back. False when there is
        /// nothing to go back to (the host then closes the app).
        /// </summary>
        public bool HandleBackKey()
        {
            var args = new CancelEventArgs();
            (Content as PhoneApplicationPage)?.RaiseBackKeyPress(args);
            if (args.Cancel) return true;
            if (!CanGoBack) return false;
            GoBack();
            return true;
        }
    }

    /// <summary>What pivot and panorama share: items shown in header/content containers and a selected item.</summary>
    public abstract class HeaderedItemsSelector<TItem> : ItemsControl where TItem : ContentControl, IHeadered, new()
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(HeaderedItemsSelector<TItem>), null);
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(HeaderedItemsSelector<TItem>), null);
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }
        public int SelectedIndex { get { return _selectedIndex; } set { Select(value); } }
        public object SelectedItem { get { return _selectedItem; } set { SelectItem(value); } }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        internal override bool AutoSelectFirst => true;
        internal override FrameworkElement NewContainer() => new TItem();
        internal override void RaiseSelectionChanged(SelectionChangedEventArgs e) => SelectionChanged?.Invoke(this, e);

        internal override void PrepareContainer(FrameworkElement container, object item)
            => ((IHeadered)container).Header = HeaderTemplate != null ? HeaderTemplate.LoadContent() : item;
    }

    public interface IHeadered
    {
        object Header { get; set; }
    }

    public class Pivot : HeaderedItemsSelector<PivotItem> { }

    public class PivotItem : ContentControl, IHeadered
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Reg<PivotItem>("Header", typeof(object));
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    /// <summary>
    /// SelectedIndex and SelectedItem can be set here through the shared base; the SDK's Panorama
    /// exposes them read-only, and they change only through the user's pans or DefaultItem.
    /// </summary>
    public class Panorama : HeaderedItemsSelector<PanoramaItem>
    {
    }

    public class PanoramaItem : ContentControl, IHeadered
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Reg<PanoramaItem>("Header", typeof(object));
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    /// <summary>The toolkit's progress bar.</summary>
    public class PerformanceProgressBar : ProgressBar { }

    /// <summary>The toolkit's gesture events; the host raises them through WindowsPhone.Input.</summary>
    public static class GestureService
    {
        public static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            var listener = (GestureListener)obj.GetValue(GestureListenerProperty);
            if (listener == null) obj.SetValue(GestureListenerProperty, listener = new GestureListener());
            return listener;
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value) => obj.SetValue(GestureListenerProperty, value);

        internal static GestureListener Find(DependencyObject obj) => (GestureListener)obj.GetValue(GestureListenerProperty);
    }

    public class GestureListener : DependencyObject
    {
        /// <summary>
        /// Only these five events exist here; the toolkit's listener also raises DoubleTap, Hold,
        /// Flick, DragStarted, DragCompleted, GestureBegin and GestureCompleted.
        /// </summary>
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchGestureEventArgs> PinchCompleted;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;

        internal bool HasTap => Tap != null;
        internal bool HasPinch => PinchStarted != null || PinchDelta != null || PinchCompleted != null;
        internal bool HasDrag => DragDelta != null;
        internal void RaiseTap(object sender, GestureEventArgs e) => Tap?.Invoke(sender, e);

        /// <summary>
        /// A pinch comes as one burst here: PinchStarted, then a single PinchDelta and
        /// PinchCompleted sharing one DistanceRatio; the toolkit sends a stream of PinchDelta
        /// events while the fingers move.
        /// </summary>
        internal void RaisePinch(object sender, double ratio)
        {
            PinchStarted?.Invoke(sender, new PinchStartedGestureEventArgs { OriginalSource = sender });
            PinchDelta?.Invoke(sender, new PinchGestureEventArgs { DistanceRatio = ratio, OriginalSource = sender });
            PinchCompleted?.Invoke(sender, new PinchGestureEventArgs { DistanceRatio = ratio, OriginalSource = sender });
        }

        internal void RaiseDrag(object sender, double dx, double dy)
            => DragDelta?.Invoke(sender, new DragDeltaGestureEventArgs { HorizontalChange = dx, VerticalChange = dy, OriginalSource = sender });
    }

    public class GestureEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public object OriginalSource { get; internal set; }
        /// <summary>No touch positions: the point is (0,0).</summary>
        public Point GetPosition(UIElement relativeTo) => new Point(0, 0);
    }

    public class PinchStartedGestureEventArgs : GestureEventArgs { }

    public class PinchGestureEventArgs : GestureEventArgs
    {
        public double DistanceRatio { get; internal set; }
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double VerticalChange { get; internal set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBarMenuItem
    {
        bool IsEnabled { get; set; }
        string Text { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        double Opacity { get; set; }
        bool IsMenuEnabled { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public double Opacity { get; set; } = 1;
        public bool IsMenuEnabled { get; set; } = true;
        /// <summary>
        /// Buttons accepts any number and kind of object here; on the phone the bar holds at most
        /// four icon buttons, and adding more throws.
        /// </summary>
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public bool IsEnabled { get; set; } = true;
        public string Text { get; set; }
        public event EventHandler Click;
        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : IApplicationBarIconButton
    {
        public bool IsEnabled { get; set; } = true;
        public string Text { get; set; }
        public Uri IconUri { get; set; }
        public event EventHandler Click;
        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }
}
