// Plain stand-in for the phone's Silverlight runtime (elements, the shown tree), written for this project.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using WindowsPhone;

namespace System.Windows
{
    /// <summary>
    /// Models element parenting and the shown tree without layout or rendering. Adopt and Disown
    /// set a child's parent link, move the child into or out of the shown tree through Tree, and
    /// re-run the DataContext bindings below it. Tree.Enter applies the templates of a whole
    /// subtree before raising Loaded parent first, and Leave raises Unloaded. The static Changed
    /// flag and OpenPopups list are state shared across calls, and Reset clears both. Style setters
    /// go into their own value layer, and SizeChanged is posted to the UI queue instead of being
    /// raised at once.
    /// </summary>
    public class UIElement : DependencyObject
    {
        internal static readonly UIElement[] None = new UIElement[0];
        internal UIElement _parent;
        internal bool _loaded;
        /// <summary>The items control that made this element as the container of an item.</summary>
        internal ItemsControl _itemsOwner;

        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Reg<UIElement>("Visibility", typeof(Visibility), Visibility.Visible);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Reg<UIElement>("Opacity", typeof(double), 1.0);
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Reg<UIElement>("RenderTransform", typeof(Transform));
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Reg<UIElement>("RenderTransformOrigin", typeof(Point));
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Reg<UIElement>("Projection", typeof(Projection));
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Reg<UIElement>("IsHitTestVisible", typeof(bool), true);

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Point RenderTransformOrigin { get { return (Point)GetValue(RenderTransformOriginProperty); } set { SetValue(RenderTransformOriginProperty, value); } }
        public Projection Projection { get { return (Projection)GetValue(ProjectionProperty); } set { SetValue(ProjectionProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }

        public event EventHandler<GestureEventArgs> Tap;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseLeave;
        public event KeyEventHandler KeyUp;

        /// <summary>
        /// In this stub CaptureMouse always returns true and ReleaseMouseCapture does nothing,
        /// while in Silverlight capture can be refused and a false return reports that.
        /// </summary>
        public bool CaptureMouse() => true;
        public void ReleaseMouseCapture() { }
        /// <summary>
        /// UpdateLayout does nothing here, while in Silverlight it runs any pending measure and
        /// arrange pass before it returns.
        /// </summary>
        public void UpdateLayout() { }

        internal bool HasTapHandler => Tap != null;
        internal bool HasMouseUpHandler => MouseLeftButtonUp != null;
        internal void RaiseTap(GestureEventArgs e) => Tap?.Invoke(this, e);
        internal virtual void DoMouseDown(MouseButtonEventArgs e) => MouseLeftButtonDown?.Invoke(this, e);
        internal virtual void DoMouseUp(MouseButtonEventArgs e) => MouseLeftButtonUp?.Invoke(this, e);
        internal virtual void DoMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
        internal virtual void DoMouseLeave(MouseEventArgs e) => MouseLeave?.Invoke(this, e);
        internal void RaiseKeyUp(KeyEventArgs e) => KeyUp?.Invoke(this, e);

        /// <summary>What VisualTreeHelper lists: panel children, content, border child, template root, item containers.</summary>
        internal virtual IEnumerable<UIElement> VisualChildren => None;

        /// <summary>Children that inherit DataContext (a popup's child too).</summary>
        internal virtual IEnumerable<UIElement> InheritanceChildren => VisualChildren;

        /// <summary>Whether a child attached now is in the shown tree.</summary>
        internal virtual bool ChildrenShown => _loaded;

        /// <summary>Makes this element the parent of child; a child of the shown tree gets Loaded.</summary>
        internal void Adopt(UIElement child)
        {
            if (child == null || child._parent == this) return;
            bool shown = ChildrenShown;
            if (child._loaded && !shown) Tree.Leave(child);
            child._parent = this;
            Tree.ContextChanged(child, false);
            if (shown) Tree.Enter(child);
            Tree.Changed = true;
        }

        internal void Disown(UIElement child)
        {
            if (child == null || child._parent != this) return;
            child._parent = null;
            if (child._loaded) Tree.Leave(child);
            Tree.ContextChanged(child, false);
            Tree.Changed = true;
        }

        internal virtual void OnEnter() { }
        internal virtual void OnLeave() { }
    }

    public class FrameworkElement : UIElement
    {
        ResourceDictionary _resources;
        internal NameScope _ownScope;

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Reg<FrameworkElement>("Width", typeof(double), double.NaN, SizeChangedCallback);
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Reg<FrameworkElement>("Height", typeof(double), double.NaN, SizeChangedCallback);
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Reg<FrameworkElement>("Margin", typeof(Thickness));
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Reg<FrameworkElement>("HorizontalAlignment", typeof(HorizontalAlignment), HorizontalAlignment.Stretch);
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Reg<FrameworkElement>("VerticalAlignment", typeof(VerticalAlignment), VerticalAlignment.Stretch);
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Reg<FrameworkElement>("DataContext", typeof(object), null, (d, e) => Tree.ContextChanged((UIElement)d, true));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Reg<FrameworkElement>("Style", typeof(Style), null, (d, e) => ((FrameworkElement)d).ApplyStyle((Style)e.NewValue, StyleLayer));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Reg<FrameworkElement>("Tag", typeof(object));

        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }

        /// <summary>The nearest DataContext set on this element or an ancestor (template, content and popup parents included).</summary>
        public object DataContext
        {
            get
            {
                for (UIElement e = this; e != null; e = e._parent)
                    if (e.HasLocalValue(DataContextProperty)) return e.GetValue(DataContextProperty);
                return null;
            }
            set { SetValue(DataContextProperty, value); }
        }

        /// <summary>No layout: the set size, else 0 (the root visual fills the 480x800 screen).</summary>
        public double ActualWidth => Actual(Width, Application.ScreenWidth);
        public double ActualHeight => Actual(Height, Application.ScreenHeight);

        double Actual(double set, double screen)
        {
            if (!double.IsNaN(set)) return set;
            return Application.Current != null && Application.Current.RootVisual == this ? screen : 0;
        }

        public string Name { get; set; }
        public DependencyObject Parent => _parent;

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
            set { _resources = value; }
        }
        internal ResourceDictionary ResourcesIfAny => _resources;

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler LayoutUpdated;
        public event SizeChangedEventHandler SizeChanged;

