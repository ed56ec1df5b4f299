// Stand-in for the Unity engine: UnityEngine.Animator (no animation is played),
// StateMachineBehaviour and ScriptableObject.
using System;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        public void SetInteger(string name, int value) { }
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
