// Plain stand-in for the phone's Silverlight runtime (data binding), written for this project.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Markup;
using WindowsPhone;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Only a path, source, element name, mode, converter and converter parameter exist here;
    /// Silverlight's Binding also carries RelativeSource and validation settings such as
    /// ValidatesOnExceptions and NotifyOnValidationError.
    /// </summary>
    public class Binding
    {
        public Binding() { Mode = BindingMode.OneWay; }
        public Binding(string path) : this() { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    /// <summary>
    /// Keeps one target property up to date with its source path. Failures (no source, a missing property, a
    /// value that can't be converted, a converter that throws) are silent and leave the target at its default.
    /// </summary>
    public sealed class BindingExpression
    {
        readonly DependencyObject _target;
        readonly DependencyProperty _property;
        readonly PropertyInfo _clrProperty;
        readonly List<Action> _unhook = new List<Action>();
        bool _detached;
        internal bool Updating;
        internal bool Resolved;

        internal BindingExpression(DependencyObject target, DependencyProperty property, PropertyInfo clrProperty, Binding binding)
        {
            _target = target; _property = property; _clrProperty = clrProperty; ParentBinding = binding;
        }

        /// <summary>
        /// Silverlight's BindingExpression also offers DataItem and a public UpdateSource(); this
        /// stub exposes just ParentBinding, and copies a value back to the source through the
        /// internal WriteBack.
        /// </summary>
        public Binding ParentBinding { get; private set; }

        Type TargetType => _property?.PropertyType ?? _clrProperty.PropertyType;

        internal bool UsesContext => ParentBinding.Source == null && ParentBinding.ElementName == null;

        internal void Detach()
        {
            _detached = true;
            Unhook();
        }

        void Unhook()
        {
            foreach (var undo in _unhook) undo();
            _unhook.Clear();
        }

        object Root()
        {
            var b = ParentBinding;
            var element = _target as FrameworkElement;
            if (b.Source != null) return b.Source;
            if (b.ElementName != null) return element?.FindName(b.ElementName);
            if (element == null) return null;
            if (_property == FrameworkElement.DataContextProperty) return (element._parent as FrameworkElement)?.DataContext;
            return element.DataContext;
        }

        internal void Refresh()
        {
            if (_detached) return;
            Unhook();
            object value = Root();
            bool ok = value != null;
            Resolved = ok;
            var steps = ParentBinding.Path?.Steps ?? new (string, string)[0];
            for (int i = 0; ok && i < steps.Length; i++)
            {
                Hook(value, steps[i].Name);
                ok = Members.TryGetPath(value, steps[i].Owner, steps[i].Name, out value) && (value != null || i == steps.Length - 1);
            }
            if (ok && ParentBinding.Converter != null)
            {
                try { value = ParentBinding.Converter.Convert(value, TargetType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture); }
                catch (Exception) { ok = false; }
            }
            if (ok && value != null && !TargetType.IsInstanceOfType(value))
            {
                value = XamlConvert.Coerce(value, TargetType);
                ok = value != null;
            }
            if (ok && value == null && TargetType.IsValueType && Nullable.GetUnderlyingType(TargetType) == null) ok = false;
            Updating = true;
            try
            {
                if (_property != null)
                    _target.SetLayer(_property, DependencyObject.LocalLayer, ok ? value : DependencyProperty.UnsetValue);
                else if (ok)
                    _clrProperty.SetValue(_target, value);
            }
            finally { Updating = false; }
        }

        void Hook(object source, string name)
        {
            if (source is INotifyPropertyChanged notifying)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) UiThread.Run(Refresh);
                };
                notifying.PropertyChanged += handler;
                _unhook.Add(() => notifying.PropertyChanged -= handler);
            }
            if (source is DependencyObject d)
            {
                Action<DependencyObject, DependencyProperty> handler = (s, dp) => { if (dp.Name == name) Refresh(); };
                d.ValueChanged += handler;
                _unhook.Add(() => d.ValueChanged -= handler);
            }
        }

        /// <summary>A two-way binding copies the target's new value back to the source property.</summary>
        internal void WriteBack(object value)
        {
            if (ParentBinding.Mode != BindingMode.TwoWay || _detached) return;
            try
            {
                object source = Root();
                var steps = ParentBinding.Path?.Steps ?? new (string, string)[0];
                if (source == null || steps.Length == 0) return;
                for (int i = 0; i < steps.Length - 1 && source != null; i++)
                    if (!Members.TryGetPath(source, steps[i].Owner, steps[i].Name, out source)) return;
                if (source == null) return;
                var last = steps[steps.Length - 1];
                var property = Members.Prop(source.GetType(), last.Name);
                if (property == null || !property.CanWrite) return;
                if (ParentBinding.Converter != null)
                    value = ParentBinding.Converter.ConvertBack(value, property.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
                if (value != null && !property.PropertyType.IsInstanceOfType(value)) value = XamlConvert.Coerce(value, property.PropertyType);
                Updating = true;
                property.SetValue(source, value);
            }
            catch (Exception) { }
            finally { Updating = false; }
        }
    }
}
