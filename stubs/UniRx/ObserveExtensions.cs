// Stand-in for UniRx's UniRx.ObserveExtensions (the library is not here): ObserveEveryValueChanged reads a value once
// a frame and publishes it at subscribe and whenever it differs from the last one. The stream completes when the
// source is a destroyed UnityEngine.Object, or when any other source is no longer referenced.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObserveExtensions
    {
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            if (source == null) return Observable.Empty<TProperty>();
            var unityObject = source as UnityEngine.Object;
            var weak = unityObject == null ? new WeakReference<TSource>(source) : null;
            if (unityObject != null) source = null;

            return Rx.Create<TProperty>(observer =>
            {
                var cancel = new BooleanDisposable();
                var comparer = EqualityComparer<TProperty>.Default;

                bool TryGetSource(out TSource target)
                {
                    if (unityObject is object) { target = unityObject == null ? null : (TSource)(object)unityObject; return target != null; }
                    return weak.TryGetTarget(out target);
                }

                if (!TryGetSource(out var first)) { observer.OnCompleted(); return cancel; }
                var last = propertySelector(first);
                first = null;
                observer.OnNext(last);

                UniRxLoop.Add(() =>
                {
                    if (cancel.IsDisposed) return false;
                    if (!TryGetSource(out var target)) { observer.OnCompleted(); return false; }
                    var current = propertySelector(target);
                    if (!comparer.Equals(last, current))
                    {
                        last = current;
                        observer.OnNext(current);
                    }
                    return !cancel.IsDisposed;
                });
                return cancel;
            });
        }
    }
}
