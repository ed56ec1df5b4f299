// Stand-in for the Unity engine: UnityEngine.Animator (keeps its parameters; no animation is
// played), StateMachineBehaviour and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }

        // A trigger stays set (reads true through GetBool) until ResetTrigger; no transition consumes it.
        public void SetTrigger(string name) { m_Bools[name] = true; }
        public void ResetTrigger(string name) { m_Bools[name] = false; }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateRaw(type);
            AfterLoad(so);
            return so;
        }

        // A new instance without its Awake/OnEnable (run by AfterLoad once its fields are set).
        internal static ScriptableObject CreateRaw(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        internal static void AfterLoad(ScriptableObject so)
        {
            EngineHost.Call(so, EngineHost.Magic(so.GetType()).Awake);
            EngineHost.Call(so, EngineHost.Magic(so.GetType()).OnEnable);
        }
    }

    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }
}
