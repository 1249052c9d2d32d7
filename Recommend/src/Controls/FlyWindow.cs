/*
 * A popup-hosted window built on ContentControl. Show places the control in a Popup, positions it
 * and plays the template's Open state. Close raises Closing and, unless a handler cancels, plays
 * the Closed state. The popup is shut and Closed is raised only when the Closed state's storyboard
 * completes, through a handler wired in OnApplyTemplate, so both depend on the template's named
 * parts. With IsModel set, the root visual is disabled while the window is shown and re-enabled on
 * close. IsAccept records OK or Cancel in State and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Recommend.Controls
{
    public class FlyWindow : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(FlyWindow), new PropertyMetadata(null));


        /// <summary>
        /// 顶部图标
        /// </summary>
        public Object Header
        {
            get { return (object)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// 弹出时是否阻止父容器
        /// </summary>
        public bool IsModel { get; set; }

        /// <summary>
        /// 弹出窗口的位置，如果不指定。会显示在中间。
        /// </summary>
        public Nullable<Point> Position { get; set; }

        /// <summary>
        /// 是否弹出
        /// </summary>
        public bool IsOpen { get { return _host.IsOpen; } }

        /// <summary>
        /// 返回是否需要确认；
        /// </summary>
        public bool IsAccept
        {
            get { return _isAccept; }
            set { if (value) { _state = CloseState.OK; } else { _state = CloseState.Cancel; }; _isAccept = value; Close(); }
        }

        /// <summary>
        /// 获取弹出该窗口后的起始
        /// </summary>
        public CloseState State { get { return _state; } }

        /// <summary>
        /// The Popup that hosts this control; it is created once in the constructor and reused by
        /// every Show.
        /// </summary>
        Popup _host;
        UIElement _chrome;
        /// <summary>
        /// Holds the Cancel value left by the latest Closing handlers; Close reads it right after
        /// OnClosing.
        /// </summary>
        bool _cancel;
        CloseState _state;
        bool _isAccept;

        public event EventHandler<System.ComponentModel.CancelEventArgs> Closing;
        public event EventHandler<System.EventArgs> Closed;
        public event EventHandler<System.EventArgs> Opened;

        public FlyWindow()
        {
            // Lets the FlyWindow theme style supply the template whose parts OnApplyTemplate looks
            // up.
            DefaultStyleKey = typeof(FlyWindow);
            _host = new Popup();
            _host.Loaded += (s, e) =>
                {
                };
        }

        public override void OnApplyTemplate()
        {

            if (GetTemplateChild("ContentRoot") != null && GetTemplateChild("_Chrome") != null)
            {
                var contentRoot = GetTemplateChild("ContentRoot") as Grid;
                _chrome = GetTemplateChild("_Chrome") as UIElement;
                // The closing state is found by position, not by name: it is the second state of
                // the first visual state group on ContentRoot.
                var closedState = (VisualStateManager.GetVisualStateGroups(contentRoot)[0] as VisualStateGroup).States[1] as VisualState;
                // When the closing animation ends, the popup is shut and its Child cleared, so the
                // window can be shown again later.
                closedState.Storyboard.Completed += (s, e) =>
                        {
                            _host.IsOpen = false;
                            _host.Child = null;
                            if (IsModel)
                            {
                                (App.Current.RootVisual as Control).IsEnabled = true;
                            }
                            OnClosed();
                        };
            }


            if (GetTemplateChild("CloseButton") != null)
            {
                var ButtonClose = GetTemplateChild("CloseButton") as Button;
                ButtonClose.Click += (s, e) =>
                    {
                        this.Close();
                    };
            }

        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        public void Show()
        {
            // Nothing happens unless the root visual is a Control, because it is used both to
            // block input in modal use and to centre the popup.
            if (App.Current != null && App.Current.RootVisual != null && App.Current.RootVisual is Control)
            {
                if (IsModel)
                {
                    (App.Current.RootVisual as Control).IsEnabled = false;
                }

                _host.Child = this;
                _host.IsOpen = true;
                // Without Position the window is centred horizontally and placed a third of the
                // way down. For example, a 480 by 800 root and a popup width of 400 give offsets
                // 40 and about 267.
                if (!this.Position.HasValue)
                {
                    _host.HorizontalOffset = ((App.Current.RootVisual as Control).ActualWidth / 2) - (_host.ActualWidth / 2);
                    _host.VerticalOffset = (App.Current.RootVisual as Control).ActualHeight / 3;
                }
                else
                {
                    _host.HorizontalOffset = Position.Value.X;
                    _host.VerticalOffset = Position.Value.Y;
                }

                VisualStateManager.GoToState(this, "Open", true);
                OnOpened();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void Close()
        {
            if (App.Current != null && App.Current.RootVisual != null && App.Current.RootVisual is Control)
            {
                OnClosing();
                if (!_cancel)
                {
                    VisualStateManager.GoToState(this, "Closed", true);
                }
            }
        }

        protected virtual void OnOpened()
        {
            if (Opened != null)
            {
                Opened(this, new EventArgs());
            }
            // State is reset after the Opened handlers run, so each showing starts with State
            // None.
            _state = CloseState.None;
        }

        protected virtual void OnClosed()
        {
            _host.IsOpen = false;
            if (Closed != null)
            {
                Closed(this, new EventArgs());
            }
        }

        protected virtual void OnClosing()
        {
            var args = new System.ComponentModel.CancelEventArgs();
            if (Closing != null)
            {
                Closing(this, args);
            }
            // A handler that sets Cancel keeps the window open; with no handlers, _cancel becomes
            // false.
            this._cancel = args.Cancel;
        }
    }
}
