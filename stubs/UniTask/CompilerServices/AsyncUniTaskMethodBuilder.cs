// Stand-in for UniTask's AsyncUniTaskMethodBuilder (the library is not here): lets `async UniTask` methods compile and
// complete their UniTask; an exception ends the task and is rethrown to the awaiting code.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    /// <summary>
    /// Unlike UniTask's builder, which takes its runner and promise objects from a pool, this stub
    /// allocates a new promise each time a method first awaits something not yet complete.
    /// </summary>
    public struct AsyncUniTaskMethodBuilder
    {
        UniTaskPromise _promise;
        Action _runner;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new UniTask(_promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() { _promise?.TrySetResult(); }

        public void SetException(Exception exception)
        {
            _promise ??= new UniTaskPromise();
            _promise.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise();
            awaiter.OnCompleted(StateMachineRunner<TStateMachine>.Get(ref _runner, ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise();
            awaiter.UnsafeOnCompleted(StateMachineRunner<TStateMachine>.Get(ref _runner, ref stateMachine));
        }
    }
}
