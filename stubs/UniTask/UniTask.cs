// Stand-in for Cysharp's Cysharp.Threading.Tasks.UniTask (the library is not here): an awaitable that async methods
// can return, and the factories the game calls (Delay, WaitUntil, WhenAll), run on UnityEngine.FrameLoop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        // null: completed successfully.
        internal readonly UniTaskPromise promise;

        internal UniTask(UniTaskPromise promise) { this.promise = promise; }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTaskPromise _promise;

            public Awaiter(in UniTask task) { _promise = task.promise; }

            public bool IsCompleted => _promise == null || _promise.IsCompleted;

            public void GetResult() { _promise?.ThrowIfNotSucceeded(); }

            public void OnCompleted(Action continuation)
            {
                if (_promise == null) continuation();
                else _promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }

        // Waits the time in game time (Time.deltaTime), or in real time (Time.unscaledDeltaTime) when ignoreTimeScale.
        // As in UniTask, the frame in which the wait starts does not count.
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, CancellationToken cancellationToken = default)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, cancellationToken);
        }

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, CancellationToken cancellationToken = default)
        {
            var promise = new UniTaskPromise();
            if (cancellationToken.IsCancellationRequested)
            {
                promise.TrySetCanceled(cancellationToken);
                return new UniTask(promise);
            }
            float delay = (float)delayTimeSpan.TotalSeconds;
            int initialFrame = Time.frameCount;
            float elapsed = 0f;
            FrameLoop.Add(() =>
            {
                if (cancellationToken.IsCancellationRequested) { promise.TrySetCanceled(cancellationToken); return false; }
                if (elapsed == 0f && Time.frameCount == initialFrame) return true;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (elapsed >= delay) { promise.TrySetResult(); return false; }
                return true;
            });
            return new UniTask(promise);
        }

        // Completes on the first frame the predicate returns true; an exception from it faults the task.
        public static UniTask WaitUntil(Func<bool> predicate)
        {
            var promise = new UniTaskPromise();
            FrameLoop.Add(() =>
            {
                bool done;
                try { done = predicate(); }
                catch (Exception e) { promise.TrySetException(e); return false; }
                if (done) promise.TrySetResult();
                return !done;
            });
            return new UniTask(promise);
        }

        // Completes when every task has completed; faults with the first exception that one of them ends with.
        public static UniTask WhenAll(params UniTask[] tasks)
        {
            if (tasks.Length == 0) return default;
            var promise = new UniTaskPromise();
            int remaining = tasks.Length;
            foreach (var task in tasks)
            {
                var awaiter = task.GetAwaiter();
                awaiter.OnCompleted(() =>
                {
                    try { awaiter.GetResult(); }
                    catch (Exception e) { promise.TrySetException(e); return; }
                    if (--remaining == 0) promise.TrySetResult();
                });
            }
            return new UniTask(promise);
        }

        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => WhenAll(tasks.ToArray());
    }
}
