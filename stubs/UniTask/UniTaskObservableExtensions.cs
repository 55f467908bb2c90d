// Stand-in for Cysharp's UniTaskObservableExtensions (the library is not here): ToUniTask of an IObservable, which
// completes with the last value once the sequence completes.
using System;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskObservableExtensions
    {
        /// <summary>
        /// Unlike UniTask's ToUniTask, there is no useFirstValue or cancellation token, so it never
        /// ends at the first value or on cancellation.
        /// </summary>
        public static UniTask<T> ToUniTask<T>(this IObservable<T> source)
        {
            var promise = new UniTaskPromise<T>();
            var observer = new LastValueObserver<T>(promise);
            observer.Subscription = source.Subscribe(observer);
            if (promise.IsCompleted) observer.Subscription.Dispose();
            return new UniTask<T>(promise);
        }

        sealed class LastValueObserver<T> : IObserver<T>
        {
            readonly UniTaskPromise<T> _promise;
            bool _hasValue;
            T _latest;
            public IDisposable Subscription;

            public LastValueObserver(UniTaskPromise<T> promise) { _promise = promise; }

            public void OnNext(T value) { _hasValue = true; _latest = value; }

            public void OnError(Exception error)
            {
                _promise.TrySetException(error);
                Subscription?.Dispose();
            }

            public void OnCompleted()
            {
                if (_hasValue) _promise.TrySetResult(_latest);
                else _promise.TrySetException(new InvalidOperationException("Exception of Sequence contains no elements."));
                Subscription?.Dispose();
            }
        }
    }
}
