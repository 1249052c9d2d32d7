// Plain stand-in for the phone's Silverlight runtime (dependency properties), written for this project.
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) : this(null, propertyChangedCallback) { }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public sealed class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        internal readonly string Name;
        internal readonly Type PropertyType;
        internal readonly Type OwnerType;
        internal readonly PropertyMetadata Metadata;
        readonly object _default;

        DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name; PropertyType = propertyType; OwnerType = ownerType; Metadata = metadata;
            object value = metadata?.DefaultValue;
            if (value != null && !propertyType.IsInstanceOfType(value)) value = XamlConvert.Coerce(value, propertyType);
            if (value == null && propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null) value = Activator.CreateInstance(propertyType);
            _default = value;
        }

        internal object DefaultValue => _default;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
            => new DependencyProperty(name, propertyType, ownerType, typeMetadata);

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
            => new DependencyProperty(name, propertyType, ownerType, defaultMetadata);

        /// <summary>Short registration for the stand-in's own properties.</summary>
        internal static DependencyProperty Reg<TOwner>(string name, Type type, object defaultValue = null, PropertyChangedCallback changed = null)
            => new DependencyProperty(name, type, typeof(TOwner), new PropertyMetadata(defaultValue, changed));

        public override string ToString() => OwnerType.Name + "." + Name;
    }

    /// <summary>
    /// Values are kept in three layers: local (also set by bindings and storyboards), style and default style.
    /// </summary>
    public class DependencyObject
    {
        sealed class Entry
        {
            public readonly object[] Layers = { DependencyProperty.UnsetValue, DependencyProperty.UnsetValue, DependencyProperty.UnsetValue };
            public BindingExpression Binding;
        }

        internal const int LocalLayer = 0, StyleLayer = 1, ThemeLayer = 2;
        Dictionary<DependencyProperty, Entry> _values;
        internal List<BindingExpression> _bindings;
        /// <summary>The markup name scope the object was created in.</summary>
        internal NameScope _scope;
        /// <summary>Raised after a dependency property's effective value changed (bindings watch it).</summary>
        internal event Action<DependencyObject, DependencyProperty> ValueChanged;

        public Dispatcher Dispatcher => Dispatcher.Current;

        public bool CheckAccess() => Dispatcher.CheckAccess();

        public object GetValue(DependencyProperty dp)
        {
            Entry entry;
            if (_values != null && _values.TryGetValue(dp, out entry))
                foreach (var value in entry.Layers)
                    if (value != DependencyProperty.UnsetValue) return value;
            return dp.DefaultValue;
        }

        /// <summary>
        /// For a bound property this gives the value the binding last wrote, where Silverlight's
        /// ReadLocalValue gives the BindingExpression itself.
        /// </summary>
        public object ReadLocalValue(DependencyProperty dp)
        {
            Entry entry;
            return _values != null && _values.TryGetValue(dp, out entry) ? entry.Layers[LocalLayer] : DependencyProperty.UnsetValue;
        }

        internal bool HasLocalValue(DependencyProperty dp) => ReadLocalValue(dp) != DependencyProperty.UnsetValue;

        /// <summary>A local value replaces a one-way binding of the property, as on the phone.</summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            var expression = BindingOf(dp);
            if (expression != null && !expression.Updating && expression.ParentBinding.Mode != BindingMode.TwoWay) RemoveBinding(dp);
            SetLayer(dp, LocalLayer, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            RemoveBinding(dp);
            SetLayer(dp, LocalLayer, DependencyProperty.UnsetValue);
        }

        internal void SetLayer(DependencyProperty dp, int layer, object value)
        {
            // A value of another type is converted first (for example, a string set on a double
            // property), where Silverlight's SetValue rejects it with an ArgumentException. Here
            // only a value that cannot be converted throws.
            if (value != DependencyProperty.UnsetValue && value != null && !dp.PropertyType.IsInstanceOfType(value))
                value = XamlConvert.Coerce(value, dp.PropertyType) ?? throw new ArgumentException("Value of type " + value.GetType().Name + " can't be set on " + dp);
            if (_values == null) _values = new Dictionary<DependencyProperty, Entry>();
            Entry entry;
            if (!_values.TryGetValue(dp, out entry)) _values[dp] = entry = new Entry();
            object old = GetValue(dp);
            entry.Layers[layer] = value;
            object now = GetValue(dp);
            if (Equals(old, now)) return;
            dp.Metadata?.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs(dp, old, now));
            ValueChanged?.Invoke(this, dp);
            if (layer == LocalLayer && entry.Binding != null && !entry.Binding.Updating) entry.Binding.WriteBack(now);
        }

        internal void ClearLayer(int layer)
        {
            if (_values == null) return;
            foreach (var pair in new List<KeyValuePair<DependencyProperty, Entry>>(_values))
                if (pair.Value.Layers[layer] != DependencyProperty.UnsetValue) SetLayer(pair.Key, layer, DependencyProperty.UnsetValue);
        }

        internal BindingExpression BindingOf(DependencyProperty dp)
        {
            Entry entry;
            return _values != null && _values.TryGetValue(dp, out entry) ? entry.Binding : null;
        }

        internal BindingExpression AttachBinding(DependencyProperty dp, PropertyInfo clr, Binding binding)
        {
            if (dp != null) RemoveBinding(dp);
            var expression = new BindingExpression(this, dp, clr, binding);
            if (dp != null)
            {
                if (_values == null) _values = new Dictionary<DependencyProperty, Entry>();
                Entry entry;
                if (!_values.TryGetValue(dp, out entry)) _values[dp] = entry = new Entry();
                entry.Binding = expression;
            }
            (_bindings ?? (_bindings = new List<BindingExpression>())).Add(expression);
            expression.Refresh();
            return expression;
        }

        internal void RemoveBinding(DependencyProperty dp)
        {
            Entry entry;
            if (_values == null || !_values.TryGetValue(dp, out entry) || entry.Binding == null) return;
            entry.Binding.Detach();
            _bindings.Remove(entry.Binding);
            entry.Binding = null;
        }

        /// <summary>Re-evaluates the bindings that read the inherited DataContext (or a named element).</summary>
        internal void RefreshBindings(bool contextOnly)
        {
            if (_bindings == null) return;
            foreach (var expression in _bindings.ToArray())
                if (!contextOnly || expression.UsesContext) expression.Refresh();
        }
    }

    /// <summary>The names one markup load (or one template instance) registered.</summary>
    internal sealed class NameScope
    {
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        public void Register(string name, object value) => _names[name] = value;
        public object Find(string name)
        {
            object value;
            return name != null && _names.TryGetValue(name, out value) ? value : null;
        }
    }
}
