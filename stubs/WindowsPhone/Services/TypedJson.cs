// Plain stand-in support, written for this project: keeps a value as its type name plus System.Text.Json text
// (for IsolatedStorageSettings and SharpSerializer), and wires the services to the host bridge.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace WindowsPhone
{
    /// <summary>
    /// A value is written as {"type": assembly-qualified name, "value": JSON, "extra": {...}}; "extra" holds the
    /// settable properties a collection subclass adds (JSON keeps only a collection's items). Members typed object
    /// are written the same way, so they come back as their own types.
    /// </summary>
    internal static class TypedJson
    {
        static JsonSerializerOptions _options = NewOptions();

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Init()
        {
            Phone.OnReset(() => _options = NewOptions());
            Phone.OnReset(System.IO.IsolatedStorage.IsolatedStorageSettings.Reset);
            Phone.OnReset(Microsoft.Devices.Sensors.Accelerometer.StopAll);
            Phone.OnReset(Microsoft.Phone.Tasks.PhotoChooserTask.Forget);
            Phone.OnReset(() => Microsoft.Phone.Shell.SystemTray.ProgressIndicator = null);
        }
#pragma warning restore CA2255

        static JsonSerializerOptions NewOptions()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(SkipUiMembers);
            return new JsonSerializerOptions
            {
                IncludeFields = true, ReferenceHandler = ReferenceHandler.IgnoreCycles, TypeInfoResolver = resolver, Converters = { new ObjectConverter() }
            };
        }

        /// <summary>Delegates, commands and UI objects a data class holds are not data; they are left out.</summary>
        static void SkipUiMembers(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                var type = info.Properties[i].PropertyType;
                if (typeof(Delegate).IsAssignableFrom(type) || typeof(System.Windows.DependencyObject).IsAssignableFrom(type)
                    || typeof(System.Windows.Input.ICommand).IsAssignableFrom(type))
                    info.Properties.RemoveAt(i);
            }
        }

        public static JsonObject ToNode(object value)
        {
            if (value == null) return null;
            var type = value.GetType();
            var node = new JsonObject { ["type"] = type.AssemblyQualifiedName, ["value"] = JsonSerializer.SerializeToNode(value, type, _options) };
            var extra = ExtraProperties(type);
            if (extra.Length > 0) node["extra"] = new JsonObject(extra.Select(p => new KeyValuePair<string, JsonNode>(p.Name, ToNode(p.GetValue(value)))));
            return node;
        }

        public static object FromNode(JsonNode node)
        {
            if (!(node is JsonObject tagged) || !tagged.ContainsKey("type")) return node?.Deserialize<JsonElement>();
            string name = (string)tagged["type"];
            var type = ResolveType(name) ?? throw new TypeLoadException("Type not found: " + name);
            var value = tagged["value"]?.Deserialize(type, _options);
            if (value != null && tagged["extra"] is JsonObject extra)
                foreach (var pair in extra) type.GetProperty(pair.Key)?.SetValue(value, FromNode(pair.Value));
            return value;
        }

        static PropertyInfo[] ExtraProperties(Type type)
        {
            if (type == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(type) || typeof(IDictionary).IsAssignableFrom(type)) return Array.Empty<PropertyInfo>();
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.DeclaringType.Assembly.GetName().Name.StartsWith("System"))
                .ToArray();
        }

        /// <summary>
        /// Resolves an assembly-qualified name, matching assemblies by simple name and the running app's first, since
        /// the app may have been loaded again in a new load context.
        /// </summary>
        public static Type ResolveType(string name)
        {
            return Type.GetType(name, FindAssembly, (assembly, typeName, ignoreCase) =>
                assembly != null ? assembly.GetType(typeName, false, ignoreCase) : Phone.FindType(typeName) ?? Type.GetType(typeName, false, ignoreCase), false);
        }

        static Assembly FindAssembly(AssemblyName name)
        {
            var own = typeof(TypedJson).Assembly;
            var found = Phone.AppAssemblies.FirstOrDefault(a => a.GetName().Name == name.Name)
                ?? (own.GetName().Name == name.Name ? own : AppDomain.CurrentDomain.GetAssemblies().LastOrDefault(a => a.GetName().Name == name.Name));
            if (found != null) return found;
            try { return (AssemblyLoadContext.GetLoadContext(own) ?? AssemblyLoadContext.Default).LoadFromAssemblyName(new AssemblyName(name.Name)); }
            catch (Exception) { return null; }
        }

        sealed class ObjectConverter : JsonConverter<object>
        {
            public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => FromNode(JsonNode.Parse(ref reader));

            public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
            {
                var node = ToNode(value);
                if (node == null) writer.WriteNullValue(); else node.WriteTo(writer);
            }
        }
    }
}
