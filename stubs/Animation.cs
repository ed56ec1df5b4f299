// Stand-in for the Unity engine: UnityEngine.Animator (keeps its integer parameters; no animation
// is played), StateMachineBehaviour and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();

        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            ScriptableObject so = CreateRaw(typeof(T));
            AfterLoad(so);
            return (T)so;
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
