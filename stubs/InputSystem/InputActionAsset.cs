// Stand-in for the Input System's UnityEngine.InputSystem.InputActionAsset (the package is not here): the asset's
// action maps.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> m_ActionMaps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps { get { return m_ActionMaps; } }

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name) { m_Asset = this };
            m_ActionMaps.Add(map);
            return map;
        }
    }
}
