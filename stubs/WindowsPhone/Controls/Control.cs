// Plain stand-in for the phone's Silverlight runtime (controls, templates, content), written for this project.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>Markup kept as XML and built on demand, each instance with its own name scope.</summary>
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal XElement Xml;
        internal object Root;
        internal IList<object> Holders = new object[0];

        internal FrameworkElement Build(DependencyObject templatedParent, out NameScope scope) => XamlReader.Instantiate(this, templatedParent, out scope);
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() => Build(null, out _);
    }
}

namespace System.Windows.Controls
{
    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public sealed class ItemsPanelTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() => Build(null, out _);
    }

    public class Control : FrameworkElement
    {
        internal FrameworkElement _templateRoot;
        internal NameScope _templateScope;
        ControlTemplate _applied;
        bool _themeApplied;

        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Reg<Control>("Template", typeof(ControlTemplate), null, (d, e) => ((Control)d).TemplateChanged());
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Reg<Control>("Background", typeof(Brush));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Reg<Control>("Foreground", typeof(Brush));
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Reg<Control>("BorderThickness", typeof(Thickness));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Reg<Control>("Padding", typeof(Thickness));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Reg<Control>("FontFamily", typeof(FontFamily));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Reg<Control>("FontSize", typeof(double), 20.0);
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Reg<Control>("HorizontalContentAlignment", typeof(HorizontalAlignment), HorizontalAlignment.Left);
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Reg<Control>("VerticalContentAlignment", typeof(VerticalAlignment), VerticalAlignment.Top);
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Reg<Control>("IsEnabled", typeof(bool), true);

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public HorizontalAlignment HorizontalContentAlignment { get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); } set { SetValue(HorizontalContentAlignmentProperty, value); } }
        public VerticalAlignment VerticalContentAlignment { get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); } set { SetValue(VerticalContentAlignmentProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }

        /// <summary>The type whose default style (in its assembly's Themes/Generic.xaml) gives the template.</summary>
        protected object DefaultStyleKey { get; set; }

        internal override IEnumerable<UIElement> VisualChildren => _templateRoot != null ? new UIElement[] { _templateRoot } : None;

        void TemplateChanged()
        {
            if (_applied != null || _loaded) ApplyTemplate();
        }

        /// <summary>The template: Template (local or from Style), else the default style's, else a built-in one.</summary>
        public bool ApplyTemplate()
        {
            if (!_themeApplied)
            {
                _themeApplied = true;
                var style = GenericThemes.Find(DefaultStyleKey as Type);
                if (style != null) ApplyStyle(style, ThemeLayer);
            }
            var template = Template ?? BuiltInTemplates.For(this);
            if (template == _applied) return false;
            if (_templateRoot != null)
            {
                var old = _templateRoot;
                _templateRoot = null;
                Disown(old);
            }
            _applied = template;
            _templateScope = null;
            if (template == null) return false;
            var root = template.Build(this, out _templateScope);
            if (root != null)
            {
                _templateRoot = root;
                root._parent = this;
                Tree.ContextChanged(root, false);
            }
            OnTemplateApplied();
            OnApplyTemplate();
            if (root != null && _loaded) Tree.Enter(root);
            Tree.Changed = true;
            return true;
        }

        internal virtual void OnTemplateApplied() { }

        protected DependencyObject GetTemplateChild(string childName) => _templateScope?.Find(childName) as DependencyObject;

        public bool Focus()
        {
            // Focus always succeeds in this stub, even for a disabled or hidden control, while
            // Silverlight returns false and leaves focus where it was when the control cannot take
            // focus.
            System.Windows.Input.FocusManager.Focused = this;
            return true;
        }

        internal override void DoMouseDown(MouseButtonEventArgs e) => OnMouseLeftButtonDown(e);
        internal override void DoMouseUp(MouseButtonEventArgs e) => OnMouseLeftButtonUp(e);
        internal override void DoMouseMove(MouseEventArgs e) => OnMouseMove(e);
        internal override void DoMouseLeave(MouseEventArgs e) => OnMouseLeave(e);
        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) => base.DoMouseDown(e);
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) => base.DoMouseUp(e);
        protected virtual void OnMouseMove(MouseEventArgs e) => base.DoMouseMove(e);
        protected virtual void OnMouseLeave(MouseEventArgs e) => base.DoMouseLeave(e);
    }

    /// <summary>Templates the stand-in gives controls whose parts the app reads.</summary>
    internal static class BuiltInTemplates
    {
        const string Ns = "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'";
        static ControlTemplate _listBox, _scrollViewer;

        internal static void Reset() { _listBox = null; _scrollViewer = null; }

        /// <summary>
        /// Only ListBox and ScrollViewer get a built-in template, each far smaller than the
        /// theme's, and any other control with no Template and no Generic.xaml style gets none,
        /// unlike Silverlight, where every built-in control has a default template.
        /// </summary>
        internal static ControlTemplate For(Control control)
        {
            if (control is ListBox)
                return _listBox ?? (_listBox = (ControlTemplate)XamlReader.Load("<ControlTemplate " + Ns + "><ScrollViewer x:Name='ScrollViewer'><ItemsPresenter/></ScrollViewer></ControlTemplate>"));
            if (control is ScrollViewer)
                return _scrollViewer ?? (_scrollViewer = (ControlTemplate)XamlReader.Load("<ControlTemplate " + Ns + "><Border><VisualStateManager.VisualStateGroups><VisualStateGroup x:Name='ScrollStates'>"
                    + "<VisualState x:Name='Scrolling'/><VisualState x:Name='NotScrolling'/></VisualStateGroup></VisualStateManager.VisualStateGroups><ContentPresenter/></Border></ControlTemplate>"));
            return null;
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        UIElement _generated;

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<ContentControl>("Content", typeof(object), null,
            (d, e) => { var c = (ContentControl)d; c.UpdateContent(e.OldValue); c.OnContentChanged(e.OldValue, e.NewValue); });
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Reg<ContentControl>("ContentTemplate", typeof(DataTemplate), null,
            (d, e) => ((ContentControl)d).UpdateContent(null));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                if (_templateRoot != null) return new UIElement[] { _templateRoot };
                if (Content is UIElement content && content._parent == this) return new[] { content };
                return _generated != null ? new[] { _generated } : None;
            }
        }

        /// <summary>Without a template the content (or its ContentTemplate's instance) is the child.</summary>
        void UpdateContent(object oldContent)
        {
            if (_generated != null) { Disown(_generated); _generated = null; }
            if (oldContent is UIElement old) Disown(old);
            if (_templateRoot != null) return;
            // With no template, content that is neither an element nor backed by a ContentTemplate
            // (a plain string, say) gets no child at all in this stub, while Silverlight's
            // ContentControl shows it as text through the ContentPresenter of its default
            // template.
            var content = Content;
            if (content is UIElement element) Adopt(element);
            else if (content != null && ContentTemplate != null)
            {
                _generated = ContentTemplate.LoadContent() as FrameworkElement;
                if (_generated is FrameworkElement generated) generated.DataContext = content;
                Adopt(_generated);
            }
        }

        internal override void OnTemplateApplied()
        {
            if (_generated != null) { Disown(_generated); _generated = null; }
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<UserControl>("Content", typeof(UIElement), null,
            (d, e) => { var c = (UserControl)d; c.Disown(e.OldValue as UIElement); c.Adopt(e.NewValue as UIElement); });

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren
            => _templateRoot != null ? new UIElement[] { _templateRoot } : Content != null && Content._parent == this ? new[] { Content } : None;
    }

    /// <summary>Shows Content: an element as is, data through ContentTemplate, anything else as text.</summary>
    public class ContentPresenter : FrameworkElement
    {
        UIElement _child;

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<ContentPresenter>("Content", typeof(object), null, (d, e) => ((ContentPresenter)d).Update());
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Reg<ContentPresenter>("ContentTemplate", typeof(DataTemplate), null, (d, e) => ((ContentPresenter)d).Update());

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren => _child != null && _child._parent == this ? new[] { _child } : None;

        void Update()
        {
            if (_child != null) { Disown(_child); _child = null; }
            var content = Content;
            if (content is UIElement element) _child = element;
            else if (content != null && ContentTemplate != null)
            {
                _child = ContentTemplate.LoadContent() as FrameworkElement;
                if (_child is FrameworkElement generated) generated.DataContext = content;
            }
            else if (content != null) _child = new TextBlock { Text = content.ToString() };
            Adopt(_child);
        }
    }
}
