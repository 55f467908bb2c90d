// Stand-in for Cysharp's Cysharp.Threading.Tasks.UniTask<T> (the library is not here): an awaitable with a result
// that async methods can return.
using System;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        // null: completed with result.
        internal readonly UniTaskPromise<T> promise;
        readonly T _result;

        internal UniTask(UniTaskPromise<T> promise) { this.promise = promise; _result = default; }
        internal UniTask(T result) { promise = null; _result = result; }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTaskPromise<T> _promise;
            readonly T _result;

            public Awaiter(in UniTask<T> task) { _promise = task.promise; _result = task._result; }

            public bool IsCompleted => _promise == null || _promise.IsCompleted;

            public T GetResult() => _promise == null ? _result : _promise.GetResult();

            public void OnCompleted(Action continuation)
            {
                if (_promise == null) continuation();
                else _promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}
