// Plain stand-in for the phone's Silverlight runtime (items controls and selection) and for the toolkit's
// AutoCompleteBox, written for this project.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public sealed class ItemCollection : ObservableCollection<object> { }

    /// <summary>
    /// Shows each item through a container: the item itself when it is an element, else a container whose
    /// content is ItemTemplate's instance (DataContext = the item) or the item's text.
    /// </summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        internal readonly List<UIElement> _containers = new List<UIElement>();
        internal ItemsPresenter _presenter;
        Panel _host;
        INotifyCollectionChanged _watched;
        internal int _selectedIndex = -1;
        internal object _selectedItem;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Reg<ItemsControl>("ItemsSource", typeof(IEnumerable), null, (d, e) => ((ItemsControl)d).SourceChanged((IEnumerable)e.NewValue));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Reg<ItemsControl>("ItemTemplate", typeof(DataTemplate), null, (d, e) => ((ItemsControl)d).Regenerate());
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Reg<ItemsControl>("ItemsPanel", typeof(ItemsPanelTemplate), null, (d, e) => ((ItemsControl)d).ResetHost());

        public ItemsControl()
        {
            Items = new ItemCollection();
            Items.CollectionChanged += ItemsChanged;
        }

        public ItemCollection Items { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren
            => _templateRoot != null ? new UIElement[] { _templateRoot } : _host != null && _host._parent == this ? new UIElement[] { _host } : None;

        /// <summary>The panel that holds the containers (ItemsPanel's, else a StackPanel).</summary>
        internal Panel Host
        {
            get
            {
                if (_host == null)
                {
                    _host = ItemsPanel?.LoadContent() as Panel ?? new StackPanel();
                    if (_presenter != null) _presenter.Adopt(_host); else Adopt(_host);
                }
                return _host;
            }
        }

        internal void AttachPresenter(ItemsPresenter presenter)
        {
            _presenter = presenter;
            presenter.Adopt(Host);
        }

        void ResetHost()
        {
            if (_host == null) return;
            _host.Children.Clear();
            _host._parent?.Disown(_host);
            _host = null;
            Regenerate();
        }

        void SourceChanged(IEnumerable source)
        {
            if (_watched != null) _watched.CollectionChanged -= SourceCollectionChanged;
            _watched = source as INotifyCollectionChanged;
            if (_watched != null) _watched.CollectionChanged += SourceCollectionChanged;
            Reload();
            if (_selectedIndex != -1) Select(-1);
            // As the phone's next layout pass does, a replaced source shows from its top.
            for (UIElement e = _presenter; e != null && e != this; e = e._parent)
                if (e is ScrollViewer viewer) { WindowsPhone.UiThread.Post(() => viewer.ScrollToVerticalOffset(0)); break; }
        }

        void Reload()
        {
            // Items is always a writable copy of ItemsSource that is refilled here. Adding to
            // Items while ItemsSource is set therefore works in this stub, whereas Silverlight
            // throws InvalidOperationException.
            Items.Clear();
            if (ItemsSource != null) foreach (var item in ItemsSource.Cast<object>().ToList()) Items.Add(item);
        }

        void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
                for (int i = 0; i < e.NewItems.Count; i++) Items.Insert(e.NewStartingIndex + i, e.NewItems[i]);
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0)
                for (int i = 0; i < e.OldItems.Count; i++) Items.RemoveAt(e.OldStartingIndex);
            else Reload();
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
                for (int i = 0; i < e.NewItems.Count; i++) Insert(e.NewStartingIndex + i, e.NewItems[i]);
            else if (e.Action == NotifyCollectionChangedAction.Remove)
                for (int i = 0; i < e.OldItems.Count; i++) RemoveAt(e.OldStartingIndex);
            else Regenerate();
            if (_selectedIndex >= 0)
            {
                int index = Items.IndexOf(_selectedItem);
                if (index < 0) Select(-1); else _selectedIndex = index;
            }
            else if (AutoSelectFirst && _loaded && Items.Count > 0) Select(0);
        }

        void Insert(int index, object item)
        {
            var container = MakeContainer(item);
            _containers.Insert(index, container);
            Host.Children.Insert(index, container);
        }

        void RemoveAt(int index)
        {
            var container = _containers[index];
            _containers.RemoveAt(index);
            Host.Children.Remove(container);
            container._itemsOwner = null;
        }

        void Regenerate()
        {
            foreach (var container in _containers) { _host?.Children.Remove(container); container._itemsOwner = null; }
            _containers.Clear();
            for (int i = 0; i < Items.Count; i++) Insert(i, Items[i]);
        }

        internal virtual FrameworkElement NewContainer() => new ContentPresenter();

        internal virtual void PrepareContainer(FrameworkElement container, object item) { }

        UIElement MakeContainer(object item)
        {
            if (item is UIElement element)
            {
                element._itemsOwner = this;
                return element;
            }
            var container = NewContainer();
            container._itemsOwner = this;
            container.DataContext = item;
            var content = ItemTemplate != null ? ItemTemplate.LoadContent() as FrameworkElement : new TextBlock { Text = item?.ToString() ?? "" };
            if (container is ContentControl control) control.Content = content;
            else if (container is ContentPresenter presenter) presenter.Content = content;
            PrepareContainer(container, item);
            return container;
        }

        /// <summary>Pivot and panorama select their first item once they are loaded.</summary>
        internal virtual bool AutoSelectFirst => false;

        internal override void OnEnter()
        {
            base.OnEnter();
            if (AutoSelectFirst && _selectedIndex < 0 && Items.Count > 0) Select(0);
        }

        internal void Select(int index)
        {
            if (index < -1 || index >= Items.Count) throw new ArgumentOutOfRangeException(nameof(index));
            object item = index < 0 ? null : Items[index];
            if (index == _selectedIndex && Equals(item, _selectedItem)) return;
            object old = _selectedItem;
            _selectedIndex = index;
            _selectedItem = item;
            foreach (var container in _containers.OfType<ListBoxItem>()) container.IsSelected = _containers.IndexOf(container) == index;
            RaiseSelectionChanged(new SelectionChangedEventArgs(old != null ? new List<object> { old } : new List<object>(), item != null ? new List<object> { item } : new List<object>()) { OriginalSource = this });
        }

        internal void SelectItem(object item) => Select(item == null ? -1 : Items.IndexOf(item));

        internal virtual void RaiseSelectionChanged(SelectionChangedEventArgs e) { }
    }

    public class ItemsPresenter : FrameworkElement
    {
        ItemsControl _owner;

        /// <summary>The items control whose template holds this presenter.</summary>
        internal ItemsControl Owner
        {
            get { return _owner; }
            set { _owner = value; value?.AttachPresenter(this); }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                var host = _owner?.Host;
                return host != null && host._parent == this ? new UIElement[] { host } : None;
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        public int SelectedIndex { get { return _selectedIndex; } set { Select(value); } }
        public object SelectedItem { get { return _selectedItem; } set { SelectItem(value); } }
        public event SelectionChangedEventHandler SelectionChanged;
        internal override void RaiseSelectionChanged(SelectionChangedEventArgs e) => SelectionChanged?.Invoke(this, e);
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Controls.Primitives;

    public class ListBox : Selector
    {
        /// <summary>
        /// This ListBox adds only its ListBoxItem container. Silverlight's ListBox also has members
        /// such as ScrollIntoView, SelectionMode and SelectedItems, which this stub lacks.
        /// </summary>
        internal override FrameworkElement NewContainer() => new ListBoxItem();
    }

    public class ListBoxItem : ContentControl
    {
        /// <summary>
        /// IsSelected is a plain property that Select writes. Setting it on a container leaves the
        /// list's selection unchanged and raises nothing, unlike Silverlight, where IsSelected is a
        /// dependency property and setting it selects the item.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// The toolkit's AutoCompleteBox: Text, suggestions in ItemsSource; while the drop-down is open its
    /// suggestions show as a list, and picking one sets SelectedItem and Text and raises SelectionChanged.
    /// </summary>
    public class AutoCompleteBox : Control
    {
        readonly ListBox _list = new ListBox();
        bool _picking;

        public static readonly DependencyProperty TextProperty = DependencyProperty.Reg<AutoCompleteBox>("Text", typeof(string), "", (d, e) => ((AutoCompleteBox)d).TextChangedCore());
        /// <summary>
        /// Suggestions go to the list unfiltered, and typing never opens the drop-down. The
        /// toolkit's AutoCompleteBox, by contrast, filters ItemsSource by Text and opens the
        /// drop-down itself.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Reg<AutoCompleteBox>("ItemsSource", typeof(IEnumerable), null, (d, e) => ((AutoCompleteBox)d)._list.ItemsSource = (IEnumerable)e.NewValue);
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Reg<AutoCompleteBox>("IsDropDownOpen", typeof(bool), false, (d, e) =>
        {
            var box = (AutoCompleteBox)d;
            if ((bool)e.NewValue) box.Adopt(box._list); else box.Disown(box._list);
        });

        public AutoCompleteBox()
        {
            _list.SelectionChanged += (s, e) => { if (_list.SelectedIndex >= 0) Pick(_list.SelectedItem); };
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public bool IsDropDownOpen { get { return (bool)GetValue(IsDropDownOpenProperty); } set { SetValue(IsDropDownOpenProperty, value); } }
        /// <summary>
        /// SelectedItem can only be set through Pick here. In the toolkit, SelectedItem is a public
        /// read-write property.
        /// </summary>
        public object SelectedItem { get; private set; }

        public event RoutedEventHandler TextChanged;
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Does nothing in this stub. In the toolkit, it tells the box that ItemsSource has been
        /// filled after a Populating event, so the drop-down can be filtered and refreshed.
        /// </summary>
        public void PopulateComplete() { }

        internal override IEnumerable<UIElement> VisualChildren => _templateRoot != null ? base.VisualChildren : _list._parent == this ? new UIElement[] { _list } : None;

        void TextChangedCore()
        {
            TextChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            // Typing something other than the selected suggestion clears the selection.
            if (!_picking && SelectedItem != null && Text != SelectedItem.ToString()) SetSelected(null);
        }

        /// <summary>Picks a suggestion: Text first, then SelectedItem with SelectionChanged; the drop-down closes.</summary>
        internal void Pick(object item)
        {
            _picking = true;
            try { Text = item?.ToString() ?? ""; }
            finally { _picking = false; }
            IsDropDownOpen = false;
            SetSelected(item);
            _list.SelectedIndex = -1;
        }

        internal void PickIndex(int index) => Pick((ItemsSource ?? new object[0]).Cast<object>().ElementAt(index));

        void SetSelected(object item)
        {
            var old = SelectedItem;
            if (Equals(old, item)) return;
            SelectedItem = item;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old != null ? new List<object> { old } : new List<object>(), item != null ? new List<object> { item } : new List<object>()) { OriginalSource = this });
        }
    }
}
