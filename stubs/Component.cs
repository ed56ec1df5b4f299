// Stand-in for the Unity engine: UnityEngine.Component and UnityEngine.Behaviour (the object a
// component belongs to, GetComponent shortcuts, isActiveAndEnabled).
namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnableCalled;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }

        internal override string GetObjectName() { return m_GameObject.name; }
        internal override void SetObjectName(string value) { m_GameObject.name = value; }

        // Engine-side reactions of stand-in components (no script methods are called through them).
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public partial class Behaviour : Component
    {
        public bool isActiveAndEnabled { get { return m_GameObject.activeInHierarchy; } }
    }
}
