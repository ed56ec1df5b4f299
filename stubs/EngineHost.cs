// Stand-in for the Unity engine's player loop: the scene's objects, the life cycle (Awake, OnEnable,
// Start, Update, coroutines, LateUpdate, OnDisable, OnDestroy) and the host controls Reset, Frame,
// Run and RunUntil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal const double FrameTime = 1.0 / 60.0;

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Component> sceneComponents = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<GameObject, double>> pendingDestroy = new List<KeyValuePair<GameObject, double>>();
        internal static bool creatingPrefab;

        public static void Reset(int seed = 1)
        {
            foreach (GameObject go in sceneObjects) go.m_Destroyed = true;
            foreach (Component c in sceneComponents) c.m_Destroyed = true;
            sceneObjects.Clear();
            sceneComponents.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Time.ResetState();
            Random.InitState(seed);
            Input.ResetState();
            Screen.ResetState();
            Application.ResetState();
            Debug.logMessages.Clear();
            AudioListener.volume = 1f;
            AudioSource.clipsPlayedAtPoint.Clear();
            EventSystems.EventSystem.current = null;
        }

        public static void Frame()
        {
            WWW.WaitPending();
            Time.BeginFrame();
            Input.BeginFrame();

            // Awake pending: components of active scene objects whose Awake has not run yet.
            foreach (Component c in sceneComponents.ToArray())
                if (!c.m_Destroyed && !c.m_Awoken && c.m_GameObject.activeInHierarchy) Awaken(c);

            MonoBehaviour[] scripts = Scripts();
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                // A Start that returns an IEnumerator is only called here and its result dropped,
                // so unlike in Unity it does not run as a coroutine.
                Call(mb, Magic(mb.GetType()).Start);
            }
            foreach (MonoBehaviour mb in scripts)
                if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Call(mb, Magic(mb.GetType()).Update);

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Done || co.m_LastStepFrame == Time.frameCount) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) continue;
                if (co.m_ResumeTime > Time.s_Time + 1e-9) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.m_Done);

            foreach (MonoBehaviour mb in scripts)
                if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Call(mb, Magic(mb.GetType()).LateUpdate);

            ProcessDestroy();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Round(maxSeconds / FrameTime);
            for (int i = 0; i < frames && !condition(); i++) Frame();
            return condition();
        }

        static MonoBehaviour[] Scripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (Component c in sceneComponents)
                if (c is MonoBehaviour mb) list.Add(mb);
            return list.ToArray();
        }

        internal static void Register(Component c) { sceneComponents.Add(c); }

        // ---- activation ----

        // Awake (once) and OnEnable (when due) of one component of an active scene object.
        internal static void Awaken(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour) Call(c, Magic(c.GetType()).Awake);
            }
            if (!c.m_Destroyed && !c.m_EnableCalled && c.m_GameObject.activeInHierarchy)
            {
                c.m_EnableCalled = true;
                c.EngineEnable();
                if (c is MonoBehaviour) Call(c, Magic(c.GetType()).OnEnable);
            }
        }

        static void Disable(Component c)
        {
            if (!c.m_EnableCalled) return;
            c.m_EnableCalled = false;
            c.EngineDisable();
            if (c is MonoBehaviour) Call(c, Magic(c.GetType()).OnDisable);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (!go.m_InScene || wasActive == go.activeInHierarchy) return;
            if (wasActive) Deactivate(go);
            else Activate(go);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.m_InScene || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed && go.activeInHierarchy) Awaken(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) Disable(c);
            StopCoroutines(co => co.m_Owner.m_GameObject == go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(GameObject go, float t)
        {
            pendingDestroy.Add(new KeyValuePair<GameObject, double>(go, Time.s_Time + t));
        }

        static void ProcessDestroy()
        {
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                KeyValuePair<GameObject, double> entry = pendingDestroy[i];
                if (entry.Value > Time.s_Time + 1e-9) continue;
                pendingDestroy.RemoveAt(i--);
                if (!entry.Key.m_Destroyed) DestroyNow(entry.Key);
            }
            sceneObjects.RemoveAll(o => o.m_Destroyed);
            sceneComponents.RemoveAll(c => c.m_Destroyed);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            DestroyTree(go);
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.m_Transform);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && c is MonoBehaviour) Call(c, Magic(c.GetType()).OnDestroy);
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(co => co.m_Owner == mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            go.m_Destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_GameObject.m_InScene || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
                if (!co.m_Done && match(co)) co.m_Done = true;
        }

        static void Step(Coroutine co)
        {
            co.m_LastStepFrame = Time.frameCount;
            co.m_ResumeTime = 0;
            while (true)
            {
                if (co.m_Stack.Count == 0)
                {
                    co.m_Done = true;
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner)
                {
                    co.m_Stack.Push(inner);
                    continue;
                }
                // Any other yielded value, such as null, a Coroutine or a WaitForEndOfFrame,
                // simply resumes the coroutine in a later frame, whereas Unity waits for a yielded
                // Coroutine to finish and resumes WaitForEndOfFrame at the end of the same frame.
                if (y is WaitForSeconds w) co.m_ResumeTime = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        // ---- message lookup by name ----

        internal sealed partial class MagicMethods
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        }

        static readonly Dictionary<Type, MagicMethods> magicCache = new Dictionary<Type, MagicMethods>();
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        internal static MagicMethods Magic(Type type)
        {
            if (!magicCache.TryGetValue(type, out MagicMethods m))
            {
                m = new MagicMethods
                {
                    Awake = FindMessage(type, "Awake"),
                    OnEnable = FindMessage(type, "OnEnable"),
                    Start = FindMessage(type, "Start"),
                    Update = FindMessage(type, "Update"),
                    LateUpdate = FindMessage(type, "LateUpdate"),
                    OnDisable = FindMessage(type, "OnDisable"),
                    OnDestroy = FindMessage(type, "OnDestroy"),
                };
                magicCache[type] = m;
            }
            return m;
        }

        // A method of that name without parameters, any accessibility, declared on the type or a base type.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == 0)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messageCache[key] = found;
            return found;
        }

        // Calls a script method (when there is one); an exception is logged as Unity does and the frame goes on.
        internal static void Call(object target, MethodInfo m)
        {
            if (m == null) return;
            try
            {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }
}