        internal bool HasLayoutUpdated => LayoutUpdated != null;
        internal void RaiseLayoutUpdated() => LayoutUpdated?.Invoke(this, EventArgs.Empty);

        /// <summary>Looks in the name scope of the markup the element (or its nearest ancestor) came from.</summary>
        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e._parent)
            {
                var scope = (e as FrameworkElement)?._ownScope ?? e._scope;
                if (scope != null) return scope.Find(name);
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding) => AttachBinding(dp, null, binding);

        public virtual void OnApplyTemplate() { }

        protected virtual Size MeasureOverride(Size availableSize) => availableSize;

        protected virtual Size ArrangeOverride(Size finalSize) => finalSize;

        internal override void OnEnter()
        {
            if (_bindings != null)
                foreach (var expression in _bindings.ToArray())
                    if (expression.ParentBinding.ElementName != null && !expression.Resolved) expression.Refresh();
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal override void OnLeave() => Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        static void SizeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            double before = double.IsNaN((double)e.OldValue) ? 0 : (double)e.OldValue, after = double.IsNaN((double)e.NewValue) ? 0 : (double)e.NewValue;
            if (before == after || element.SizeChanged == null) return;
            bool width = e.Property == WidthProperty;
            var args = new SizeChangedEventArgs(width ? new Size(before, element.ActualHeight) : new Size(element.ActualWidth, before),
                                                new Size(element.ActualWidth, element.ActualHeight)) { OriginalSource = element };
            // Layout runs after the change on the phone, so SizeChanged comes later through the UI queue.
            UiThread.Post(() => { if (element._loaded) element.SizeChanged?.Invoke(element, args); });
        }

        /// <summary>Puts the style's setters (BasedOn first) into the given value layer.</summary>
        internal void ApplyStyle(Style style, int layer)
        {
            ClearLayer(layer);
            var setters = new List<Setter>();
            for (var s = style; s != null; s = s.BasedOn) setters.InsertRange(0, s.Setters.OfType<Setter>());
            foreach (var setter in setters)
            {
                var dp = setter.Property ?? Members.Dp(GetType(), setter.PropertyName);
                if (dp != null) SetLayer(dp, layer, XamlConvert.Coerce(setter.Value, dp.PropertyType));
                else if (setter.PropertyName != null) Members.SetProperty(this, setter.PropertyName, setter.Value);
            }
        }
    }

    /// <summary>The shown tree: what the root visual and the open popups hold; Loaded, Unloaded and DataContext flow.</summary>
    internal static class Tree
    {
        internal static bool Changed;
        internal static readonly List<Popup> OpenPopups = new List<Popup>();

        internal static void Reset()
        {
            Changed = false;
            OpenPopups.Clear();
        }

        /// <summary>Applies the templates of the whole subtree, then raises Loaded parent first.</summary>
        internal static void Enter(UIElement element)
        {
            if (element._loaded) return;
            ApplyTemplates(element);
            Load(element);
        }

        static void ApplyTemplates(UIElement element)
        {
            if (element._loaded) return;
            (element as Control)?.ApplyTemplate();
            foreach (var child in element.VisualChildren.ToArray()) ApplyTemplates(child);
        }

        static void Load(UIElement element)
        {
            if (element._loaded) return;
            element._loaded = true;
            Changed = true;
            element.OnEnter();
            if (!element._loaded) return;
            foreach (var child in element.VisualChildren.ToArray())
                if (child._parent == element) Load(child);
        }

        internal static void Leave(UIElement element)
        {
            if (!element._loaded) return;
            element._loaded = false;
            Changed = true;
            element.OnLeave();
            foreach (var child in element.VisualChildren.ToArray()) Leave(child);
        }

        /// <summary>
        /// Re-evaluates the DataContext bindings below element. An element with its own DataContext shields its
        /// subtree unless its own DataContext is what changed.
        /// </summary>
        internal static void ContextChanged(UIElement element, bool own)
        {
            if (!own && element.HasLocalValue(FrameworkElement.DataContextProperty))
            {
                element.BindingOf(FrameworkElement.DataContextProperty)?.Refresh();
                return;
            }
            element.RefreshBindings(true);
            foreach (var child in element.InheritanceChildren.ToArray())
                if (child._parent == element) ContextChanged(child, false);
        }

        /// <summary>Every element of the shown tree: the root visual's and each open popup's.</summary>
        internal static List<UIElement> Shown()
        {
            var list = new List<UIElement>();
            var root = Application.Current?.RootVisual;
            if (root != null && root._loaded) Collect(root, list);
            foreach (var popup in OpenPopups.ToArray())
            {
                list.Add(popup);
                if (popup.Child != null) Collect(popup.Child, list);
            }
            return list;
        }

        static void Collect(UIElement element, List<UIElement> list)
        {
            list.Add(element);
            foreach (var child in element.VisualChildren) Collect(child, list);
        }

        internal static void RaiseLayoutUpdated()
        {
            foreach (var element in Shown())
                if (element is FrameworkElement fe && fe.HasLayoutUpdated && fe._loaded) fe.RaiseLayoutUpdated();
        }
    }
}
