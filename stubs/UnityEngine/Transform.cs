// Stand-in for Unity's UnityEngine.Transform and UnityEngine.RectTransform (the engine is not here): the hierarchy,
// local and world placement, and the UI rectangle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        internal Transform() { }

        internal virtual void CopyTo(Transform t)
        {
            t._localPosition = _localPosition; t._localRotation = _localRotation; t._localScale = _localScale;
        }

        public virtual Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        /// <summary>
        /// Internal in this stub, where Unity's Transform.rotation is a public property that can be
        /// read and set.
        /// </summary>
        internal Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Internal in this stub, whereas Unity's Transform.lossyScale is public.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        /// <summary>
        /// Internal here, while Unity's TransformPoint and InverseTransformPoint are both public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(_localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        // ---- hierarchy ----
        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
            return _children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this._parent && !ReferenceEquals(p, null)) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            AttachTo(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) gameObject.RefreshHierarchy();
        }
        internal void AttachTo(Transform p)
        {
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
                gameObject.MoveToScene(p.gameObject._scene);
                // A child put into a prefab is part of that asset.
                if (p.gameObject._isAsset) FrameLoop.MarkAsset(gameObject);
            }
        }

        /// <summary>
        /// A root transform always gives 0 here, and SetSiblingIndex leaves a root where it is; in
        /// Unity, root objects keep an order among the scene's roots that these calls read and
        /// change.
        /// </summary>
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            var l = _parent._children;
            l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform found = null;
                foreach (var c in t._children) if (c.gameObject._name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        // Walks the children by index, as Unity's enumerator does.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < childCount; i++) yield return GetChild(i);
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 _anchoredPosition, _sizeDelta = new Vector2(100f, 100f), _pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            if (t is RectTransform r)
            {
                r._anchorMin = _anchorMin; r._anchorMax = _anchorMax; r._anchoredPosition = _anchoredPosition;
                r._sizeDelta = _sizeDelta; r._pivot = _pivot;
            }
        }

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
        public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

        Rect ParentRect { get { return _parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

        // The local rectangle: the anchors' span of the parent's rectangle plus sizeDelta, around the pivot.
        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = _sizeDelta.x + pr.width * (_anchorMax.x - _anchorMin.x);
                float h = _sizeDelta.y + pr.height * (_anchorMax.y - _anchorMin.y);
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        // The local position follows anchoredPosition from the anchors' reference point in the parent's rectangle.
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(pr.x + pr.width * (_anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x),
                                   pr.y + pr.height * (_anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y));
            }
        }
        public override Vector3 localPosition
        {
            get { var a = AnchorReference; return new Vector3(a.x + _anchoredPosition.x, a.y + _anchoredPosition.y, _localPosition.z); }
            set { var a = AnchorReference; _anchoredPosition = new Vector2(value.x - a.x, value.y - a.y); _localPosition = new Vector3(0, 0, value.z); }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }
}
