// Stand-in for UniRx's MainThreadDispatcher (the library is not here): what UniRx runs every frame (EveryUpdate,
// ObserveEveryValueChanged, coroutine awaiters) is called once a frame on UnityEngine.FrameLoop.Ticked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal static class UniRxLoop
    {
        static readonly List<Func<bool>> _running = new List<Func<bool>>();
        static readonly List<Func<bool>> _added = new List<Func<bool>>();
        static bool _hooked;

        // moveNext is called once a frame until it returns false. Items added while the loop runs start next frame.
        public static void Add(Func<bool> moveNext)
        {
            if (!_hooked) { FrameLoop.Ticked += Tick; _hooked = true; }
            _added.Add(moveNext);
        }

        static void Tick()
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
    }
}
