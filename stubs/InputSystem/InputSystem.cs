// Stand-in for the Input System's UnityEngine.InputSystem.InputSystem (the package is not here): the layout query
// the game makes, and the devices the host plugs in. There is no layout database here, so a layout is based only on
// itself.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> s_Devices = new List<InputDevice>();

        // Host side: a device plugged in.
        public static InputDevice AddDevice(InputDevice device)
        {
            s_Devices.Add(device);
            return device;
        }

        // A control was used: its device becomes current, as on a device's input in the Input System.
        internal static void OnInput(string controlPath)
        {
            s_Devices.FindLast(d => controlPath.StartsWith(d.path + "/"))?.MakeCurrent();
        }

        public static bool IsFirstLayoutBasedOnSecond(string firstLayoutName, string secondLayoutName)
        {
            if (string.IsNullOrEmpty(firstLayoutName)) throw new ArgumentNullException(nameof(firstLayoutName));
            if (string.IsNullOrEmpty(secondLayoutName)) throw new ArgumentNullException(nameof(secondLayoutName));
            return string.Equals(firstLayoutName, secondLayoutName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
