// Stand-in for the Input System's UnityEngine.InputSystem.InputActionMap (the package is not here): a named list of actions.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        private readonly string m_Name;
        internal InputActionAsset m_Asset;
        private readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            m_Name = name;
        }

        public string name { get { return m_Name; } }
        public InputActionAsset asset { get { return m_Asset; } }
        public IReadOnlyList<InputAction> actions { get { return m_Actions; } }

        /// <summary>
        /// Null, empty and duplicate names are added here; the Input System throws on them.
        /// </summary>
        public InputAction AddAction(string name)
        {
            var action = new InputAction(name) { m_ActionMap = this };
            m_Actions.Add(action);
            return action;
        }
    }
}
