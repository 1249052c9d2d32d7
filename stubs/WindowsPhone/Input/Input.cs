// Plain stand-in for the phone's Silverlight runtime (input events) and the host's way to give input to the app,
// written for this project.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows.Input
{
    public enum Key { None = 0, Back = 1, Tab = 2, Enter = 3, Escape = 8, Space = 9, Unknown = 255 }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        /// <summary>No touch positions: the point is (0,0).</summary>
        public Point GetPosition(UIElement relativeTo) => new Point(0, 0);
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
        public int ClickCount => 1;
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }
        public int PlatformKeyCode { get; internal set; }
        public bool Handled { get; set; }
    }

    /// <summary>The control that last took the focus (Control.Focus).</summary>
    public static class FocusManager
    {
        internal static object Focused;
        public static object GetFocusedElement() => Focused;
    }

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public Point GetPosition(UIElement relativeTo) => new Point(0, 0);
    }
}

namespace WindowsPhone
{
    using System.Windows.Input;

    /// <summary>The host's touches, keys and app-bar presses, raised as the phone would.</summary>
    public static class Input
    {
        /// <summary>The element the last tap touched (VisualTreeHelper.FindElementsInHostCoordinates answers with it).</summary>
        public static UIElement Touched { get; private set; }

        internal static void Reset() => Touched = null;

        static bool Disabled(UIElement e)
        {
            for (; e != null; e = e._parent)
                if (e is Control control && !control.IsEnabled) return true;
            return false;
        }

        /// <summary>
        /// Taps the element: a button (the element or its nearest button ancestor) is clicked, a toggle button
        /// toggles first. Otherwise the nearest Tap handler (gesture listener or UIElement.Tap) and the nearest
        /// MouseLeftButtonUp handler run, and an item container of a list selects its item. False when nothing
        /// handled the tap (or the element is disabled).
        /// </summary>
        public static bool Tap(UIElement e)
        {
            if (e == null) throw new ArgumentNullException(nameof(e));
            Touched = e;
            if (Disabled(e)) return false;
            for (var x = e; x != null; x = x._parent)
                if (x is ButtonBase button)
                {
                    button.PerformClick();
                    return true;
                }
            bool handled = false;
            for (var x = e; x != null; x = x._parent)
            {
                var listener = GestureService.Find(x);
                if (listener != null && listener.HasTap)
                {
                    listener.RaiseTap(x, new Microsoft.Phone.Controls.GestureEventArgs { OriginalSource = e });
                    handled = true;
                    break;
                }
                if (x.HasTapHandler)
                {
                    x.RaiseTap(new System.Windows.Input.GestureEventArgs { OriginalSource = e });
                    handled = true;
                    break;
                }
            }
            var mouse = new MouseButtonEventArgs { OriginalSource = e };
            for (var x = e; x != null && !mouse.Handled; x = x._parent)
            {
                bool had = x.HasMouseUpHandler;
                x.DoMouseDown(mouse);
                x.DoMouseUp(mouse);
                if (had) { handled = true; break; }
            }
            for (var x = e; x != null; x = x._parent)
                if (x._itemsOwner is Selector selector)
                {
                    selector.SelectedIndex = selector._containers.IndexOf(x);
                    return true;
                }
            return handled;
        }

        /// <summary>Types text into a text box or auto-complete box (TextChanged follows).</summary>
        public static void Type(UIElement e, string text)
        {
            if (e is TextBox box) box.Text = text;
            else if (e is AutoCompleteBox auto) auto.Text = text;
            else throw new InvalidOperationException("Only a text box takes typed text.");
        }

        /// <summary>Raises KeyUp on the element.</summary>
        public static void Key(UIElement e, Key key) => e.RaiseKeyUp(new KeyEventArgs { Key = key, OriginalSource = e });

        /// <summary>Selects an item of a list, pivot, panorama or an auto-complete box's suggestions.</summary>
        public static void Select(UIElement selector, int index)
        {
            if (selector is ItemsControl items) items.Select(index);
            else if (selector is AutoCompleteBox auto) auto.PickIndex(index);
            else throw new InvalidOperationException("Only a list, pivot, panorama or auto-complete box selects.");
        }

        /// <summary>
        /// Scrolls the element's ScrollViewer (itself or in its template) to the end, through the ScrollStates
        /// "Scrolling" and "NotScrolling". False when there is none.
        /// </summary>
        public static bool Scroll(UIElement e)
        {
            var viewer = e as ScrollViewer ?? Descendants(e).OfType<ScrollViewer>().FirstOrDefault();
            if (viewer == null) return false;
            VisualStateManager.GoToState(viewer, "Scrolling", true);
            viewer.ScrollToVerticalOffset(viewer.ExtentHeight - viewer.ViewportHeight);
            VisualStateManager.GoToState(viewer, "NotScrolling", true);
            return true;
        }

        static System.Collections.Generic.IEnumerable<UIElement> Descendants(UIElement e)
        {
            foreach (var child in e.VisualChildren.ToList())
            {
                yield return child;
                foreach (var below in Descendants(child)) yield return below;
            }
        }

        static GestureListener Listener(UIElement e, Func<GestureListener, bool> has, out UIElement owner)
        {
            for (owner = e; owner != null; owner = owner._parent)
            {
                var listener = GestureService.Find(owner);
                if (listener != null && has(listener)) return listener;
            }
            return null;
        }

        /// <summary>PinchStarted, PinchDelta (DistanceRatio = ratio) and PinchCompleted on the nearest gesture listener.</summary>
        public static void Pinch(UIElement e, double ratio)
        {
            UIElement owner;
            Listener(e, l => l.HasPinch, out owner)?.RaisePinch(owner, ratio);
        }

        /// <summary>DragStarted, DragDelta and DragCompleted on the nearest gesture listener.</summary>
        public static void Drag(UIElement e, double dx, double dy)
        {
            UIElement owner;
            Listener(e, l => l.HasDrag, out owner)?.RaiseDrag(owner, dx, dy);
        }

        /// <summary>Presses the page's enabled app-bar button or menu item with that text.</summary>
        public static bool AppBar(PhoneApplicationPage page, string text)
        {
            var bar = page?.ApplicationBar;
            if (bar == null) return false;
            foreach (var item in bar.Buttons.Cast<object>().Concat(bar.MenuItems.Cast<object>()))
            {
                if (item is ApplicationBarIconButton button && button.Text == text && button.IsEnabled) { button.PerformClick(); return true; }
                if (item is ApplicationBarMenuItem menu && menu.Text == text && menu.IsEnabled) { menu.PerformClick(); return true; }
            }
            return false;
        }
    }
}
