// Stand-in for the Input System's UnityEngine.InputSystem.InputDevice (the package is not here): a device is the
// control at the root of its path ("/" + its layout name).
namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        internal InputDevice(string layoutName) : base("/" + layoutName) { }

        public virtual void MakeCurrent() { }
    }
}
