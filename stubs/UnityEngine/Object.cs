// Stand-in for Unity's UnityEngine.Object (the engine is not here): naming, cloning, destroying and finding objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool _destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject._name : _name; }
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate: clones as Unity clones a prefab (serialized fields copied, inner references remapped) ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, Tuple.Create(position, rotation)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, Tuple.Create(position, rotation)); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> placement)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // An asset (ScriptableObject, Sprite...): a copy of its fields.
                Object copy = (Object)CreateInstanceOf(original.GetType());
                copy._name = original._name + "(Clone)";
                var m = new Dictionary<object, object> { { original, copy } };
                CopyFields(original, copy, m, 0);
                if (copy is ScriptableObject so) so.CallCreated();
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject root = CloneHierarchy(srcGo, map);
            root._name = srcGo._name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component sc && !(sc is Transform))
                    CopyFields(sc, pair.Value, map, 0);
            foreach (var pair in map)
                if (pair.Key is Behaviour sb) ((Behaviour)pair.Value)._enabled = sb._enabled;
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (placement != null) { root.transform.position = placement.Item1; root.transform.rotation = placement.Item2; }
            root.RefreshHierarchy();
            return map[original] as Object;
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src._name, src.transform is RectTransform);
            go._activeSelf = src._activeSelf; go.tag = src.tag; go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            src.transform.CopyTo(go.transform);
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var nc = (Component)CreateInstanceOf(c.GetType());
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform._children)
            {
                var cgo = CloneHierarchy(child.gameObject, map);
                cgo.transform.AttachTo(go.transform);
            }
            return go;
        }

        internal static object CreateInstanceOf(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
        }

        static readonly Assembly HostAssembly = typeof(Object).Assembly;
        static readonly HashSet<Type> BaseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform) };

        // Copies the fields Unity serializes (public or [SerializeField]; every field of the host's own types).
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !BaseTypes.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                // For types in the same assembly as this Object class, private fields without
                // [SerializeField] are copied too; Unity's Instantiate leaves them at the values a
                // new instance starts with.
                bool host = t.Assembly == HostAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!host && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (TryCopyValue(f.GetValue(src), map, depth, out object v)) f.SetValue(dst, v);
                }
            }
        }

        static bool TryCopyValue(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            // A null stays null in the clone; for a serialized field, Unity's serializer gives an
            // empty array or list, or a new instance of a serializable class.
            if (v == null) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (depth >= 10) return false;
            if (t.IsValueType)
            {
                if (t.Assembly == HostAssembly || t.Namespace == "System") return true;
                object boxed = v; CopyFields(v, boxed, map, depth + 1); result = boxed; return true;
            }
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) if (TryCopyValue(arr.GetValue(i), map, depth + 1, out var e)) na.SetValue(e, i);
                result = na; return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(TryCopyValue(e, map, depth + 1, out var ne) ? ne : null);
                result = nl; return true;
            }
            if (t.IsSerializable && !t.IsGenericType && t.Namespace != "System" && !typeof(IEnumerable).IsAssignableFrom(t))
            {
                object n = CreateInstanceOf(t);
                CopyFields(v, n, map, depth + 1);
                result = n; return true;
            }
            return false;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            FrameLoop.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            FrameLoop.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform._parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in FindAll(typeof(T))) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var o in FindAll(typeof(T))) l.Add((T)o);
            return l.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(FindAll(type)).ToArray();
        }
        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in FrameLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go._components)
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
