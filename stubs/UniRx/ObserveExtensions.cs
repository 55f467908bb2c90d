// Stand-in for UniRx's UniRx.ObserveExtensions (the library is not here): ObserveEveryValueChanged reads a value once
// a frame from the frame after subscribing, and publishes the first value and each one that differs from the last.
// The stream completes when the source is a destroyed UnityEngine.Object, or when any other source is no longer
// referenced.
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
            var weak = unityObject is null ? new WeakReference<TSource>(source) : null;
            source = null;

            return Rx.Create<TProperty>(observer =>
            {
                var cancel = new BooleanDisposable();
                var comparer = EqualityComparer<TProperty>.Default;
                bool isFirst = true;
                TProperty last = default;

                bool TryGetSource(out TSource target)
                {
                    if (unityObject is object) { target = unityObject == null ? null : (TSource)(object)unityObject; return target != null; }
                    return weak.TryGetTarget(out target);
                }

                // As in UniRx, the first value is read on the next frame, like every later one.
                UnityEngine.FrameLoop.Add(() =>
                {
                    if (cancel.IsDisposed) return false;
                    if (!TryGetSource(out var target)) { observer.OnCompleted(); return false; }
                    TProperty current;
                    try { current = propertySelector(target); }
                    catch (Exception ex) { observer.OnError(ex); return false; }
                    if (isFirst || !comparer.Equals(last, current))
                    {
                        isFirst = false;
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
