// Stand-in for the completion core of Cysharp's UniTask (the library is not here): the state one UniTask waits on.
// Continuations run on the thread that completes it, which is the frame loop's for everything this stand-in drives.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    internal class UniTaskPromise
    {
        enum State { Pending, Succeeded, Faulted, Canceled }

        State _state;
        ExceptionDispatchInfo _error;
        List<Action> _continuations;

        public bool IsCompleted => _state != State.Pending;

        protected bool TryComplete()
        {
            if (_state != State.Pending) return false;
            _state = State.Succeeded;
            Fire();
            return true;
        }

        public bool TrySetResult() => TryComplete();

        public bool TrySetException(Exception exception)
        {
            if (_state != State.Pending) return false;
            _state = exception is OperationCanceledException ? State.Canceled : State.Faulted;
            _error = ExceptionDispatchInfo.Capture(exception);
            Fire();
            return true;
        }

        public bool TrySetCanceled(CancellationToken cancellationToken)
        {
            return TrySetException(new OperationCanceledException(cancellationToken));
        }

        // Throws what the task ended with: its exception, or OperationCanceledException.
        public void ThrowIfNotSucceeded()
        {
            if (_state == State.Pending) throw new InvalidOperationException("The task has not completed yet.");
            if (_error != null) _error.Throw();
        }

        public void OnCompleted(Action continuation)
        {
            if (_state != State.Pending) { continuation(); return; }
            (_continuations ??= new List<Action>()).Add(continuation);
        }

        void Fire()
        {
            var list = _continuations;
            _continuations = null;
            if (list == null) return;
            foreach (var c in list) c();
        }
    }

    internal sealed class UniTaskPromise<T> : UniTaskPromise
    {
        T _result;

        public bool TrySetResult(T result)
        {
            if (IsCompleted) return false;
            _result = result;
            return TryComplete();
        }

        public T GetResult()
        {
            ThrowIfNotSucceeded();
            return _result;
        }
    }
}
