// Stand-in for UniTask's PlayerLoopHelper (the library is not here): the waits (Delay, WaitUntil, awaited
// enumerators...) are checked once a frame on UnityEngine.FrameLoop.Ticked, so awaiting code resumes on the loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal static class UniTaskLoop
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
