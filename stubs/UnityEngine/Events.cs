// Stand-in for the engine API (UnityEngine.Events): UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Base of the events. Only runtime listeners exist here; they are not copied by Instantiate.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_listeners = new List<Delegate>();
        protected void AddDelegate(Delegate d) { if (d != null) m_listeners.Add(d); }
        public void RemoveAllListeners() => m_listeners.Clear();
        /// <summary>Calls the listeners in order; an exception propagates to the caller, as in the engine.</summary>
        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (var d in m_listeners.ToArray()) call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0));
    }
}
