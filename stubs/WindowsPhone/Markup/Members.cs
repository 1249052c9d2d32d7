// Plain stand-in for the phone's Silverlight runtime (member lookup and value conversion for markup, bindings and
// storyboards), written for this project.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Xml.Linq;
using WindowsPhone;

namespace System.Windows.Markup
{
    internal static class Members
    {
        const BindingFlags Instance = BindingFlags.Public | BindingFlags.Instance;
        static readonly Dictionary<(Type, string), PropertyInfo> Props = new Dictionary<(Type, string), PropertyInfo>();
        static readonly Dictionary<(Type, string), DependencyProperty> Dps = new Dictionary<(Type, string), DependencyProperty>();

        internal static void Reset()
        {
            lock (Props) Props.Clear();
            lock (Dps) Dps.Clear();
        }

        /// <summary>The most derived public instance property of that name (hidden ones are skipped).</summary>
        internal static PropertyInfo Prop(Type type, string name)
        {
            lock (Props)
            {
                PropertyInfo found;
                if (Props.TryGetValue((type, name), out found)) return found;
                for (var t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetProperties(Instance | BindingFlags.DeclaredOnly).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                return Props[(type, name)] = found;
            }
        }

        /// <summary>The static field NameProperty on the type or a base type.</summary>
        internal static DependencyProperty Dp(Type type, string name)
        {
            if (type == null || name == null) return null;
            lock (Dps)
            {
                DependencyProperty found;
                if (Dps.TryGetValue((type, name), out found)) return found;
                for (var t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null) as DependencyProperty;
                return Dps[(type, name)] = found;
            }
        }

        internal static EventInfo Event(Type type, string name) => type.GetEvent(name, Instance);

        /// <summary>An instance method of that name, of any access, on the type or a base type.</summary>
        internal static MethodInfo Handler(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
                if (method != null) return method;
            }
            return null;
        }

        /// <summary>Reads one step of a property path: a CLR property, else an (attached) dependency property.</summary>
        internal static bool TryGetPath(object source, string owner, string name, out object value)
        {
            value = null;
            if (source == null) return false;
            var property = Prop(source.GetType(), name);
            if (property != null)
            {
                try { value = property.GetValue(source); return true; }
                catch (Exception) { return false; }
            }
            var d = source as DependencyObject;
            var dp = d == null ? null : Dp(source.GetType(), name) ?? Dp(OwnerType(owner), name);
            if (dp == null) return false;
            value = d.GetValue(dp);
            return true;
        }

        /// <summary>A type named in a path's "(Owner.Property)" step, looked up in the presentation namespaces.</summary>
        internal static Type OwnerType(string owner)
        {
            if (owner == null) return null;
            int colon = owner.IndexOf(':');
            if (colon >= 0) owner = owner.Substring(colon + 1);
            return XamlReader.PresentationType(owner);
        }

        /// <summary>Sets a CLR property by name, converting the value to its type.</summary>
        internal static void SetProperty(object target, string name, object value)
        {
            var property = Prop(target.GetType(), name) ?? throw new XamlParseException("No property " + name + " on " + target.GetType().Name);
            property.SetValue(target, XamlConvert.Coerce(value, property.PropertyType));
        }
    }

    /// <summary>Turns markup text (and values of other types) into the type a property wants.</summary>
    internal static class XamlConvert
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The value as the type, or null when it can't be converted.</summary>
        internal static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            try
            {
                var underlying = Nullable.GetUnderlyingType(type) ?? type;
                if (underlying.IsInstanceOfType(value)) return value;
                if (underlying == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
                if (value is string text) return FromString(text, type, null);
                if (underlying.IsEnum && value is IConvertible) return Enum.ToObject(underlying, value);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying)) return Convert.ChangeType(value, underlying, Inv);
                if (value is Uri uri && typeof(ImageSource).IsAssignableFrom(type)) return Image(uri);
            }
            catch (Exception) { }
            return null;
        }

        internal static ImageSource Image(Uri uri)
        {
            return new System.Windows.Media.Imaging.BitmapImage(uri);
        }

        static double[] Numbers(string s) => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, Inv)).ToArray();

        internal static object FromString(string s, Type type, XElement where)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (s.Length == 0) return null;
                type = underlying;
            }
            if (type == typeof(string) || type == typeof(object)) return s;
            string t = s.Trim();
            if (type.IsEnum) return Enum.Parse(type, t, true);
            if (type == typeof(double)) return t == "Auto" || t == "NaN" ? double.NaN : t == "Infinity" ? double.PositiveInfinity : double.Parse(t, Inv);
            if (type == typeof(bool)) return bool.Parse(t);
            if (typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(t, type, Inv);
            if (type == typeof(Thickness))
            {
                var n = Numbers(t);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(CornerRadius))
            {
                var n = Numbers(t);
                return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(Point)) { var n = Numbers(t); return new Point(n[0], n[1]); }
            if (type == typeof(Color)) return ParseColor(t);
            if (type.IsAssignableFrom(typeof(SolidColorBrush))) return new SolidColorBrush(ParseColor(t));
            if (type == typeof(Uri)) return new Uri(t, UriKind.RelativeOrAbsolute);
            if (type.IsAssignableFrom(typeof(ImageSource))) return Image(new Uri(t, UriKind.RelativeOrAbsolute));
            if (type == typeof(GridLength))
            {
                if (t == "Auto") return GridLength.Auto;
                if (t.EndsWith("*")) return new GridLength(t == "*" ? 1 : double.Parse(t.TrimEnd('*'), Inv), GridUnitType.Star);
                return new GridLength(double.Parse(t, Inv));
            }
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(t, Inv);
            if (type == typeof(Duration)) return t == "Automatic" ? Duration.Automatic : t == "Forever" ? Duration.Forever : new Duration(TimeSpan.Parse(t, Inv));
            if (type == typeof(PropertyPath)) return new PropertyPath(t);
            if (type == typeof(FontFamily)) return new FontFamily(t);
            if (type == typeof(Type)) return XamlReader.ResolveTypeName(t, where);
            // A dependency property named in markup comes out null in this stub, unlike
            // Silverlight's parser, which resolves the name to the property, as in a Setter's
            // Property.
            if (type == typeof(DependencyProperty)) return null;
            throw new XamlParseException("Can't convert \"" + s + "\" to " + type.Name);
        }

        internal static Color ParseColor(string s)
        {
            if (s.StartsWith("#"))
            {
                string hex = s.Substring(1);
                if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length == 6) hex = "FF" + hex;
                uint v = uint.Parse(hex, NumberStyles.HexNumber, Inv);
                return Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            var named = typeof(Colors).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)
                ?? throw new XamlParseException("Unknown color " + s);
            return (Color)named.GetValue(null);
        }
    }
}
