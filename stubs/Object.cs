// Stand-in for the Unity engine: UnityEngine.Object (names, null-equality of destroyed objects,
// Instantiate, Destroy, DontDestroyOnLoad, FindObject(s)OfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextInstanceId = 1;

        string m_Name = string.Empty;
        int m_InstanceId = s_NextInstanceId++;
        internal bool m_Destroyed;

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName() { return m_Name; }
        internal virtual void SetObjectName(string value) { m_Name = value; }

        /// <summary>
        /// Unlike Unity, Equals(null) gives false even for a destroyed object, because null fails
        /// the type test. Unity's Equals treats a destroyed object as equal to null, as the ==
        /// operator here does.
        /// </summary>
        public override bool Equals(object other) { return other is Object o && this == o; }
        public override int GetHashCode() { return m_InstanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, true, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        // Only whole objects are destroyed here.
        public static void Destroy(Object obj, float t)
        {
            // A Component passed here fails the cast with InvalidCastException, whereas Unity's
            // Destroy removes just that component from its object.
            if (!IsNull(obj)) EngineHost.ScheduleDestroy((GameObject)obj, t);
        }

        // There is one scene: nothing is unloaded.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            return all.Length > 0 ? (T)all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject go in EngineHost.sceneObjects)
                    if (!go.m_Destroyed && go.activeInHierarchy) result.Add(go);
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (Component c in EngineHost.sceneComponents)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) result.Add(c);
            }
            return result.ToArray();
        }
    }
}
