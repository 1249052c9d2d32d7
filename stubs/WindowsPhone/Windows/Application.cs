// Plain stand-in for the phone's Silverlight runtime (application, resources, styles), written for this project.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Xml.Linq;
using WindowsPhone;

namespace System.Windows
{
    public class Application
    {
        internal const double ScreenWidth = 480, ScreenHeight = 800;
        static Application _current;
        ResourceDictionary _resources = new ResourceDictionary();
        UIElement _rootVisual;

        public Application()
        {
            _current = this;
            Host = new SilverlightHost();
        }

        internal static void Reset() => _current = null;

        public static Application Current => _current;

        public SilverlightHost Host { get; private set; }

        public ResourceDictionary Resources
        {
            get { return _resources; }
            set { _resources = value ?? new ResourceDictionary(); }
        }

        /// <summary>Setting it shows the tree: its elements get Loaded.</summary>
        public UIElement RootVisual
        {
            get { return _rootVisual; }
            set
            {
                if (_rootVisual == value) return;
                var old = _rootVisual;
                _rootVisual = value;
                if (old != null) Tree.Leave(old);
                if (value != null) Tree.Enter(value);
            }
        }

        /// <summary>A content file of the installed app (the current directory); null when there is none.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = ComponentPath(uriResource.OriginalString, out _);
            string file = Path.Combine(Directory.GetCurrentDirectory(), Uri.UnescapeDataString(path));
            Stream stream = null;
            if (File.Exists(file)) stream = new MemoryStream(File.ReadAllBytes(file));
            else
                foreach (var assembly in Phone.AppAssemblies)
                    if ((stream = assembly.GetManifestResourceStream(path)) != null) break;
            if (stream == null) return null;
            string extension = Path.GetExtension(path).ToLowerInvariant();
            string type = extension == ".png" ? "image/png" : extension == ".jpg" || extension == ".jpeg" ? "image/jpeg" : extension == ".xml" || extension == ".xaml" ? "text/xml" : "application/octet-stream";
            return new StreamResourceInfo(stream, type);
        }

        /// <summary>"/Asm;component/Path/File.xaml" gives "Path/File.xaml" (and Asm); a leading "/" is dropped.</summary>
        internal static string ComponentPath(string uri, out string assembly)
        {
            assembly = null;
            string path = uri.Split('?', '#')[0];
            int component = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (component >= 0)
            {
                assembly = path.Substring(0, component).TrimStart('/');
                path = path.Substring(component + ";component/".Length);
            }
            return path.TrimStart('/');
        }

