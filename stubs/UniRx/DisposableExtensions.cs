// Stand-in for UniRx's UniRx.DisposableExtensions (the library is not here): AddTo puts a subscription into a
// collection, or ties it to a GameObject so it is disposed when that object is destroyed.
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (container == null) throw new ArgumentNullException(nameof(container));
            container.Add(disposable);
            return disposable;
        }

        // A destroyed or missing component disposes the subscription at once.
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }

        static T AddTo<T>(T disposable, GameObject gameObject) where T : IDisposable
        {
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
