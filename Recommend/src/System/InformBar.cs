/*
 * Shows a one-line or toast-style notification bar in a Popup that slides in and out over the
 * page. InformBar keeps one Popup and an open flag. Its Show methods call the PopupHelper.Show
 * extension, which records the chosen EffectType and runs that state's OnBeforeOpened to build the
 * content and set start offsets, then OnOpened to open the popup and animate it into place.
 * Closing runs OnClosed for the last type shown: it animates the bar out and then sets IsOpen
 * false. The Popup's Closed event clears the open flag, and requests made while a bar is open wait
 * for that event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;

namespace System
{
    //InformBar Start
    public abstract class InformBarState //状态基类
    {
        /// <summary>
        /// 预打开状态设置
        /// </summary>
        public abstract void OnBeforeOpened(FrameworkElement ui, object[] param);
        /// <summary>
        /// 开始打开状态
        /// </summary>
        public abstract void OnOpened(FrameworkElement ui);
        /// <summary>
        /// 开始关闭状态
        /// </summary>
        public abstract void OnClosed(FrameworkElement ui);
    }

    /// <summary>
    /// Only builds the content; its open and close throw, so it serves as a base, and every state
    /// registered in PopupHelper overrides both.
    /// </summary>
    public class BasicState : InformBarState
    {
        public override void OnBeforeOpened(FrameworkElement ui, object[] param)
        {
            // Replaces the Popup's whole Child with an accent-coloured grid holding param[0] as
            // centred white text, so param needs at least one element.
            Popup InformBar = ui as Popup;
            Grid contentPane = new Grid()
            {
                Background = Application.Current.Resources["PhoneAccentBrush"] as Brush
            };
            contentPane.Children.Add(new TextBlock { Text = param[0].ToString(), FontSize = 25, Foreground = new SolidColorBrush(Colors.White), TextAlignment = TextAlignment.Center });
            InformBar.Child = contentPane;
            contentPane.Width = Application.Current.Host.Content.ActualWidth;         
        }

        public override void OnOpened(FrameworkElement ui)
        {
            throw new NotSupportedException();
        }

        public override void OnClosed(FrameworkElement ui)
        {
            throw new NotSupportedException();
        }
    }
    //从顶部动入动出的状态
    public class TopToBottomState : BasicState
    {
        public override void OnBeforeOpened(FrameworkElement ui, object[] param)
        {
            base.OnBeforeOpened(ui, param);
            Popup InformBar = ui as Popup;
            // Starts 30 above the top edge; OnOpened slides it to (0,0) and OnClosed slides it
            // back to -30.
            InformBar.VerticalOffset = -30;
            InformBar.HorizontalOffset = 0;
        }
        public override void OnOpened(FrameworkElement ui)
        {
            Popup InformBar = ui as Popup;
            InformBar.IsOpen = true;
            PopupHelper.MoveTo(InformBar, new Point(0, 0));
        }
        public override void OnClosed(FrameworkElement ui)
        {
            Popup popup = ui as Popup;
            PopupHelper.MoveTo(popup, new Point(0, -30), () => { popup.IsOpen = false; });
        }
    }

    //从左边移入移出的状态
    public class LeftToRightState : BasicState
    {
        public override void OnBeforeOpened(FrameworkElement ui, object[] param)
        {
            base.OnBeforeOpened(ui, param);
            Popup InformBar = ui as Popup;
            // Starts one content width to the left; it opens to 0 and leaves back out to the left.
            InformBar.HorizontalOffset = -Application.Current.Host.Content.ActualWidth;
            InformBar.VerticalOffset = 0;
        }
        public override void OnOpened(FrameworkElement ui)
        {
            Popup InformBar = ui as Popup;
            InformBar.IsOpen = true;
            PopupHelper.MoveTo(InformBar, new Point(0, 0));
        }
        public override void OnClosed(FrameworkElement ui)
        {
            Popup popup = ui as Popup;
            PopupHelper.MoveTo(popup, new Point(-Application.Current.Host.Content.ActualWidth, 0), () => { popup.IsOpen = false; });
        }
    }

    //从左边移到右边的状态
    public class ToRightState : BasicState
    {
        public override void OnBeforeOpened(FrameworkElement ui, object[] param)
        {
            base.OnBeforeOpened(ui, param);
            Popup InformBar = ui as Popup;
            // Starts on the left like LeftToRightState, but opens with BackEase, which overshoots
            // slightly before settling, and leaves to the right.
            InformBar.HorizontalOffset = -Application.Current.Host.Content.ActualWidth;
            InformBar.VerticalOffset = 0;
        }
        public override void OnOpened(FrameworkElement ui)
        {
            Popup InformBar = ui as Popup;
            InformBar.IsOpen = true;
            PopupHelper.MoveTo(InformBar, new Point(0, 0), null, new BackEase());
        }
        public override void OnClosed(FrameworkElement ui)
        {
            Popup popup = ui as Popup;
            PopupHelper.MoveTo(popup, new Point(Application.Current.Host.Content.ActualWidth, 0), () => { popup.IsOpen = false; });
        }
    }


    //中间推出
    public class MiddleToRight : BasicState
    {
        public override void OnBeforeOpened(FrameworkElement ui, object[] param)
        {
            base.OnBeforeOpened(ui, param);
            Popup InformBar = ui as Popup;
            InformBar.HorizontalOffset = -Application.Current.Host.Content.ActualWidth;
            // The vertical start is half the content height, for example 400 on 800-high content.
            // Opening and closing keep that Y, so only the horizontal offset is animated.
            InformBar.VerticalOffset = Application.Current.Host.Content.ActualHeight / 2;
        }
        public override void OnOpened(FrameworkElement ui)
        {
            Popup InformBar = ui as Popup;
            InformBar.IsOpen = true;
            PopupHelper.MoveTo(InformBar, new Point(0, InformBar.VerticalOffset), null, new BackEase());
        }
        public override void OnClosed(FrameworkElement ui)
        {
            Popup popup = ui as Popup;
            PopupHelper.MoveTo(popup, new Point(Application.Current.Host.Content.ActualWidth, popup.VerticalOffset), () => { popup.IsOpen = false; });
        }
    }

    //Toast样式
    //标题和描述
    public class ToastState : InformBarState
    {
        /// <summary>
        /// Expects the title in param[0] and the text in param[1]. The popup and its InformBarUI
        /// child are fixed at 60 high and start one width to the left.
        /// </summary>
        public override void OnBeforeOpened(FrameworkElement ui, object[] param = null)
        {
            Popup pop = ui as Popup;
            pop.Height = 60;
            pop.Child = new InformBarUI()
            {
                Title = param[0].ToString(),
                Text = param[1].ToString(),
                Height = 60,
                Width = Application.Current.Host.Content.ActualWidth
            };
            pop.HorizontalOffset = -Application.Current.Host.Content.ActualWidth;
            pop.VerticalOffset = 0;
        }
        public override void OnOpened(FrameworkElement ui)
        {
            Popup pop = ui as Popup;
            pop.IsOpen = true;
            PopupHelper.MoveTo(pop, new Point(0, 0));
        }
        public override void OnClosed(FrameworkElement ui)
        {
            Popup pop = ui as Popup;
            PopupHelper.MoveTo(pop, new Point(Application.Current.Host.Content.ActualWidth, 0), () => { pop.IsOpen = false; });
        }
    }

    public static class InformBar
    {
        /// <summary>
        /// A single popup, created on first Init and reused for every bar.
        /// </summary>
        private static Popup _informbar;
        /// <summary>
        /// Set when a bar is shown and cleared only by the popup's Closed event, so a new bar
        /// cannot show until the close animation has finished.
        /// </summary>
        private static bool _isOpen = false;

        static InformBar()
        {
            IsCover = false;
        }

        /// <summary>
        /// When true, a request that arrives while a bar is open closes that bar at once instead of
        /// waiting; it resets to false after one use.
        /// </summary>
        public static bool IsCover { get; set; }

        public static void ShowText(string text, TimeSpan span,EffectType type=EffectType.Base)
        {
            Show(span, type, new object[] { text });
        }

        public static void ShowText(string text, EffectType type = EffectType.Base)
        {
            Show(type, new object[] { text });
        }

        public static void Toast(string title,string text, TimeSpan span)
        {
            Show(span, EffectType.Toast, new object[] { title,text });
        }

        /// <summary>
        /// Opens the bar and starts a one-shot timer of length span that closes it. While a bar is
        /// open, the request is queued on Closed so it runs again once the bar has gone.
        /// </summary>
        public static void Show(TimeSpan span, EffectType type, object[] param)
        {
            if (!_isOpen)
            {
                Init();
                _informbar.Show(type, param);
                _isOpen = true;
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = span;
                timer.Tick += (s, e) => { _informbar.Close(); timer.Stop(); };
                // A bar closed early (IsCover) stops its timer, so it cannot close the next bar.
                EventHandler stop = null;
                stop = delegate(object s, EventArgs e) { timer.Stop(); _informbar.Closed -= stop; };
                _informbar.Closed += stop;
                timer.Start();
            }
            else {
                EventHandler handler = null;
                // This works because _informbar_Closed, subscribed first in Init, has already
                // cleared _isOpen. When several requests are queued, all of them run on one
                // Closed: the first shows its bar, and the rest find _isOpen true and queue
                // themselves again.
                handler = delegate(object s, EventArgs e) { Show(span, type, param); _informbar.Closed -= handler; };
                _informbar.Closed += handler;

                if (IsCover)
                {
                    Close();
                    IsCover = false;
                }
            }
        }

        /// <summary>
        /// There is no timer, so the bar stays until Close is called; a request made while a bar is
        /// open is dropped, not queued.
        /// </summary>
        public static void Show(EffectType type, object[] param)
        {
            if (!_isOpen)
            {
                Init();
                _informbar.Show(type, param);               
                _isOpen = true;
            }
        }

        /// <summary>
        /// Must follow a Show, since _informbar is created only in Init.
        /// </summary>
        public static void Close()
        {
            if (_informbar.IsOpen)
            {
                _informbar.Close();               
            }
        }

        private static void _informbar_Closed(object sender, EventArgs e)
        {
            _isOpen = false;
        }

        /// <summary>
        /// Resets width, height and offsets on every show, and each state's OnBeforeOpened then
        /// sets its own start offsets. A NaN height lets the popup size to its content, though
        /// ToastState sets 60.
        /// </summary>
        private static void Init()
        {
            if (_informbar == null)
            {
                _informbar = new Popup();
                _informbar.Closed += new EventHandler(_informbar_Closed);
            }
            _informbar.HorizontalOffset = 0;
            _informbar.VerticalOffset = -30;
            _informbar.Width = Application.Current.Host.Content.ActualWidth;
            _informbar.Height = double.NaN;
        }
    }
    //Informba End

    //状态管理
    public enum EffectType
    {
        /// <summary>
        /// Each value maps to one state object in PopupHelper's table; Base uses TopToBottomState.
        /// </summary>
        Base, LeftToRight, ToRight, MiddleToRight, Toast
    }

    //帮助类
    public static class PopupHelper
    {
        /// <summary>
        /// The state classes hold no fields, so one shared instance per effect type serves every
        /// show.
        /// </summary>
        private static Dictionary<EffectType, InformBarState> _states;

        /// <summary>
        /// The type passed to the most recent Show; Close uses it to pick the exit animation.
        /// </summary>
        private static EffectType _currentType;

        static PopupHelper()
        {
            _states = new Dictionary<EffectType, InformBarState>();
            _states.Add(EffectType.Base, new TopToBottomState());
            _states.Add(EffectType.LeftToRight, new LeftToRightState());
            _states.Add(EffectType.ToRight, new ToRightState());
            _states.Add(EffectType.MiddleToRight, new MiddleToRight());
            _states.Add(EffectType.Toast, new ToastState());
        }


        /// <summary>
        /// 移动InformBar到指定的位置
        /// </summary>
        public static void MoveTo(this Popup popup, Point pos, Action callback=null,IEasingFunction effect=null)
        {
            // Builds a 300 ms storyboard with one DoubleAnimation for each axis whose offset
            // differs from pos. For example, moving from (0,-30) to (0,0) animates only
            // VerticalOffset.
            Storyboard board = new Storyboard();
            Duration duration = new Duration(TimeSpan.FromMilliseconds(300));
            if (popup.VerticalOffset != pos.Y)
            {
                DoubleAnimation anim = new DoubleAnimation();
                anim.To = pos.Y;
                anim.Duration = duration;
                anim.EasingFunction = effect;
                Storyboard.SetTarget(anim, popup);
                Storyboard.SetTargetProperty(anim, new PropertyPath("Popup.VerticalOffset"));
                board.Children.Add(anim);
            }

            if (popup.HorizontalOffset != pos.X)
            {
                DoubleAnimation anim = new DoubleAnimation();
                anim.To = pos.X;
                anim.Duration = duration;
                anim.EasingFunction = effect;
                Storyboard.SetTarget(anim, popup);
                Storyboard.SetTargetProperty(anim, new PropertyPath("Popup.HorizontalOffset"));
                board.Children.Add(anim);
            }
            if (callback != null)
            {
                // Runs once the whole storyboard completes; the closing states use it to set
                // IsOpen false after the slide out.
                board.Completed += (s, e) => { callback(); };
            }
            board.Begin();
        }


        public static void Show(this Popup popup, EffectType type, object[] param)
        {
            _currentType = type;
            // OnBeforeOpened sets the content and start offsets before OnOpened opens the popup,
            // so the bar opens at its start position and then animates.
            _states[type].OnBeforeOpened(popup, param);
            _states[type].OnOpened(popup);
        }

        public static void Close(this Popup popup)
        {

            _states[_currentType].OnClosed(popup);
        }
    }
}
