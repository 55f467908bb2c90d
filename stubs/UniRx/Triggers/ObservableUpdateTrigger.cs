// Stand-in for UniRx's UniRx.Triggers.ObservableUpdateTrigger (the library is not here): a component that publishes
// on each of its Update calls, and completes when destroyed.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableUpdateTrigger : MonoBehaviour
    {
        Subject<Unit> _update;

        void Update() { _update?.OnNext(Unit.Default); }

        void OnDestroy() { _update?.OnCompleted(); }

        public IObservable<Unit> UpdateAsObservable() => _update ??= new Subject<Unit>();
    }
}
