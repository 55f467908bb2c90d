// Stand-in for UniRx's UniRx.Triggers.ObservableDestroyTrigger (the library is not here): a component that, when its
// GameObject is destroyed, publishes OnDestroyAsObservable and disposes what AddTo tied to the object.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool _awoken;
        bool _calledDestroy;
        bool _monitored;
        Subject<Unit> _onDestroy;
        readonly CompositeDisposable _disposablesOnDestroy = new CompositeDisposable();

        void Awake() { _awoken = true; }

        void OnDestroy() { RaiseDestroy(); }

        void RaiseDestroy()
        {
            if (_calledDestroy) return;
            _calledDestroy = true;
            _disposablesOnDestroy.Dispose();
            _onDestroy?.OnNext(Unit.Default);
            _onDestroy?.OnCompleted();
        }

        // An object that is destroyed after being destroyed already publishes at once.
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || _calledDestroy) return System.Reactive.Linq.Observable.Return(Unit.Default);
            return _onDestroy ??= new Subject<Unit>();
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (_calledDestroy) { disposable.Dispose(); return; }
            _disposablesOnDestroy.Add(disposable);
            // An object that was never active gets no OnDestroy, so its destruction is watched for each frame.
            if (!_awoken && !_monitored)
            {
                _monitored = true;
                FrameLoop.Add(() =>
                {
                    if (_calledDestroy) return false;
                    if (this == null) { RaiseDestroy(); return false; }
                    return !_awoken;
                });
            }
        }
    }
}