        /// <summary>Applies the embedded markup "/Asm;component/Path.xaml" to the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string name;
            string path = ComponentPath(resourceLocator.OriginalString, out name);
            var assemblies = Phone.AppAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()).Concat(new[] { component.GetType().Assembly });
            var assembly = name == null ? component.GetType().Assembly : assemblies.FirstOrDefault(a => a.GetName().Name == name) ?? component.GetType().Assembly;
            using (var stream = assembly.GetManifestResourceStream(path) ?? throw new XamlParseException("No markup resource " + path + " in " + assembly.GetName().Name))
                XamlReader.LoadComponent(component, XDocument.Load(stream, LoadOptions.SetLineInfo).Root);
        }
    }

    public sealed class SilverlightHost
    {
        public Content Content { get; } = new Content();
    }

    public sealed class Content
    {
        /// <summary>
        /// Width and height are fixed at 480 by 800 here for every device and orientation. On the
        /// phone they report the plug-in's content area, which differs on screens of other
        /// resolutions.
        /// </summary>
        public double ActualWidth => Application.ScreenWidth;
        public double ActualHeight => Application.ScreenHeight;
    }

    /// <summary>Keyed resources; the application's also answer with the phone's theme resources.</summary>
    public class ResourceDictionary : DependencyObject, IEnumerable
    {
        readonly Dictionary<object, object> _entries = new Dictionary<object, object>();

        public object this[object key]
        {
            get
            {
                object value;
                return TryGetLocal(key, out value) || (IsApplicationResources && ThemeResources.Dictionary.TryGetLocal(key, out value)) ? value : null;
            }
            set { _entries[key] = value; }
        }

        bool IsApplicationResources => Application.Current != null && Application.Current.Resources == this;

        public void Add(object key, object value) => _entries.Add(key, value);
        public bool Contains(object key) => _entries.ContainsKey(key) || (IsApplicationResources && ThemeResources.Dictionary.Contains(key));
        public void Remove(object key) => _entries.Remove(key);
        public void Clear() => _entries.Clear();
        public int Count => _entries.Count;
        public ICollection Keys => _entries.Keys;
        public ICollection Values => _entries.Values;
        internal bool TryGetLocal(object key, out object value) => _entries.TryGetValue(key, out value);
        public IEnumerator GetEnumerator() => _entries.GetEnumerator();
    }

    [ContentProperty("Setters")]
    public sealed class Style : DependencyObject
    {
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        /// <summary>
        /// Setters is a plain List here, not Silverlight's SetterBaseCollection. The style has no
        /// IsSealed or Seal, so it can still be changed after it has been applied, where
        /// Silverlight throws.
        /// </summary>
        public IList Setters { get; } = new List<SetterBase>();
    }

    public abstract class SetterBase : DependencyObject { }

    [ContentProperty("Value")]
    public sealed class Setter : SetterBase
    {
        DependencyProperty _property;
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }

        /// <summary>In markup the property is named; it is looked up on the style's TargetType when applied.</summary>
        public DependencyProperty Property
        {
            get { return _property; }
            set { _property = value; PropertyName = value?.Name; }
        }
        internal string PropertyName { get; private set; }
        public object Value { get; set; }

        internal void SetName(string name)
        {
            PropertyName = name;
            _property = null;
        }
    }

    /// <summary>The phone's theme resources (dark theme, blue accent) that markup and code look up by name.</summary>
    internal static class ThemeResources
    {
        static ResourceDictionary _dictionary;
        static bool _building;
        internal static void Reset() => _dictionary = null;

        internal static ResourceDictionary Dictionary
        {
            get
            {
                if (_dictionary != null) return _dictionary;
                if (_building) return new ResourceDictionary();
                _building = true;
                try { return _dictionary = (ResourceDictionary)XamlReader.Load(Markup); }
                finally { _building = false; }
            }
        }

        const string Markup = @"<ResourceDictionary xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:sys='clr-namespace:System;assembly=mscorlib'>
  <Color x:Key='PhoneAccentColor'>#FF1BA1E2</Color>
  <SolidColorBrush x:Key='PhoneAccentBrush' Color='#FF1BA1E2'/>
  <SolidColorBrush x:Key='PhoneForegroundBrush' Color='#FFFFFFFF'/>
  <SolidColorBrush x:Key='PhoneBackgroundBrush' Color='#FF000000'/>
  <SolidColorBrush x:Key='PhoneChromeBrush' Color='#FF1F1F1F'/>
  <SolidColorBrush x:Key='PhoneSubtleBrush' Color='#99FFFFFF'/>
  <FontFamily x:Key='PhoneFontFamilyNormal'>Segoe WP</FontFamily>
  <FontFamily x:Key='PhoneFontFamilySemiBold'>Segoe WP Semibold</FontFamily>
  <sys:Double x:Key='PhoneFontSizeSmall'>18.667</sys:Double>
  <sys:Double x:Key='PhoneFontSizeNormal'>20</sys:Double>
  <sys:Double x:Key='PhoneFontSizeMedium'>22.667</sys:Double>
  <sys:Double x:Key='PhoneFontSizeLarge'>32</sys:Double>
  <sys:Double x:Key='PhoneFontSizeExtraLarge'>42.667</sys:Double>
  <Thickness x:Key='PhoneHorizontalMargin'>12,0</Thickness>
  <Thickness x:Key='PhoneMargin'>12</Thickness>
  <Thickness x:Key='PhoneTouchTargetOverhang'>12</Thickness>
  <Style x:Key='PhoneTextBlockBase' TargetType='TextBlock'><Setter Property='FontFamily' Value='Segoe WP'/><Setter Property='FontSize' Value='20'/><Setter Property='Foreground' Value='#FFFFFFFF'/><Setter Property='Margin' Value='12,0,12,0'/></Style>
  <Style x:Key='PhoneTextNormalStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'/>
  <Style x:Key='PhoneTextTitle1Style' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'><Setter Property='FontFamily' Value='Segoe WP SemiLight'/><Setter Property='FontSize' Value='72'/><Setter Property='Margin' Value='9,-7,0,0'/></Style>
  <Style x:Key='PhoneTextTitle2Style' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'><Setter Property='FontFamily' Value='Segoe WP SemiLight'/><Setter Property='FontSize' Value='42.667'/></Style>
  <Style x:Key='PhoneTextLargeStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'><Setter Property='FontSize' Value='32'/></Style>
  <Style x:Key='PhoneTextExtraLargeStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'><Setter Property='FontSize' Value='42.667'/></Style>
  <Style x:Key='PhoneTextSubtleStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'><Setter Property='Foreground' Value='#99FFFFFF'/></Style>
  <Style x:Key='PhoneTextAccentStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'><Setter Property='Foreground' Value='#FF1BA1E2'/></Style>
</ResourceDictionary>";
    }

    /// <summary>The default styles of a control type: its assembly's embedded Themes/Generic.xaml (keyless styles by TargetType).</summary>
    internal static class GenericThemes
    {
        static readonly Dictionary<Assembly, ResourceDictionary> Loaded = new Dictionary<Assembly, ResourceDictionary>();
        internal static void Reset() => Loaded.Clear();

        internal static Style Find(Type key)
        {
            if (key == null) return null;
            ResourceDictionary dictionary;
            if (!Loaded.TryGetValue(key.Assembly, out dictionary))
            {
                using (var stream = key.Assembly.GetManifestResourceStream("Themes/Generic.xaml"))
                {
                    string text = stream == null ? null : new StreamReader(stream).ReadToEnd();
                    Loaded[key.Assembly] = dictionary = text == null ? null : (ResourceDictionary)XamlReader.Load(text);
                }
            }
            object style;
            return dictionary != null && dictionary.TryGetLocal(key, out style) ? style as Style : null;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}
