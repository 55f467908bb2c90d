// Stand-in for Unity's UnityEngine.MonoBehaviour (the engine is not here): the message methods (Awake, Start,
// Update...) found by name as Unity does, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Unity keeps this private field behind destroyCancellationToken; save files name it.
        private System.Threading.CancellationTokenSource m_CancellationTokenSource;

        internal sealed class Messages
        {
            public MethodInfo Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy;
        }
        static readonly Dictionary<Type, Messages> MessageCache = new Dictionary<Type, Messages>();

        internal static Messages MessagesOf(Type type)
        {
            if (MessageCache.TryGetValue(type, out var m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"), Start = Find(type, "Start"), Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"), OnEnable = Find(type, "OnEnable"),
                OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"),
            };
            MessageCache[type] = m;
            return m;
        }
        internal static MethodInfo Find(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition) return mi;
            return null;
        }

        [NonSerialized] internal Messages _messages;
        [NonSerialized] internal bool _started;

        internal Messages messages { get { return _messages ?? (_messages = MessagesOf(GetType())); } }

        // Calls a message method; an exception is logged and the loop goes on, as in Unity.
        internal object Call(MethodInfo mi)
        {
            if (mi == null) return null;
            try { return mi.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal override void OnAwake()
        {
            FrameLoop.RegisterBehaviour(this);
            Call(messages.Awake);
        }
        internal override void OnEnabled() { Call(messages.OnEnable); }
        internal override void OnDisabled() { Call(messages.OnDisable); }
        internal override void OnDeactivated() { StopAllCoroutines(); }

        internal void RunStart()
        {
            _started = true;
            if (Call(messages.Start) is IEnumerator e) StartCoroutine(e);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            FrameLoop.AddCoroutine(co);
            co.Advance();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) FrameLoop.StopCoroutines(this, c => c == routine); }
        /// <summary>
        /// This is internal in this stub, so scripts cannot call it; Unity's StopAllCoroutines is
        /// public.
        /// </summary>
        internal void StopAllCoroutines() { FrameLoop.StopCoroutines(this, c => true); }
    }
}
