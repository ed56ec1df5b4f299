// Stand-in for the Unity engine's Object.Instantiate: copies an object the way Unity's serializer
// does (serialized fields only; references inside the copied hierarchy point at the copies, other
// engine objects are shared, arrays and lists are new, [Serializable] classes are copied deeply).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Cloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // A GameObject or a component: its whole object is copied.
        internal static Object Instantiate(Object original, bool placeInWorld, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // A ScriptableObject or other asset given as the original fails this cast and throws,
            // whereas Unity's Instantiate copies it as a new instance.
            GameObject sourceRoot = original is GameObject g ? g : ((Component)original).gameObject;

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(sourceRoot, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) CopySerialized(pair.Key, pair.Value, map, 0);
            root.name = sourceRoot.name + "(Clone)";
            if (placeInWorld)
            {
                root.m_Transform.position = position;
                root.m_Transform.rotation = rotation;
            }
            EngineHost.Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.m_Transform is RectTransform, true);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            map[source] = clone;
            map[source.m_Transform] = clone.m_Transform;
            if (parent != null)
            {
                clone.m_Transform.m_Parent = parent;
                parent.m_Children.Add(clone.m_Transform);
            }
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.m_Transform.m_Children)
                CloneTree(child.gameObject, clone.m_Transform, map);
            return clone;
        }

        internal static void CopySerialized(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = CopyValue(f.GetValue(source), f.FieldType, map, depth);
                if (value != Skip) f.SetValue(target, value);
            }
        }

        // The fields Unity serializes: public or [SerializeField], not [NonSerialized], readonly or const.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        list.Add(f);
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            // Any struct counts as serializable here and is later copied whole, private fields
            // included, whereas Unity serializes only structs marked [Serializable] besides its
            // own built-in value types, and copies only their serialized fields.
            if (t.IsValueType) return true;
            return IsSerializableClass(t);
        }

        static bool IsElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            if (type.IsArray)
            {
                var source = (Array)value;
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), element, map, depth), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, element, map, depth));
                return copy;
            }
            if (type.IsValueType || type == typeof(string)) return value;
            if (IsSerializableClass(value.GetType()))
            {
                if (depth >= 10) return null;
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopySerialized(value, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
