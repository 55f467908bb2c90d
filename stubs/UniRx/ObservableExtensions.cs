// Stand-in for UniRx's UniRx.ObservableExtensions (the library is not here): Subscribe with a callback.
// System.Reactive (which the stand-ins use) has the same Subscribe in namespace System. For files that import both
// System and UniRx the unused optional parameter makes System's the better match, so the call is not ambiguous;
// files that import only UniRx get this one. Both subscribe the callback the same way.
using System;

namespace UniRx
{
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, bool _ = false)
            => System.ObservableExtensions.Subscribe(source, onNext);
    }
}
