// Stand-in for UniRx's UniRx.Subject<T> (the library is not here): hands on to System.Reactive's Subject, which
// passes each OnNext to the observers subscribed at that moment.
using System;

namespace UniRx
{
    public sealed class Subject<T> : ISubject<T>
    {
        readonly System.Reactive.Subjects.Subject<T> _inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => _inner.OnNext(value);
        public void OnError(Exception error) => _inner.OnError(error);
        public void OnCompleted() => _inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _inner.Subscribe(observer);
    }
}
