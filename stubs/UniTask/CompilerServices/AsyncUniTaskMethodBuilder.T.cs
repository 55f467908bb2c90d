// Stand-in for UniTask's AsyncUniTaskMethodBuilder<T> (the library is not here): lets `async UniTask<T>` methods
// compile and complete their UniTask<T>; an exception ends the task and is rethrown to the awaiting code.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder<T>
    {
        UniTaskPromise<T> _promise;
        Action _runner;
        bool _hasResult;
        T _result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        // A method that finished before its first real await gives a completed task without a promise.
        public UniTask<T> Task => _promise != null ? new UniTask<T>(_promise) : new UniTask<T>(_hasResult ? _result : default);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult(T result)
        {
            if (_promise != null) _promise.TrySetResult(result);
            else { _hasResult = true; _result = result; }
        }

        public void SetException(Exception exception)
        {
            _promise ??= new UniTaskPromise<T>();
            _promise.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise<T>();
            awaiter.OnCompleted(StateMachineRunner<TStateMachine>.Get(ref _runner, ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise<T>();
            awaiter.UnsafeOnCompleted(StateMachineRunner<TStateMachine>.Get(ref _runner, ref stateMachine));
        }
    }
}
