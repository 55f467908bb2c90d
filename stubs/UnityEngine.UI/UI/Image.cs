// Stand-in for Unity UI's UnityEngine.UI.Image (the engine is not here): holds its sprite, fill amount and raycast padding.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;
        private float m_FillAmount = 1f;
        private Vector4 m_RaycastPadding;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        // Kept between 0 and 1, as Unity does.
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        public Vector4 raycastPadding { get { return m_RaycastPadding; } set { m_RaycastPadding = value; } }
    }
}
