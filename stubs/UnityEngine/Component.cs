// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour (the engine is not here): only the members the game calls.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;

        public GameObject gameObject { get { return gameObjectField; } internal set { gameObjectField = value; } }
        public Transform transform { get { return gameObjectField.transform; } }

        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T component) { component = gameObjectField.GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return gameObjectField.GetComponentInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        [NonSerialized] internal bool _awoken, _onEnableCalled;

        public bool enabled
        {
            get { return _enabled; }
            set { if (_enabled == value) return; _enabled = value; Refresh(); }
        }
        public bool isActiveAndEnabled { get { return _enabled && !_destroyed && gameObject.activeInHierarchy; } }

        // Brings Awake/OnEnable/OnDisable up to date with the object's activity and the enabled flag.
        internal void Refresh()
        {
            if (_destroyed) return;
            bool goActive = gameObject.activeInHierarchy;
            if (goActive && !_awoken)
            {
                _awoken = true;
                OnAwake();
                if (_destroyed) return;
            }
            bool want = goActive && _enabled && _awoken;
            if (want && !_onEnableCalled) { _onEnableCalled = true; OnEnabled(); }
            else if (!want && _onEnableCalled) { _onEnableCalled = false; OnDisabled(); }
            // OnDeactivated has no Unity counterpart; it runs on every Refresh while the object is
            // inactive, whether or not OnDisable ran just before.
            if (!goActive) OnDeactivated();
        }

        internal virtual void OnAwake() { }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
        internal virtual void OnDeactivated() { }
    }
}
