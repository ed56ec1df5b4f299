// Stand-in for the Unity engine: UnityEngine.Resources. A prefab is a JSON file
// <AppContext.BaseDirectory>/Resources/<name>.json (format in the project's contract), read with
// System.Text.Json into a GameObject that is not in the scene and that Instantiate copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<string, GameObject> s_Cache = new Dictionary<string, GameObject>();

        public static Object Load(string path)
        {
            GameObject prefab;
            if (s_Cache.TryGetValue(path, out prefab)) return prefab;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            prefab = PrefabLoader.Load(File.ReadAllText(file), Path.GetFileName(path));
            s_Cache[path] = prefab;
            return prefab;
        }

        /// <summary>
        /// No asset is released here, and s_Cache keeps every prefab loaded so far. Unity's call
        /// unloads assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    internal sealed partial class PrefabLoader
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

        readonly Dictionary<string, object> ids = new Dictionary<string, object>();
        readonly HashSet<string> populated = new HashSet<string>();
        readonly Dictionary<string, GameObject> paths = new Dictionary<string, GameObject>();
        readonly List<KeyValuePair<Component, JsonElement>> componentFields = new List<KeyValuePair<Component, JsonElement>>();

        internal static GameObject Load(string json, string defaultName)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                var loader = new PrefabLoader();
                GameObject root;
                EngineHost.creatingPrefab = true;
                try
                {
                    root = loader.Build(doc.RootElement, null, null, defaultName);
                }
                finally
                {
                    EngineHost.creatingPrefab = false;
                }
                // First create every object named by "$id" (so "$ref" may come before it), then fill in.
                foreach (KeyValuePair<Component, JsonElement> entry in loader.componentFields)
                    loader.ScanMembers(entry.Key.GetType(), entry.Value);
                foreach (KeyValuePair<Component, JsonElement> entry in loader.componentFields)
                    loader.Populate(entry.Key, entry.Value);
                return root;
            }
        }

        GameObject Build(JsonElement el, Transform parent, string parentPath, string defaultName)
        {
            JsonElement v;
            string name = el.TryGetProperty("name", out v) ? v.GetString() : defaultName;
            var go = new GameObject(name);
            if (el.TryGetProperty("active", out v) && !v.GetBoolean()) go.m_ActiveSelf = false;
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            string path = parentPath == null ? "" : parentPath == "" ? name : parentPath + "/" + name;
            paths[path] = go;

            var listed = new HashSet<Component>();
            if (el.TryGetProperty("components", out v))
            {
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    Type type = FindType(ce.GetProperty("type").GetString());
                    Component c = null;
                    // A component already added through [RequireComponent] is the one listed.
                    foreach (Component existing in go.m_Components)
                        if (existing.GetType() == type && !listed.Contains(existing)) { c = existing; break; }
                    if (c == null) c = go.AddComponent(type);
                    listed.Add(c);
                    JsonElement fields;
                    if (ce.TryGetProperty("fields", out fields))
                        componentFields.Add(new KeyValuePair<Component, JsonElement>(c, fields));
                }
            }
            if (el.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray())
                    Build(child, go.m_Transform, path, "GameObject");
            return go;
        }

        // ---- pass 1: create the objects named by "$id" ----

        void ScanMembers(Type type, JsonElement obj)
        {
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                Type memberType = MemberType(type, p.Name);
                if (memberType != null) Scan(p.Value, memberType);
            }
        }

        void Scan(JsonElement el, Type type)
        {
            if (el.ValueKind == JsonValueKind.Array)
            {
                Type element = ElementType(type);
                if (element != null)
                    foreach (JsonElement item in el.EnumerateArray()) Scan(item, element);
                return;
            }
            if (el.ValueKind != JsonValueKind.Object || el.TryGetProperty("$ref", out _) || el.TryGetProperty("$component", out _)) return;
            JsonElement id;
            if (el.TryGetProperty("$id", out id) && !ids.ContainsKey(id.GetString())) ids[id.GetString()] = NewInstance(type);
            if (!type.IsValueType) ScanMembers(type, el);
        }

        // ---- pass 2: read the values ----

        void Populate(object target, JsonElement obj)
        {
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                if (p.Name.StartsWith("$")) continue;
                MemberInfo member = FindMember(target.GetType(), p.Name);
                if (member == null)
                {
                    Debug.LogWarning("Resources.Load: " + target.GetType().Name + " has no field '" + p.Name + "'");
                    continue;
                }
                if (member is FieldInfo f) f.SetValue(target, Read(p.Value, f.FieldType));
                else ((PropertyInfo)member).SetValue(target, Read(p.Value, ((PropertyInfo)member).PropertyType));
            }
            if (target is ScriptableObject so) ScriptableObject.AfterLoad(so);
        }

        object Read(JsonElement el, Type type)
        {
            switch (el.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return el.GetBoolean();
                case JsonValueKind.Number:
                    if (type.IsEnum) return Enum.ToObject(type, el.GetInt64());
                    return Convert.ChangeType(el.GetDouble(), type, CultureInfo.InvariantCulture);
                case JsonValueKind.String:
                    string s = el.GetString();
                    if (type == typeof(string)) return s;
                    if (type.IsEnum) return Enum.Parse(type, s);
                    if (typeof(Object).IsAssignableFrom(type)) return Placeholder(type, s);
                    return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
                case JsonValueKind.Array:
                    Type element = ElementType(type);
                    var items = new List<object>();
                    foreach (JsonElement item in el.EnumerateArray()) items.Add(Read(item, element));
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                        return array;
                    }
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items) list.Add(item);
                    return list;
            }
            JsonElement v;
            if (el.TryGetProperty("$ref", out v)) return ids[v.GetString()];
            if (el.TryGetProperty("$component", out v)) return ResolveComponent(v.GetString());
            if (el.TryGetProperty("$id", out v))
            {
                object instance = ids[v.GetString()];
                if (populated.Add(v.GetString())) Populate(instance, el);
                return instance;
            }
            if (type.IsValueType)
            {
                object boxed = type == typeof(Color) ? new Color(0f, 0f, 0f, 1f) : Activator.CreateInstance(type);
                foreach (JsonProperty p in el.EnumerateObject())
                {
                    MemberInfo member = FindMember(type, p.Name);
                    if (member is FieldInfo f) f.SetValue(boxed, Read(p.Value, f.FieldType));
                    else if (member is PropertyInfo pi) pi.SetValue(boxed, Read(p.Value, pi.PropertyType));
                }
                return boxed;
            }
            object created = NewInstance(type);
            Populate(created, el);
            return created;
        }

        static object NewInstance(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateRaw(type);
            return Activator.CreateInstance(type, true);
        }

        object ResolveComponent(string spec)
        {
            int colon = spec.LastIndexOf(':');
            GameObject go = paths[spec.Substring(0, colon)];
            string typeName = spec.Substring(colon + 1);
            if (typeName == "GameObject") return go;
            if (typeName == "Transform") return go.m_Transform;
            foreach (Component c in go.m_Components)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == typeName) return c;
            throw new InvalidOperationException("Resources.Load: no " + typeName + " at '" + spec + "'");
        }

        // A blank asset of that type with that name (shared by every prefab naming it).
        static Object Placeholder(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            Object asset;
            if (s_Placeholders.TryGetValue(key, out asset)) return asset;
            if (type == typeof(AudioClip)) asset = AudioClip.Create(name, 44100, 1, 44100, false);
            else if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            else throw new NotSupportedException("Resources.Load: no placeholder for " + type.Name + " '" + name + "'");
            asset.name = name;
            s_Placeholders[key] = asset;
            return asset;
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        // A field of that name (any accessibility, also inherited), else a public settable property.
        static MemberInfo FindMember(Type type, string name)
        {
            // Unity's serializer fills only public or [SerializeField] fields and never
            // properties. Here any instance field of that name matches, and a public property is
            // set through its setter, so the setter's code runs during loading.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null) return f;
            }
            PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            return p != null && p.GetSetMethod() != null ? p : null;
        }

        static Type MemberType(Type type, string name)
        {
            MemberInfo m = FindMember(type, name);
            return m is FieldInfo f ? f.FieldType : m is PropertyInfo p ? p.PropertyType : null;
        }

        // By short name across the loaded assemblies (global namespace or UnityEngine*), loading the
        // application's own assemblies when the name is not found yet.
        internal static Type FindType(string name)
        {
            Type type;
            if (s_Types.TryGetValue(name, out type)) return type;
            type = Search(name);
            if (type == null)
            {
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(dll));
                    }
                    catch (Exception)
                    {
                        // not a loadable assembly of this application
                    }
                }
                type = Search(name);
            }
            if (type == null) throw new TypeLoadException("Resources.Load: unknown type '" + name + "'");
            s_Types[name] = type;
            return type;
        }

        static Type Search(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                    if (t != null && t.Name == name && (t.Namespace == null || t.Namespace.StartsWith("UnityEngine"))) return t;
            }
            return null;
        }
    }
}
