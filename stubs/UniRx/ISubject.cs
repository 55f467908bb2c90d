// Stand-in for UniRx's UniRx.ISubject<T> (the library is not here): both an observer and an observable of T.
using System;

namespace UniRx
{
    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }
}
