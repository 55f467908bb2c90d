// Stand-in for UniRx's UniRx.CoroutineAsyncExtensions (the library is not here): `await` on a UnityEngine.Coroutine
// resumes, on the frame loop, once the coroutine has finished (or was stopped).
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UniRx
{
    public static class CoroutineAsyncExtensions
    {
        public static CoroutineAsyncBridge GetAwaiter(this Coroutine coroutine) => CoroutineAsyncBridge.Start(coroutine);
    }

    public class CoroutineAsyncBridge : INotifyCompletion
    {
        Action _continuation;

        public bool IsCompleted { get; private set; }

        CoroutineAsyncBridge() { }

        // A null coroutine (one that could not start) counts as finished on the next frame.
        public static CoroutineAsyncBridge Start(Coroutine coroutine)
        {
            var bridge = new CoroutineAsyncBridge();
            FrameLoop.Add(() =>
            {
                if (coroutine != null && !coroutine.done) return true;
                bridge.IsCompleted = true;
                var c = bridge._continuation;
                bridge._continuation = null;
                c?.Invoke();
                return false;
            });
            return bridge;
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted) continuation();
            else _continuation = continuation;
        }

        public void GetResult()
        {
            if (!IsCompleted) throw new InvalidOperationException("coroutine is not completed");
        }
    }
}
