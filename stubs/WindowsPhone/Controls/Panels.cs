// Plain stand-in for the phone's Silverlight runtime (panels, border, text, buttons, image, popup, scrolling,
// rich text), written for this project. No layout: sizes are what is set.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical = 0, Horizontal = 1 }

    /// <summary>Children of a panel: adding one makes the panel its parent.</summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement _owner;
        internal UIElementCollection(UIElement owner) { _owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); _owner.Adopt(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); _owner.Disown(item); }
        protected override void SetItem(int index, UIElement item) { var old = this[index]; base.SetItem(index, item); _owner.Disown(old); _owner.Adopt(item); }
        protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); foreach (var item in items) _owner.Disown(item); }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Reg<Panel>("Background", typeof(Brush));
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        internal override IEnumerable<UIElement> VisualChildren => Children;
    }

    public class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Reg<StackPanel>("Orientation", typeof(Orientation));
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static double GetLeft(UIElement element) => (double)element.GetValue(LeftProperty);
        public static void SetLeft(UIElement element, double length) => element.SetValue(LeftProperty, length);
        public static double GetTop(UIElement element) => (double)element.GetValue(TopProperty);
        public static void SetTop(UIElement element, double length) => element.SetValue(TopProperty, length);
    }

    public sealed class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public Collection<RowDefinition> RowDefinitions { get; } = new Collection<RowDefinition>();
        public Collection<ColumnDefinition> ColumnDefinitions { get; } = new Collection<ColumnDefinition>();
        public static int GetRow(FrameworkElement element) => (int)element.GetValue(RowProperty);
        public static void SetRow(FrameworkElement element, int value) => element.SetValue(RowProperty, value);
        public static int GetColumn(FrameworkElement element) => (int)element.GetValue(ColumnProperty);
        public static void SetColumn(FrameworkElement element, int value) => element.SetValue(ColumnProperty, value);
        public static int GetRowSpan(FrameworkElement element) => (int)element.GetValue(RowSpanProperty);
        public static void SetRowSpan(FrameworkElement element, int value) => element.SetValue(RowSpanProperty, value);
        public static int GetColumnSpan(FrameworkElement element) => (int)element.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(FrameworkElement element, int value) => element.SetValue(ColumnSpanProperty, value);
    }

    [ContentProperty("Child")]
    public sealed class Border : FrameworkElement
    {
        UIElement _child;
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Reg<Border>("Background", typeof(Brush));
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Reg<Border>("BorderThickness", typeof(Thickness));
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Reg<Border>("CornerRadius", typeof(CornerRadius));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Reg<Border>("Padding", typeof(Thickness));
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public CornerRadius CornerRadius { get { return (CornerRadius)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        public UIElement Child
        {
            get { return _child; }
            set { Disown(_child); _child = value; Adopt(value); }
        }

        internal override IEnumerable<UIElement> VisualChildren => _child != null && _child._parent == this ? new[] { _child } : None;
    }

    [ContentProperty("Text")]
    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Reg<TextBlock>("Text", typeof(string), "");
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Reg<TextBlock>("Foreground", typeof(Brush));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Reg<TextBlock>("FontSize", typeof(double), 20.0);
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Reg<TextBlock>("FontFamily", typeof(FontFamily));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Reg<TextBlock>("TextWrapping", typeof(TextWrapping), TextWrapping.NoWrap);
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Reg<TextBlock>("TextTrimming", typeof(TextTrimming));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Reg<TextBlock>("TextAlignment", typeof(TextAlignment), TextAlignment.Left);
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextTrimming TextTrimming { get { return (TextTrimming)GetValue(TextTrimmingProperty); } set { SetValue(TextTrimmingProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Reg<TextBox>("Text", typeof(string), "",
            (d, e) => ((TextBox)d).TextChanged?.Invoke(d, new TextChangedEventArgs { OriginalSource = d }));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Reg<TextBox>("TextWrapping", typeof(TextWrapping), TextWrapping.NoWrap);
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public event TextChangedEventHandler TextChanged;
    }

    public abstract class ButtonBase : ContentControl
    {
        /// <summary>
        /// Command is only consulted when a click happens. The button's enabled state does not
        /// follow CanExecute or CanExecuteChanged here, as it does in Silverlight.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Reg<ButtonBase>("Command", typeof(ICommand));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Reg<ButtonBase>("CommandParameter", typeof(object));
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public event RoutedEventHandler Click;

        /// <summary>Raises Click, then executes the command when it can.</summary>
        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter)) command.Execute(CommandParameter);
        }

        internal void PerformClick() => OnClick();
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase
    {
        /// <summary>
        /// NavigateUri and TargetName are only stored. Clicking raises Click and runs Command, but
        /// it navigates nowhere, unlike Silverlight, where clicking a HyperlinkButton with a
        /// NavigateUri navigates to it.
        /// </summary>
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Reg<ToggleButton>("IsChecked", typeof(bool?), false, (d, e) =>
        {
            var button = (ToggleButton)d;
            var args = new RoutedEventArgs { OriginalSource = d };
            if ((bool?)e.NewValue == true) button.Checked?.Invoke(d, args);
            else if ((bool?)e.NewValue == false) button.Unchecked?.Invoke(d, args);
            else button.Indeterminate?.Invoke(d, args);
        });
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get; set; }
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public event RoutedEventHandler Indeterminate;

        protected override void OnClick()
        {
            IsChecked = IsChecked == true ? (IsThreeState ? null : false) : IsChecked == null ? false : true;
            base.OnClick();
        }
    }

    public class CheckBox : ToggleButton { }

    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Reg<Image>("Source", typeof(ImageSource));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Reg<Image>("Stretch", typeof(Stretch), Stretch.Uniform);
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
    }

    public class ProgressBar : Control
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Reg<ProgressBar>("IsIndeterminate", typeof(bool), false);
        /// <summary>
        /// Value is a plain stored double: there is no Minimum or Maximum, and nothing clamps it.
        /// Silverlight's ProgressBar is a RangeBase that keeps Value between Minimum and Maximum.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Reg<ProgressBar>("Value", typeof(double), 0.0);
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
    }

    /// <summary>
    /// No scrolling of pixels: the extent is 150 per item container (or the container's set Height), the viewport
    /// its Height or 800; the offset is kept in 0..extent-viewport.
    /// </summary>
    public sealed class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Reg<ScrollViewer>("VerticalOffset", typeof(double), 0.0);

        public double VerticalOffset => (double)GetValue(VerticalOffsetProperty);

        public double ViewportHeight => double.IsNaN(Height) ? Application.ScreenHeight : Height;
        public double ScrollableHeight => Math.Max(0, ExtentHeight - ViewportHeight);

        public double ExtentHeight
        {
            get
            {
                var content = Content as UIElement;
                IEnumerable<UIElement> items = content is ItemsPresenter presenter ? presenter.Owner?._containers ?? new List<UIElement>()
                    : content is Panel panel ? panel.Children : content != null ? new[] { content } : UIElement.None;
                return items.Sum(e => e is FrameworkElement f && !double.IsNaN(f.Height) ? f.Height : 150);
            }
        }

        public void ScrollToVerticalOffset(double offset) => SetValue(VerticalOffsetProperty, Math.Max(0, Math.Min(offset, ScrollableHeight)));
    }

    [ContentProperty("Blocks")]
    public class RichTextBox : Control
    {
        readonly List<UIElement> _shown = new List<UIElement>();
        public RichTextBox() { Blocks = new BlockCollection(this); }
        public BlockCollection Blocks { get; private set; }
        public bool IsReadOnly { get; set; }

        internal override IEnumerable<UIElement> VisualChildren => _templateRoot != null ? base.VisualChildren : _shown.Where(e => e._parent == this).ToList();

        /// <summary>The elements of the InlineUIContainers are the box's children.</summary>
        internal void Sync()
        {
            var now = Blocks.OfType<Paragraph>().SelectMany(p => p.Inlines.OfType<InlineUIContainer>()).Select(i => i.Child).Where(c => c != null).ToList();
            foreach (var old in _shown.Except(now).ToList()) Disown(old);
            _shown.Clear();
            _shown.AddRange(now);
            foreach (var child in now) Adopt(child);
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>Opening puts Child into the shown tree (Loaded); closing takes it out (Unloaded).</summary>
    [ContentProperty("Child")]
    public sealed class Popup : FrameworkElement
    {
        UIElement _child;
        bool _isOpen;
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Reg<Popup>("HorizontalOffset", typeof(double), 0.0);
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Reg<Popup>("VerticalOffset", typeof(double), 0.0);
        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } set { SetValue(HorizontalOffsetProperty, value); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } set { SetValue(VerticalOffsetProperty, value); } }
        public event EventHandler Opened;
        public event EventHandler Closed;

        public UIElement Child
        {
            get { return _child; }
            set { Disown(_child); _child = value; Adopt(value); }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen == value) return;
                _isOpen = value;
                Tree.Changed = true;
                if (value)
                {
                    Tree.OpenPopups.Add(this);
                    if (_child != null) Tree.Enter(_child);
                    Opened?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    Tree.OpenPopups.Remove(this);
                    if (_child != null) Tree.Leave(_child);
                    Closed?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        internal override bool ChildrenShown => _isOpen;
        internal override IEnumerable<UIElement> InheritanceChildren => _child != null ? new[] { _child } : None;
    }
}

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        /// <summary>
        /// FontSize starts at 0 and Foreground at null, and neither takes anything from the
        /// RichTextBox or paragraph. In Silverlight, text elements inherit these values from their
        /// parent.
        /// </summary>
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
    }

    public abstract class Block : TextElement { }
    public abstract class Inline : TextElement { }

    [ContentProperty("Text")]
    public sealed class Run : Inline { public string Text { get; set; } }

    public sealed class LineBreak : Inline { }

    [ContentProperty("Child")]
    public sealed class InlineUIContainer : Inline { public UIElement Child { get; set; } }

    public sealed class BlockCollection : Collection<Block>
    {
        readonly RichTextBox _owner;
        internal BlockCollection(RichTextBox owner) { _owner = owner; }
        protected override void InsertItem(int index, Block item) { base.InsertItem(index, item); if (item is Paragraph p) p.Owner = _owner; _owner.Sync(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _owner.Sync(); }
        protected override void SetItem(int index, Block item) { base.SetItem(index, item); if (item is Paragraph p) p.Owner = _owner; _owner.Sync(); }
        protected override void ClearItems() { base.ClearItems(); _owner.Sync(); }
    }

    public sealed class InlineCollection : Collection<Inline>
    {
        readonly Paragraph _owner;
        internal InlineCollection(Paragraph owner) { _owner = owner; }
        protected override void InsertItem(int index, Inline item) { base.InsertItem(index, item); _owner.Owner?.Sync(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _owner.Owner?.Sync(); }
        protected override void ClearItems() { base.ClearItems(); _owner.Owner?.Sync(); }
    }

    [ContentProperty("Inlines")]
    public sealed class Paragraph : Block
    {
        internal RichTextBox Owner;
        public Paragraph() { Inlines = new InlineCollection(this); }
        public InlineCollection Inlines { get; private set; }
    }
}
