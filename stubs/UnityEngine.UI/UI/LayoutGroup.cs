// Stand-in for Unity UI's UnityEngine.UI.LayoutGroup (the engine is not here): padding and child alignment are held;
// there is no layout engine (no text metrics), so children are not placed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset m_Padding = new RectOffset();
        private TextAnchor m_ChildAlignment;   // 0, Unity's UpperLeft

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }
}
