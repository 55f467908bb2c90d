// Stand-in for the Input System's UnityEngine.InputSystem.InputActionReference (the package is not here): an asset
// that points at one action; its string form is "asset:map/action", as in the Input System.
namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        private InputAction m_Action;

        public InputAction action { get { return m_Action; } }
        public InputActionAsset asset { get { return m_Action?.actionMap?.asset; } }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.m_Action = action;
            return reference;
        }

        public override string ToString()
        {
            if (m_Action == null || asset == null) return base.ToString();
            return asset.name + ":" + m_Action.actionMap.name + "/" + m_Action.name;
        }
    }
}
