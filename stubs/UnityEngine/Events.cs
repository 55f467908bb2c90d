// Stand-in for Unity's UnityEngine.Events (the engine is not here): UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> _calls = new List<Delegate>();

        internal void Add(Delegate call) { _calls.Add(call); }
        internal void Remove(Delegate call)
        {
            // Removes every entry of that listener (same target and method), as Unity does.
            _calls.RemoveAll(d => d.Equals(call));
        }
        public void RemoveAllListeners() { _calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        // Listeners added or removed during the call take effect on the next Invoke.
        public void Invoke()
        {
            foreach (var d in _calls.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var d in _calls.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
