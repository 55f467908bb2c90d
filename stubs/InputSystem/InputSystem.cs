// Stand-in for the Input System's UnityEngine.InputSystem.InputSystem (the package is not here): the layout query
// the game makes. There is no layout database here, so a layout is based only on itself.
using System;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        public static bool IsFirstLayoutBasedOnSecond(string firstLayoutName, string secondLayoutName)
        {
            if (string.IsNullOrEmpty(firstLayoutName)) throw new ArgumentNullException(nameof(firstLayoutName));
            if (string.IsNullOrEmpty(secondLayoutName)) throw new ArgumentNullException(nameof(secondLayoutName));
            return string.Equals(firstLayoutName, secondLayoutName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
