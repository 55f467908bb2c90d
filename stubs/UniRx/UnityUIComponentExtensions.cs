// Stand-in for UniRx's UniRx.UnityUIComponentExtensions (the library is not here): OnValueChangedAsObservable of a
// Toggle publishes its isOn at subscribe and then each change that onValueChanged reports.
using System;
using System.Reactive.Disposables;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return Rx.Create<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                UnityAction<bool> handler = observer.OnNext;
                toggle.onValueChanged.AddListener(handler);
                return Disposable.Create(() => toggle.onValueChanged.RemoveListener(handler));
            });
        }
    }
}
