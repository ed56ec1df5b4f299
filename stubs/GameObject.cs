// Stand-in for the Unity engine: UnityEngine.GameObject (components, activation, tag, Find,
// SendMessage) and the SendMessageOptions enum.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only DontRequireReceiver is defined here; Unity's enum also has RequireReceiver (0).
    /// </summary>
    public enum SendMessageOptions
    {
        DontRequireReceiver = 1,
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false, !EngineHost.creatingPrefab) { }

        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, !EngineHost.creatingPrefab)
        {
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, bool rectTransform, bool inScene)
        {
            this.name = name;
            m_InScene = inScene;
            if (inScene) EngineHost.sceneObjects.Add(this);
            Attach(rectTransform ? new RectTransform() : new Transform());
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws for a tag that is not
        /// defined in its tag settings.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            EngineHost.ActivationChanged(this, was);
        }

        // Adds a component without running any life-cycle method.
        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform t)
            {
                m_Transform = t;
                m_Components.Insert(0, c);
            }
            else
            {
                m_Components.Add(c);
            }
            if (m_InScene) EngineHost.Register(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (m_InScene && activeInHierarchy) EngineHost.Awaken(c);
            return c;
        }

        void ReplaceTransform(Transform nt)
        {
            Transform old = m_Transform;
            nt.m_LocalPosition = old.m_LocalPosition;
            nt.m_LocalRotation = old.m_LocalRotation;
            nt.m_LocalScale = old.m_LocalScale;
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            nt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in nt.m_Children) child.m_Parent = nt;
            m_Components.Remove(old);
            EngineHost.sceneComponents.Remove(old);
            old.m_Destroyed = true;
            Attach(nt);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t) result.Add(t);
            return result.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
                if (c is T t) result.Add(t);
            foreach (Transform child in go.m_Transform.m_Children)
                CollectInChildren(child.gameObject, includeInactive, result);
        }

        // Only the receivers' methods without parameters; the options' only value needs no receiver.
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour) EngineHost.Call(c, EngineHost.FindMessage(c.GetType(), methodName));
        }

        /// <summary>
        /// The name is compared whole against each object's own name, so a path such as
        /// "Parent/Child", which Unity's Find resolves through the hierarchy, matches nothing here.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.sceneObjects)
                if (!go.m_Destroyed && go.activeInHierarchy && go.name == name) return go;
            return null;
        }
    }
}
