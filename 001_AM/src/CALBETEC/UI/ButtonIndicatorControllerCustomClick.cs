using System;

namespace CALBETEC.UI
{
    /// <summary>
    /// A button that clicks on a short press of its action and runs the hold action when the
    /// action is held.
    /// </summary>
    public class ButtonIndicatorControllerCustomClick : ButtonIndicatorHoldController
    {
        private bool _holdOnly;

        /// <summary>
        /// Runs action when a hold completes; with holdOnly a short press does not click.
        /// </summary>
        public void RegisterHoldAction(Action action, bool holdOnly = false)
        {
            SetCallback(action);
            _holdOnly = holdOnly;
        }

        protected override void OnReleased(float held)
        {
            if (!_holdOnly)
            {
                OnTriggered();
            }
        }
    }
}
