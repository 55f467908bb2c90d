using System;
using UnityEngine.InputSystem;

namespace CALBETEC.UI
{
    /// <summary>
    /// A command with two uses: the release action on a short press, the hold action when the
    /// action is held for holdTime.
    /// </summary>
    public class ButtonIndicatorControllerCustom : ButtonIndicatorHoldController
    {
        private Action _releaseAction;
        private bool _holdOnly;

        /// <summary>
        /// Runs action when a hold completes; with holdOnly a short press runs nothing.
        /// </summary>
        public void RegisterHoldAction(Action action, bool holdOnly = false)
        {
            SetCallback(action);
            _holdOnly = holdOnly;
        }

        public void RegisterReleaseAction(Action action)
        {
            _releaseAction = action;
        }

        /// <summary>
        /// Binds another input action and shows its icon for the device in use.
        /// </summary>
        public void SetAction(InputActionReference action)
        {
            _inputActionRef = action;
            ChangeIcon(GameControllerIconsManager.Ins.DeviceLayoutName);
        }

        protected override void OnReleased(float held)
        {
            if (!_holdOnly)
            {
                _releaseAction?.Invoke();
            }
        }
    }
}
