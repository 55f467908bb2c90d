// Stand-in for the Input System's UnityEngine.InputSystem.InputAction (the package is not here). No device drives
// it: the host sets its value and triggers it (Trigger / SetValue below, in place of bound controls). As in
// Unity, a disabled action reads as default and never reports triggered.
namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        private readonly string m_Name;
        internal InputActionMap m_ActionMap;
        private bool m_Enabled;
        private object m_Value;
        private InputControl m_ActiveControl;
        private bool m_Triggered;

        public InputAction(string name = null)
        {
            m_Name = name;
        }

        public string name { get { return m_Name; } }
        public InputActionMap actionMap { get { return m_ActionMap; } }
        public bool enabled { get { return m_Enabled; } }
        public InputControl activeControl { get { return m_Enabled ? m_ActiveControl : null; } }

        // True during the frame in which the action was performed.
        public bool triggered { get { return m_Enabled && m_Triggered; } }

        public void Enable() { m_Enabled = true; }

        public void Disable()
        {
            m_Enabled = false;
            m_Triggered = false;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return m_Enabled && m_Value is TValue v ? v : default;
        }

        // Host side: the control at controlPath (e.g. "/Keyboard/space") now gives this value.
        public void SetValue(object value, string controlPath = null)
        {
            m_Value = value;
            if (controlPath != null) Use(controlPath);
        }

        // Host side: the action is performed by the control at controlPath; triggered holds until this frame's
        // Update and coroutines have run (the next frame's, when called between frames).
        public void Trigger(string controlPath = null)
        {
            if (!m_Enabled) return;
            if (controlPath != null) Use(controlPath);
            if (m_Triggered) return;
            m_Triggered = true;
            FrameLoop.Ticked += ClearTriggered;
        }

        private void Use(string controlPath)
        {
            m_ActiveControl = new InputControl(controlPath);
            InputSystem.OnInput(controlPath);
        }

        private void ClearTriggered()
        {
            FrameLoop.Ticked -= ClearTriggered;
            m_Triggered = false;
        }
    }
}
