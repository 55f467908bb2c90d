// Stand-in for Unity UI's UnityEngine.UI.HorizontalOrVerticalLayoutGroup (the engine is not here): holds the spacing.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }
}
