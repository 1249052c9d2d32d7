/*
 * Keeps a stack of popups over a page. Building a PopCore with a page opens a transparent
 * full-screen host popup whose grid catches taps and hooks the page's back key; the static
 * ShowPopup opens a popup and pushes it. A back press or a tap on the host closes the top popup,
 * and once the stack is empty the host closes and the handlers detach. PopupStack and HostPopup
 * are static, so every caller works on the stack of the most recently built page instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace Recommend.Controls.NewPopup
{
    public class PopCore
    {
        private PhoneApplicationPage _PhonePage;
        public static Stack<Popup> PopupStack;
        public Grid HostGrid;
        private static Popup HostPopup { get; set; }

        public PopCore(PhoneApplicationPage phonePage)
        {
            _PhonePage = phonePage;
            _PhonePage.BackKeyPress -= PhonePageBackPress;
            _PhonePage.BackKeyPress += PhonePageBackPress;
            ShowHost();
        }

        /// <summary>
        /// Sets up nothing: no page, host grid or handlers.
        /// </summary>
        public PopCore()
        {
        }

        /// <summary>
        /// Example with two popups open: the first back press closes the top one, the second closes
        /// the other and the host and detaches both handlers, and only the third navigates back.
        /// </summary>
        private void PhonePageBackPress(object sender, CancelEventArgs e)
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
                // Cancelling keeps the page from navigating back while a popup was closed.
                e.Cancel = true;
                return;
            }
            HostGrid.MouseLeftButtonUp -= HostGrid_MouseLeftButtonUp;
            _PhonePage.BackKeyPress -= PhonePageBackPress;
        }

        /// <summary>
        /// VerticalX sets the vertical offset and HorizontalY the horizontal one; the host popup is
        /// not reopened here.
        /// </summary>
        public static void ShowPopup(FrameworkElement UI, int VerticalX, int HorizontalY)
        {
            Popup popup = new Popup
            {
                VerticalOffset = VerticalX,
                HorizontalOffset = HorizontalY,
                Child = UI,
                IsOpen = true
            };
            PopupStack.Push(popup);
        }

        /// <summary>
        /// A transparent brush, unlike no brush, makes the 480 x 800 grid hit-testable, so taps
        /// outside the popups reach it.
        /// </summary>
        private void ShowHost()
        {
            HostGrid = new Grid
            {
                Height = 800,
                Width = 480,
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
        /// Works like the back handler, except that the grid's own tap handler stays attached when
        /// the last popup closes.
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
        /// Closes every popup without popping it, so the stack keeps its count; does nothing when
        /// the stack is empty.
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

        /// <summary>
        /// Closes and pops the top popup, doing nothing on an empty stack; no handler is detached
        /// here.
        /// </summary>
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
