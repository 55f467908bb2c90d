// Stand-in for Unity UI's UnityEngine.UI.Graphic (the engine is not here): a UI element's colour and whether it
// takes raycasts, on a RectTransform; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = new Color(1f, 1f, 1f, 1f);
        private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
    }
}
