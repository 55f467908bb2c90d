using System;
using UniRx;
using UnityEngine;

namespace CALBETEC.UI
{
    /// <summary>
    /// A prompt that fires (its callback, or else its button's click) only after its action is
    /// held for holdTime seconds. elapsed publishes the time held so far, back to 0 on release or
    /// once the hold has fired.
    /// </summary>
    public class ButtonIndicatorHoldController : ButtonIndicatorControllerBase
    {
        [SerializeField] private float _holdTime = 1f;

        private readonly ReactiveProperty<float> _elapsed = new ReactiveProperty<float>(0f);
        private Action _callback;
        private GameObject _owner;
        private bool _holdEnabled = true;
        // After a hold has fired, the action must be released before a new hold starts.
        private bool _waitRelease;

        public float holdTime => _holdTime;

        public IObservable<float> elapsed => _elapsed;

        /// <summary>
        /// Starts a new hold session tied to owner (the prompt shown for it): once owner is
        /// destroyed or hidden, holding does nothing.
        /// </summary>
        public void Init(GameObject owner)
        {
            _owner = owner;
            RestElpsed();
        }

        /// <summary>
        /// Runs callback when a hold completes.
        /// </summary>
        public void SetCallback(Action callback)
        {
            _callback = callback;
        }

        public override void RemoveCallback()
        {
            _callback = null;
        }

        public void RestElpsed()
        {
            _elapsed.Value = 0f;
            _waitRelease = false;
        }

        /// <summary>
        /// Allows or suspends holding; suspending drops the time held so far.
        /// </summary>
        public void SetEnable(bool enable)
        {
            _holdEnabled = enable;
            RestElpsed();
        }

        protected override void Update()
        {
            bool pressed = IsPressed();
            if (!pressed)
            {
                _waitRelease = false;
                if (_elapsed.Value > 0f)
                {
                    float held = _elapsed.Value;
                    _elapsed.Value = 0f;
                    OnReleased(held);
                }
                return;
            }

            if (_waitRelease || !CanHold())
            {
                return;
            }

            float next = Mathf.Min(_elapsed.Value + Time.deltaTime, _holdTime);
            _elapsed.Value = next;
            if (next >= _holdTime)
            {
                _waitRelease = true;
                OnHoldComplete();
                _elapsed.Value = 0f;
            }
        }

        private bool CanHold()
        {
            return _holdEnabled
                   && (ReferenceEquals(_owner, null) || (_owner != null && _owner.activeInHierarchy))
                   && _button.IsActive() && _button.IsInteractable();
        }

        protected virtual void OnHoldComplete()
        {
            if (_callback == null)
            {
                _button.onClick.Invoke();
                return;
            }
            _callback.Invoke();
        }

        /// <summary>
        /// The action was let go after held seconds, before the hold completed.
        /// </summary>
        protected virtual void OnReleased(float held)
        {
        }
    }
}
