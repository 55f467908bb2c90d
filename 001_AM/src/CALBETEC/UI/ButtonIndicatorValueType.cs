using System;

namespace CALBETEC.UI
{
    /// <summary>
    /// An indicator whose action carries a value (an axis, a stick): each time the action is
    /// performed the callback receives the value instead of a click.
    /// </summary>
    public class ButtonIndicatorValueType<T> : ButtonIndicatorControllerBase where T : struct
    {
        private Action<T> _callback;

        public void SetCallback(Action<T> callback)
        {
            _callback = callback;
        }

        protected override void OnTriggered()
        {
            _callback?.Invoke(_inputActionRef.action.ReadValue<T>());
        }
    }
}
