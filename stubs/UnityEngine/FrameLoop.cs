// Stand-in for Unity's player loop (the engine is not here): the host's drive that start/ and the tests call.
// One Step is one frame: time, scene loads, Start, Update, coroutines, Ticked, LateUpdate, end-of-frame coroutines,
// then the destroys that came due.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        /// <summary>
        /// A fixed frame time that the host can set; Unity measures deltaTime from the real time
        /// each frame took.
        /// </summary>
        public static float DeltaTime = 1f / 60f;
        public static bool QuitRequested { get; internal set; }
        public static event Action Ticked;
        // The last exception that a script raised (Unity logs it and goes on), for the host to see.
        public static Exception LastException { get; internal set; }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();

        // Unity resumes awaits on the main thread in a later frame: continuations posted here run in Step.
        sealed class FrameContext : SynchronizationContext
        {
            internal readonly Queue<KeyValuePair<SendOrPostCallback, object>> posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();
            public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
            public override void Send(SendOrPostCallback d, object state) { d(state); }
        }
        static readonly FrameContext _context = new FrameContext();

        static void UseContext()
        {
            if (SynchronizationContext.Current != _context) SynchronizationContext.SetSynchronizationContext(_context);
        }

        internal static void RegisterObject(GameObject go)
        {
            UseContext();
            go._scene = SceneManager.ActiveSceneData;
            _objects.Add(go);
        }
        internal static void RegisterBehaviour(MonoBehaviour b) { _behaviours.Add(b); }
        internal static void AddCoroutine(Coroutine c) { _coroutines.Add(c); }
        internal static void AddOperation(AsyncOperation op) { _operations.Add(op); }

        // The live objects of the loaded scenes (prefab assets are left out).
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var go in _objects.ToArray()) if (!go._destroyed && !go._isAsset) yield return go;
        }

        // A registered prefab leaves the scene: it is an asset and is neither updated nor found.
        internal static void MarkAsset(GameObject go)
        {
            go._isAsset = true;
            foreach (Transform child in go.transform._children) MarkAsset(child.gameObject);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in _coroutines.ToArray())
                if (!c.done && ReferenceEquals(c.owner, owner) && match(c)) { c.done = true; c.stack.Clear(); }
            _coroutines.RemoveAll(c => c.done);
        }

        public static void Step()
        {
            Time.Advance(DeltaTime);

            foreach (var op in _operations.ToArray()) op.Tick();
            _operations.RemoveAll(o => o.isDone);

            // Start, before each behaviour's first Update (also for behaviours that appear during Start).
            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in _behaviours.ToArray())
                    if (!b._started && !b._destroyed && b.isActiveAndEnabled) { b.RunStart(); any = true; }
            }

            foreach (var b in _behaviours.ToArray())
                if (b._started && !b._destroyed && b.isActiveAndEnabled) b.Call(b.messages.Update);

            UseContext();
            for (int n = _context.posted.Count; n > 0; n--)
            {
                KeyValuePair<SendOrPostCallback, object> p;
                lock (_context.posted) p = _context.posted.Dequeue();
                try { p.Key(p.Value); } catch (Exception e) { Debug.LogException(e); }
            }

            RunCoroutines(false);
            Ticked?.Invoke();
            RunAdded();

            foreach (var b in _behaviours.ToArray())
                if (b._started && !b._destroyed && b.isActiveAndEnabled) b.Call(b.messages.LateUpdate);

            RunCoroutines(true);

            foreach (var d in _destroys.ToArray())
                if (d.Value <= Time.time) { _destroys.Remove(d); DestroyNow(d.Key); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame || c.lastFrame == Time.frameCount || !c.Ready) continue;
                c.Advance();
            }
            _coroutines.RemoveAll(c => c.done);
        }

        // What the libraries run every frame (UniTask's waits, UniRx's EveryUpdate...): moveNext is called once a
        // frame after Ticked until it returns false. Items added while the loop runs start next frame.
        static readonly List<Func<bool>> _running = new List<Func<bool>>();
        static readonly List<Func<bool>> _added = new List<Func<bool>>();

        internal static void Add(Func<bool> moveNext) { _added.Add(moveNext); }

        static void RunAdded()
        {
            _running.AddRange(_added);
            _added.Clear();
            int count = _running.Count;
            for (int i = 0; i < count; i++)
            {
                bool more;
                try { more = _running[i](); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more) _running[i] = null;
            }
            _running.RemoveAll(x => x == null);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static void Reset()
        {
            // OnDestroy may make new objects (a singleton's Ins, say): those go too.
            for (int pass = 0; pass < 10 && _objects.Count > 0; pass++)
                foreach (var go in _objects.ToArray())
                    if (!go._destroyed && go.transform._parent == null) DestroyNow(go);
            _objects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _destroys.Clear(); _operations.Clear();
            SceneManager.ResetScenes();
            Time.ResetTime();
            QuitRequested = false;
            LastException = null;
        }

        internal static void ScheduleDestroy(Object obj, float at) { _destroys.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    go.transform.AttachTo(null);
                    break;
                // Destroying a Transform silently does nothing here; Unity refuses it too, but
                // logs an error saying to destroy the GameObject instead.
                case Transform _:
                    break;
                case Component c:
                    if (c is Behaviour b && b._onEnableCalled) { b._onEnableCalled = false; b.OnDisabled(); }
                    if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); if (mb._awoken) mb.Call(mb.messages.OnDestroy); }
                    c._destroyed = true;
                    c.gameObject._components.Remove(c);
                    if (c is MonoBehaviour m2) _behaviours.Remove(m2);
                    break;
                // Other objects, such as ScriptableObject assets, are only marked destroyed here;
                // Unity also sends a ScriptableObject its OnDisable and OnDestroy messages.
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
                if (c is Behaviour b && b._onEnableCalled) { b._onEnableCalled = false; b.OnDisabled(); }
            foreach (var child in go.transform._children.ToArray()) Deactivate(child.gameObject);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); if (mb._awoken) mb.Call(mb.messages.OnDestroy); }
            foreach (var child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
            go._destroyed = true;
            foreach (var c in go._components) c._destroyed = true;
            _objects.Remove(go);
            _behaviours.RemoveAll(b => ReferenceEquals(b.gameObject, go));
        }
    }
}
