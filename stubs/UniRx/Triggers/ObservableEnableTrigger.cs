// Stand-in for UniRx's UniRx.Triggers.ObservableEnableTrigger (the library is not here): a component that publishes
// when its GameObject is enabled or disabled, and completes both streams when destroyed.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableEnableTrigger : MonoBehaviour
    {
        Subject<Unit> _onEnable;
        Subject<Unit> _onDisable;

        void OnEnable() { _onEnable?.OnNext(Unit.Default); }

        void OnDisable() { _onDisable?.OnNext(Unit.Default); }

        void OnDestroy()
        {
            _onEnable?.OnCompleted();
            _onDisable?.OnCompleted();
        }

        public IObservable<Unit> OnEnableAsObservable() => _onEnable ??= new Subject<Unit>();

        public IObservable<Unit> OnDisableAsObservable() => _onDisable ??= new Subject<Unit>();
    }
}
