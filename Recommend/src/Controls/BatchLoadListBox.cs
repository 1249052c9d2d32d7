/*
 * A ListBox that raises ScrollEnd when the scroll position gets within Obligate units of the
 * bottom, so callers can load the next batch, and raises ScrollStateChanged when the template's
 * scroll visual state changes. OnApplyTemplate takes the template's "ScrollViewer" part and binds
 * its VerticalOffset to this control's VerticalOffset property, whose change callback runs the
 * end-of-list test. It also takes the "Busying" element that IsBusying shows or collapses. Loaded
 * pushes the stored IsBusying value onto that element and hooks the ScrollStates group found
 * through VisualHelpercs, setting IsScrolling on each state change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Data;

namespace Recommend.Controls
{
    public class BatchLoadListBox : ListBox, IBusying
    {
        public string BusyTitle
        {
            get { return (string)GetValue(BusyTitleProperty); }
            set { SetValue(BusyTitleProperty, value); }
        }
        private ScrollViewer _view;

        private FrameworkElement _bar;

        private VisualStateGroup _scrollStates;
        /// <summary>
        /// Mirrors the viewer's VerticalOffset through the binding made in OnApplyTemplate, so
        /// every scroll step reaches OnVerticalOffsetChanged.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
            "VerticalOffset",
            typeof(double),
            typeof(BatchLoadListBox),
            new PropertyMetadata(0.0, OnVerticalOffsetChanged));

        public static readonly DependencyProperty BusyTitleProperty =
           DependencyProperty.Register( 
               "BusyTitle",
               typeof(string),
               typeof(BatchLoadListBox), 
               new PropertyMetadata("应用加载中，请稍后 "));
        public event EventHandler<EventArgs> ScrollEnd;
        public event EventHandler<EventArgs> ScrollStateChanged;
        /// <summary>
        /// The Obligate offset
        /// </summary>
        public uint Obligate { get; set; }
        /// <summary>
        /// The state of busy data
        /// </summary>
        private bool _isBusying;
        public bool IsBusying
        {
            get
            {
                return _isBusying;
            }
            set
            {
                // The value is kept even when the bar does not exist yet; Loaded re-runs this
                // setter to apply it.
                _isBusying = value;
                if (_bar != null)
                {
                    if (value)
                        _bar.Visibility = Visibility.Visible;
                    else _bar.Visibility = Visibility.Collapsed;
                }
            }
        }
        public bool IsScrolling { get; set; }
        public BatchLoadListBox()
        {
            this.DefaultStyleKey = typeof(BatchLoadListBox);
            this.Obligate = 5;
            _isBusying = false;
            this.Loaded += new RoutedEventHandler(BatchLoadListBox_Loaded);
        }
      
        private void BatchLoadListBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-running the setter applies any value set before the template supplied the busy
            // element.
            this.IsBusying = this.IsBusying;
            var border = VisualHelpercs.GetTemplateElement<Border>(this._view);
            if (border != null)
            {
                var stateGroup = VisualHelpercs.GetVisualStateGroup(border, "ScrollStates");
                // Loaded comes again each time the list re-enters the tree, so a group is hooked once.
                if (stateGroup == _scrollStates)
                {
                    return;
                }
                _scrollStates = stateGroup;
                // IsScrolling is true only while the new state is named "Scrolling"; every other
                // state clears it.
                stateGroup.CurrentStateChanging += (s, args) =>
                    {
                        if (args.NewState.Name == "Scrolling")
                        {
                            this.IsScrolling = true;
                        }
                        else
                        {
                            this.IsScrolling = false;
                        }
                        if (ScrollStateChanged != null)
                        {
                            ScrollStateChanged(this, new EventArgs());
                        }
                    };
            }
        }
        public static void OnVerticalOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var p = sender as BatchLoadListBox;
            // Only real changes go on to the end-of-list test.
            if ((double)e.OldValue != (double)e.NewValue)
            {
                p.OnVerticalOffsetChanged((double)e.NewValue, (double)e.OldValue);
            }
        }

        public void OnVerticalOffsetChanged(double newValue, double oldValue)
        {
            // With ExtentHeight 100, Obligate 5 and ViewportHeight 10, the test passes once
            // VerticalOffset reaches 85.
            if (this._view.ExtentHeight - Obligate <= this._view.VerticalOffset + this._view.ViewportHeight)
            {
                if (ScrollEnd != null)
                {
                    // This fires on every offset change while inside the margin, not once, so
                    // subscribers must guard against repeated loads, for example through
                    // IsBusying.
                    this.ScrollEnd(this, new EventArgs());
                }
            }
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without a "ScrollViewer" part, no binding is made and ScrollEnd never fires.
            if (GetTemplateChild("ScrollViewer") != null)
            {
                this._view = GetTemplateChild("ScrollViewer") as ScrollViewer;

                Binding p = new Binding();
                p.Source = this._view;
                p.Path = new PropertyPath("VerticalOffset");
                this.SetBinding(VerticalOffsetProperty, p);
            }
            if (GetTemplateChild("Busying") != null)
            {
                this._bar = GetTemplateChild("Busying") as FrameworkElement;
            }
        }
    }
}
