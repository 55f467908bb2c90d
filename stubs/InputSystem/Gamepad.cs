// Stand-in for the Input System's UnityEngine.InputSystem.Gamepad (the package is not here): current stays null until
// a gamepad that the host plugged in (InputSystem.AddDevice) is used; the motor speeds are only kept.
namespace UnityEngine.InputSystem
{
    public class Gamepad : InputDevice
    {
        private float m_LowFrequencyMotorSpeed;
        private float m_HighFrequencyMotorSpeed;

        public Gamepad(string layoutName = "Gamepad") : base(layoutName) { }

        public static Gamepad current { get; private set; }

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            current = this;
        }

        public virtual void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            m_LowFrequencyMotorSpeed = lowFrequency;
            m_HighFrequencyMotorSpeed = highFrequency;
        }
    }
}
