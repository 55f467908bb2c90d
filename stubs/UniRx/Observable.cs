// Stand-in for UniRx's UniRx.Observable (the library is not here): the factories and operators the game calls.
// The operators hand on to System.Reactive; EveryUpdate runs on the frame loop.
using System;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
            => Rx.CombineLatest(left, right, selector);

        public static IObservable<TSource> Where<TSource>(this IObservable<TSource> source, Func<TSource, bool> predicate)
            => Rx.Where(source, predicate);

        public static IObservable<TResult> Select<TSource, TResult>(this IObservable<TSource> source, Func<TSource, TResult> selector)
            => Rx.Select(source, selector);

        public static IObservable<TSource> Take<TSource>(this IObservable<TSource> source, int count)
            => Rx.Take(source, count);

        public static IObservable<TSource> DistinctUntilChanged<TSource>(this IObservable<TSource> source)
            => Rx.DistinctUntilChanged(source);

        // Publishes the frame number counted from 0 on each frame after subscribing, until disposed.
        public static IObservable<long> EveryUpdate()
        {
            return Rx.Create<long>(observer =>
            {
                var cancel = new BooleanDisposable();
                long count = 0;
                UnityEngine.FrameLoop.Add(() =>
                {
                    if (cancel.IsDisposed) return false;
                    observer.OnNext(count++);
                    return !cancel.IsDisposed;
                });
                return cancel;
            });
        }
    }
}
