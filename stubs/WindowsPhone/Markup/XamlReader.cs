// Plain stand-in for the phone's Silverlight runtime (the markup reader behind XamlReader.Load and
// Application.LoadComponent), written for this project.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml;
using System.Xml.Linq;
using WindowsPhone;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>One load of markup: the component whose methods handle events, the name scope, what is being built.</summary>
    internal sealed class XamlContext
    {
        public object Root;
        public NameScope Scope = new NameScope();
        public readonly List<object> Stack = new List<object>();
        /// <summary>Objects whose resources were visible where a template was defined (innermost first).</summary>
        public IList<object> Outer = new object[0];
        public DependencyObject TemplatedParent;
        public readonly List<BindingExpression> Pending = new List<BindingExpression>();
    }

    public static class XamlReader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string Presentation2007 = "http://schemas.microsoft.com/client/2007";
        const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] Namespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media",
            "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Documents",
            "System.Windows.Data", "Microsoft.Phone.Controls",
        };
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        internal static void Reset()
        {
            lock (Types) Types.Clear();
        }

        /// <summary>Builds the objects the markup describes and returns the root.</summary>
        public static object Load(string xaml)
        {
            var root = XElement.Parse(xaml, LoadOptions.SetLineInfo);
            var context = new XamlContext();
            var result = Create(root, context);
            if (result is FrameworkElement element) element._ownScope = context.Scope;
            Finish(context);
            return result;
        }

        /// <summary>Applies the root element's attributes and content to the component itself.</summary>
        internal static void LoadComponent(object component, XElement root)
        {
            var context = new XamlContext { Root = component };
            if (component is FrameworkElement element) element._ownScope = context.Scope;
            Fill(component, root, context);
            Finish(context);
        }

        /// <summary>Makes one instance of a template's content, with its own name scope.</summary>
        internal static FrameworkElement Instantiate(FrameworkTemplate template, DependencyObject templatedParent, out NameScope scope)
        {
            var context = new XamlContext { Root = template.Root, Outer = template.Holders, TemplatedParent = templatedParent };
            scope = context.Scope;
            if (template.Xml == null) return null;
            var result = Create(template.Xml, context) as FrameworkElement;
            Finish(context);
            return result;
        }

        static void Finish(XamlContext context)
        {
            foreach (var expression in context.Pending) expression.Refresh();
        }

        static XamlParseException Error(string message, XElement at) => new XamlParseException(message + Where(at));

        internal static object Create(XElement x, XamlContext c)
        {
            var type = ResolveType(x.Name, x);
            if (type.IsValueType || type == typeof(string) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return XamlConvert.FromString(Normalize(x.Value), type, x);
            if (typeof(FrameworkTemplate).IsAssignableFrom(type))
            {
                var template = (FrameworkTemplate)Activator.CreateInstance(type);
                template.Xml = x.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains(".") && Known(e.Name.NamespaceName));
                template.Root = c.Root;
                template.Holders = c.Stack.AsEnumerable().Reverse().Concat(c.Outer).ToList();
                var target = x.Attribute("TargetType");
                if (target != null && template is ControlTemplate control) control.TargetType = ResolveTypeName(target.Value, x);
                return template;
            }
            object obj;
            try { obj = Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw new XamlParseException("Creating " + type.Name + " failed: " + e.InnerException.Message, e.InnerException); }
            if (c.TemplatedParent != null)
            {
                if (obj is ItemsPresenter presenter && c.TemplatedParent is ItemsControl owner) presenter.Owner = owner;
            }
            Fill(obj, x, c);
            if (obj is ContentPresenter content && c.TemplatedParent is ContentControl parent)
            {
                // A presenter without its own Content shows the templated parent's.
                if (!content.HasLocalValue(ContentPresenter.ContentProperty) && content.BindingOf(ContentPresenter.ContentProperty) == null)
                    content.SetBinding(ContentPresenter.ContentProperty, new Binding("Content") { Source = parent });
                if (!content.HasLocalValue(ContentPresenter.ContentTemplateProperty) && content.BindingOf(ContentPresenter.ContentTemplateProperty) == null)
                    content.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("ContentTemplate") { Source = parent });
            }
            return obj;
        }

        /// <summary>
        /// Elements and attributes with no namespace at all are accepted here, so markup whose root
        /// declares no default namespace still loads; Silverlight's XamlReader.Load rejects such
        /// markup.
        /// </summary>
        static bool Known(string ns) => ns == "" || ns == Presentation || ns == Presentation2007 || ns == X || ns.StartsWith("clr-namespace:") || ns.StartsWith("using:");

        static void Fill(object obj, XElement x, XamlContext c)
        {
            c.Stack.Add(obj);
            try
            {
                if (obj is DependencyObject d && d._scope == null) d._scope = c.Scope;
                foreach (var a in x.Attributes())
                {
                    if (a.IsNamespaceDeclaration) continue;
                    string ns = a.Name.NamespaceName;
                    if (ns == X)
                    {
                        if (a.Name.LocalName == "Name") Register(obj, a.Value, c);
                        continue;
                    }
                    if (!Known(ns)) continue;
                    try { SetAttribute(obj, x, a, c); }
                    catch (XamlParseException) { throw; }
                    catch (Exception e) { throw new XamlParseException("Setting " + a.Name.LocalName + "=\"" + a.Value + "\" failed: " + e.Message + Where(x), e); }
                }
                var items = new List<(object Value, XElement Xml)>();
                var text = new StringBuilder();
                foreach (var node in x.Nodes())
                {
                    if (node is XText t) text.Append(t.Value);
                    else if (node is XElement e && Known(e.Name.NamespaceName))
                    {
                        if (e.Name.LocalName.Contains(".")) SetPropertyElement(obj, e, c);
                        else if (obj is ResourceDictionary entries) { var entry = Create(e, c); entries.Add(Key(entry, e), entry); }
                        else items.Add((Create(e, c), e));
                    }
                }
                // A TextBlock whose children are all inlines gets only their flattened plain text,
                // with a LineBreak turned into a newline, so any formatting set on a Run is lost.
                // Silverlight keeps the Run and LineBreak objects in the TextBlock's Inlines
                // collection.
                if (obj is TextBlock block && items.Count > 0 && items.All(i => i.Value is Inline))
                {
                    block.Text = InlineText(x);
                    return;
                }
                string content = Normalize(text.ToString());
                if (items.Count > 0 || content.Length > 0) SetContent(obj, x, items, content, c);
            }
            finally { c.Stack.RemoveAt(c.Stack.Count - 1); }
        }

        static string Where(XElement x) => x is IXmlLineInfo line && line.HasLineInfo() ? " [line " + line.LineNumber + " at <" + x.Name.LocalName + ">]" : "";

        static string Normalize(string text) => Regex.Replace(text, @"\s+", " ").Trim();

        static string InlineText(XElement x)
        {
            var sb = new StringBuilder();
            foreach (var node in x.Nodes())
            {
                if (node is XText t) sb.Append(Regex.Replace(t.Value, @"\s+", " "));
                else if (node is XElement e && e.Name.LocalName == "LineBreak") sb.Append('\n');
                else if (node is XElement run) sb.Append((string)run.Attribute("Text") ?? run.Value);
            }
            return sb.ToString().Trim();
        }

        static void Register(object obj, string name, XamlContext c)
        {
            c.Scope.Register(name, obj);
            var property = Members.Prop(obj.GetType(), "Name");
            if (property != null && property.CanWrite && property.PropertyType == typeof(string)) property.SetValue(obj, name);
        }

        static void SetAttribute(object obj, XElement x, XAttribute a, XamlContext c)
        {
            string name = a.Name.LocalName;
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                string ns = a.Name.NamespaceName == "" ? x.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName;
                var owner = ResolveType(XName.Get(name.Substring(0, dot), ns), x);
                SetMember(obj, owner, name.Substring(dot + 1), Value(a.Value, x, c), x, c);
                return;
            }
            if (obj is Setter setter && name == "Property")
            {
                // Named on the style's TargetType, or as "Owner.Property".
                string property = a.Value.Trim();
                Type target = c.Stack.OfType<Style>().LastOrDefault()?.TargetType;
                int ownerDot = property.IndexOf('.');
                if (ownerDot > 0) { target = ResolveTypeName(property.Substring(0, ownerDot), x); property = property.Substring(ownerDot + 1); }
                var dp = Members.Dp(target, property);
                if (dp != null) setter.Property = dp; else setter.SetName(property);
                return;
            }
            if (name == "Name" && obj is FrameworkElement)
            {
                Register(obj, a.Value, c);
                return;
            }
            var evt = Members.Event(obj.GetType(), name);
            if (evt != null)
            {
                if (c.Root == null) throw Error("The event " + name + " needs a component to handle it", x);
                var method = Members.Handler(c.Root.GetType(), a.Value) ?? throw Error("No method " + a.Value + " on " + c.Root.GetType().Name, x);
                evt.AddEventHandler(obj, Delegate.CreateDelegate(evt.EventHandlerType, method.IsStatic ? null : c.Root, method));
                return;
            }
            SetMember(obj, null, name, Value(a.Value, x, c), x, c);
        }

        static object Value(string text, XElement x, XamlContext c)
        {
            if (text.StartsWith("{}")) return text.Substring(2);
            if (!text.StartsWith("{")) return text;
            int i = 0;
            return Markup(text, ref i, x, c);
        }

        static object ConvertTo(object value, Type type, XElement x)
        {
            if (value is string s) return XamlConvert.FromString(s, type, x);
            return XamlConvert.Coerce(value, type) ?? value;
        }

        /// <summary>Sets a property (owner null or the object's own type) or an attached property of owner.</summary>
        static void SetMember(object obj, Type owner, string name, object value, XElement x, XamlContext c)
        {
            var type = obj.GetType();
            if (owner == null || owner.IsInstanceOfType(obj))
            {
                var property = Members.Prop(type, name);
                var dp = obj is DependencyObject ? Members.Dp(type, name) : null;
                if (value is Binding binding && (dp != null || property != null))
                {
                    if (!(obj is DependencyObject target)) throw Error("Bindings need a DependencyObject", x);
                    var expression = target.AttachBinding(dp, dp == null ? property : null, binding);
                    if (binding.ElementName != null && !expression.Resolved) c.Pending.Add(expression);
                    return;
                }
                if (property != null && property.CanWrite) { property.SetValue(obj, ConvertTo(value, property.PropertyType, x)); return; }
                if (dp != null) { ((DependencyObject)obj).SetValue(dp, ConvertTo(value, dp.PropertyType, x)); return; }
                if (owner == null) throw Error("Unknown member " + name + " on " + type.Name, x);
            }
            var attached = Members.Dp(owner, name);
            if (value is Binding b && attached != null && obj is DependencyObject bound)
            {
                bound.AttachBinding(attached, null, b);
                return;
            }
            var setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
            if (setter != null && setter.GetParameters().Length == 2)
            {
                setter.Invoke(null, new[] { obj, ConvertTo(value, setter.GetParameters()[1].ParameterType, x) });
                return;
            }
            if (attached != null && obj is DependencyObject holder) { holder.SetValue(attached, ConvertTo(value, attached.PropertyType, x)); return; }
            throw Error("Unknown member " + owner.Name + "." + name, x);
        }

        static void SetPropertyElement(object obj, XElement e, XamlContext c)
        {
            string local = e.Name.LocalName;
            int dot = local.IndexOf('.');
            var owner = ResolveType(XName.Get(local.Substring(0, dot), e.Name.NamespaceName), e);
            string name = local.Substring(dot + 1);
            // Resources are added one by one, so that later ones can use earlier ones.
            var property = owner.IsInstanceOfType(obj) ? Members.Prop(obj.GetType(), name) : null;
            if (property?.PropertyType == typeof(ResourceDictionary) && property.GetValue(obj) is ResourceDictionary resources
                && !(e.Elements().Count() == 1 && e.Elements().First().Name.LocalName == "ResourceDictionary"))
            {
                foreach (var v in e.Elements().Where(v => Known(v.Name.NamespaceName))) { var entry = Create(v, c); resources.Add(Key(entry, v), entry); }
                return;
            }
            var values = e.Elements().Where(v => Known(v.Name.NamespaceName)).Select(v => (Create(v, c), v)).ToList();
            if (values.Count == 0)
            {
                string text = Normalize(e.Value);
                if (text.Length > 0) SetMember(obj, owner, name, text, e, c);
                return;
            }
            AddValues(obj, owner, name, values, e, c);
        }

        /// <summary>Sets one value, or adds values to a collection (or a resource dictionary) the property holds.</summary>
        static void AddValues(object obj, Type owner, string name, List<(object Value, XElement Xml)> values, XElement x, XamlContext c)
        {
            bool attached = owner != null && !owner.IsInstanceOfType(obj);
            object current = null;
            Type type = null;
            bool writable;
            try
            {
                if (!attached)
                {
                    var property = Members.Prop(obj.GetType(), name) ?? throw Error("Unknown member " + name + " on " + obj.GetType().Name, x);
                    type = property.PropertyType;
                    writable = property.CanWrite;
                    current = property.GetValue(obj);
                }
                else
                {
                    var getter = owner.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static);
                    type = getter?.ReturnType;
                    writable = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static) != null;
                    current = getter?.Invoke(null, new[] { obj });
                }
            }
            catch (XamlParseException) { throw; }
            catch (Exception) { writable = true; }
            bool single = values.Count == 1 && type != null && type.IsInstanceOfType(values[0].Value);
            if (current is ResourceDictionary dictionary && !(single && writable))
            {
                foreach (var v in values) dictionary.Add(Key(v.Value, v.Xml), v.Value);
                return;
            }
            if (current is IList list && !(single && writable))
            {
                foreach (var v in values) list.Add(v.Value);
                return;
            }
            if (values.Count != 1) throw Error(name + " takes one value", x);
            SetMember(obj, owner, name, values[0].Value, x, c);
        }

        static object Key(object value, XElement x)
        {
            var key = x.Attribute(XName.Get("Key", X)) ?? x.Attribute(XName.Get("Name", X));
            if (key != null) return key.Value;
            if (value is Style style && style.TargetType != null) return style.TargetType;
            throw Error("A resource needs an x:Key", x);
        }

        static void SetContent(object obj, XElement x, List<(object Value, XElement Xml)> items, string text, XamlContext c)
        {
            if (obj is ResourceDictionary dictionary)
            {
                foreach (var v in items) dictionary.Add(Key(v.Value, v.Xml), v.Value);
                return;
            }
            if (obj is Paragraph && text.Length > 0) items.Add((new Run { Text = text }, x));
            string property = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            if (property == null)
            {
                if (obj is IList list) { foreach (var v in items) list.Add(v.Value); return; }
                throw Error(obj.GetType().Name + " takes no content", x);
            }
            if (items.Count == 0) SetMember(obj, null, property, text, x, c);
            else AddValues(obj, null, property, items, x, c);
        }

        static object Markup(string s, ref int i, XElement x, XamlContext c)
        {
            i++;
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}') i++;
            string name = s.Substring(start, i - start);
            var positional = new List<object>();
            var named = new List<KeyValuePair<string, object>>();
            while (true)
            {
                while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == ',')) i++;
                if (i >= s.Length) throw Error("Unclosed markup extension " + s, x);
                if (s[i] == '}') { i++; break; }
                if (s[i] == '{') { positional.Add(Markup(s, ref i, x, c)); continue; }
                string token = Token(s, ref i);
                if (i < s.Length && s[i] == '=')
                {
                    i++;
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    named.Add(new KeyValuePair<string, object>(token, i < s.Length && s[i] == '{' ? Markup(s, ref i, x, c) : Token(s, ref i)));
                }
                else positional.Add(token);
            }
            return Extension(name, positional, named, x, c);
        }

        static string Token(string s, ref int i)
        {
            var sb = new StringBuilder();
            while (i < s.Length)
            {
                char ch = s[i];
                if (ch == '\'')
                {
                    int end = s.IndexOf('\'', i + 1);
                    sb.Append(s, i + 1, end - i - 1);
                    i = end + 1;
                    continue;
                }
                if (ch == '\\' && i + 1 < s.Length) { sb.Append(s[i + 1]); i += 2; continue; }
                if (ch == '=' || ch == ',' || ch == '}') break;
                sb.Append(ch);
                i++;
            }
            return sb.ToString().Trim();
        }

        static object Extension(string name, List<object> positional, List<KeyValuePair<string, object>> named, XElement x, XamlContext c)
        {
            int colon = name.IndexOf(':');
            bool isX = colon > 0 && x.GetNamespaceOfPrefix(name.Substring(0, colon))?.NamespaceName == X;
            string local = colon > 0 ? name.Substring(colon + 1) : name;
            if (local.EndsWith("Extension")) local = local.Substring(0, local.Length - 9);
            object First(string key) => positional.Count > 0 ? positional[0] : named.FirstOrDefault(n => n.Key == key).Value;
            switch (local)
            {
                case "StaticResource":
                    return FindResource(First("ResourceKey"), x, c);
                case "Binding":
                    var binding = new Binding(positional.Count > 0 ? (string)positional[0] : null);
                    foreach (var n in named) Members.SetProperty(binding, n.Key, n.Value is string text ? XamlConvert.FromString(text, Members.Prop(typeof(Binding), n.Key)?.PropertyType ?? typeof(object), x) : n.Value);
                    return binding;
                case "TemplateBinding":
                    return c.TemplatedParent == null ? null : new Binding((string)First("Property")) { Source = c.TemplatedParent };
                case "Null" when isX:
                    return null;
                case "Type" when isX:
                    return ResolveTypeName((string)First("TypeName"), x);
            }
            // Only these extensions are known, so {RelativeSource ...} (for example inside a
            // Binding) ends up here and throws; Silverlight supports RelativeSource with Self and
            // TemplatedParent.
            throw Error("Unknown markup extension {" + name + "}", x);
        }

        /// <summary>Resources of the elements being built (innermost first), of where a template was defined, of the application, of the theme.</summary>
        static object FindResource(object key, XElement x, XamlContext c)
        {
            foreach (var holder in c.Stack.AsEnumerable().Reverse().Concat(c.Outer))
            {
                var dictionary = holder as ResourceDictionary ?? (holder as FrameworkElement)?.ResourcesIfAny ?? (holder as Application)?.Resources;
                object value;
                if (dictionary != null && dictionary.TryGetLocal(key, out value)) return value;
            }
            object found;
            if (Application.Current != null && Application.Current.Resources.TryGetLocal(key, out found)) return found;
            if (ThemeResources.Dictionary.TryGetLocal(key, out found)) return found;
            throw Error("No resource named " + key, x);
        }

        internal static Type PresentationType(string name)
        {
            lock (Types)
            {
                Type type;
                if (Types.TryGetValue(name, out type)) return type;
                type = Namespaces.Select(ns => Phone.FindType(ns + "." + name)).FirstOrDefault(t => t != null);
                return Types[name] = type;
            }
        }

        internal static Type ResolveType(XName name, XElement where)
        {
            string ns = name.NamespaceName, local = name.LocalName;
            Type type;
            if (ns == "" || ns == Presentation || ns == Presentation2007) type = PresentationType(local);
            else if (ns.StartsWith("clr-namespace:") || ns.StartsWith("using:"))
            {
                string clr = ns.Substring(ns.IndexOf(':') + 1);
                int semicolon = clr.IndexOf(';');
                if (semicolon >= 0) clr = clr.Substring(0, semicolon);
                type = Phone.FindType(clr + "." + local);
            }
            else type = null;
            return type ?? throw Error("Unknown type " + local + " (" + ns + ")", where);
        }

        /// <summary>"prefix:Name" or "Name" (presentation namespace) as a type.</summary>
        internal static Type ResolveTypeName(string text, XElement where)
        {
            int colon = text.IndexOf(':');
            if (colon < 0) return ResolveType(XName.Get(text, where?.GetDefaultNamespace().NamespaceName ?? Presentation), where);
            var ns = where?.GetNamespaceOfPrefix(text.Substring(0, colon)) ?? throw new XamlParseException("Unknown prefix in " + text);
            return ResolveType(ns + text.Substring(colon + 1), where);
        }
    }
}
