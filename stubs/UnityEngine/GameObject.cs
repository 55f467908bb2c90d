// Stand-in for Unity's UnityEngine.GameObject (the engine is not here): activity, tags, components and finding.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;
        internal bool _isAsset;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rect)
        {
            _name = name;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.gameObject = this;
            _components.Add(_transform);
            FrameLoop.RegisterObject(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag is set that the project does not
        /// define.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here; Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent) if (!t.gameObject._activeSelf) return false;
                return !_destroyed && !_isAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            _activeSelf = value;
            RefreshHierarchy();
        }

        // Runs Awake/OnEnable/OnDisable of this object and its children after an activity change.
        internal void RefreshHierarchy()
        {
            foreach (var c in _components.ToArray()) if (c is Behaviour b) b.Refresh();
            foreach (var child in _transform._children.ToArray()) child.gameObject.RefreshHierarchy();
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            _components.Add(c);
        }

        internal void MoveToScene(SceneData s)
        {
            _scene = s;
            foreach (var child in _transform._children) child.gameObject.MoveToScene(s);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        internal Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (componentType == typeof(RectTransform))
            {
                if (_transform is RectTransform) return _transform;
                var rt = new RectTransform();
                _transform.CopyTo(rt);
                rt.gameObject = this;
                rt._parent = _transform._parent;
                rt.localPosition = _transform.localPosition;
                if (rt._parent != null) rt._parent._children[rt._parent._children.IndexOf(_transform)] = rt;
                rt._children.AddRange(_transform._children);
                foreach (var ch in rt._children) ch._parent = rt;
                _components[_components.IndexOf(_transform)] = rt;
                _transform = rt;
                return rt;
            }
            if (componentType == typeof(Transform)) return _transform;
            var c = (Component)CreateInstanceOf(componentType);
            Attach(c);
            if (c is Behaviour b) b.Refresh();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (c is T t) return t;
            return default;
        }
        internal Component GetComponent(Type type)
        {
            foreach (var c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in _components) if (c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (var c in _components) if (c is T t) return t;
            foreach (var child in _transform._children)
            {
                var r = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            CollectInChildren(l, includeInactive);
            return l.ToArray();
        }
        void CollectInChildren<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in _components) if (c is T t) l.Add(t);
            foreach (var child in _transform._children) child.gameObject.CollectInChildren(l, includeInactive);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var tr = _transform; tr != null; tr = tr._parent)
            {
                if (!includeInactive && !tr.gameObject.activeInHierarchy) continue;
                foreach (var c in tr.gameObject._components) if (c is T t) return t;
            }
            return default;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var go in FrameLoop.SceneObjects())
            {
                if (!go.activeInHierarchy || go._name != parts[parts.Length - 1]) continue;
                var tr = go._transform;
                bool ok = true;
                int i = parts.Length - 2;
                for (; i >= 0 && parts[i].Length > 0; i--)
                {
                    tr = tr._parent;
                    if (tr == null || tr.gameObject._name != parts[i]) { ok = false; break; }
                }
                if (ok && rooted && tr._parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws a UnityException;
        /// FindWithTag behaves the same way.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in FrameLoop.SceneObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
        /// <summary>
        /// An undefined tag gives an empty array here, where Unity throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in FrameLoop.SceneObjects()) if (go.activeInHierarchy && go.tag == tag) l.Add(go);
            return l.ToArray();
        }
    }
}
