// Stand-in for Cysharp's EnumeratorAsyncExtensions (the library is not here): `await` on an IEnumerator runs it on
// the frame loop, one step a frame (nested enumerators run inside), and resumes when it ends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cysharp.Threading.Tasks
{
    public static class EnumeratorAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter<T>(this T enumerator) where T : IEnumerator
        {
            var promise = new UniTaskPromise();
            var stack = new Stack<IEnumerator>();
            stack.Push(enumerator);
            Func<bool> step = () =>
            {
                try
                {
                    while (stack.Count > 0)
                    {
                        var top = stack.Peek();
                        if (!top.MoveNext()) { stack.Pop(); continue; }
                        if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                        return true;
                    }
                }
                catch (Exception e) { promise.TrySetException(e); return false; }
                promise.TrySetResult();
                return false;
            };
            // The first step runs at once, as UniTask does; the rest once a frame.
            if (step()) UnityEngine.FrameLoop.Add(step);
            return new UniTask(promise).GetAwaiter();
        }
    }
}
