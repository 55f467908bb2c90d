// Stand-in for the Input System's UnityEngine.InputSystem.InputControl (the package is not here): a control known by
// its path, e.g. "/Keyboard/space"; its name is the last part.
namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        private readonly string m_Path;

        internal InputControl(string path)
        {
            m_Path = path;
        }

        public string path { get { return m_Path; } }

        public string name
        {
            get
            {
                int i = m_Path.LastIndexOf('/');
                return i < 0 ? m_Path : m_Path.Substring(i + 1);
            }
        }
    }
}
