// Stand-in for Unity UI's UnityEngine.UI.MaskableGraphic (the engine is not here): a Graphic that a mask may clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        private bool m_Maskable = true;

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }
}
