// Stand-in for Unity UI's UnityEngine.UI.ScrollRect (the engine is not here): its content, viewport and vertical
// scrollbar, and the vertical scroll position (0 bottom, 1 top), kept in step with the scrollbar. Nothing is laid
// out, so the content is not moved.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private RectTransform m_Content;
        private RectTransform m_Viewport;
        private Scrollbar m_VerticalScrollbar;
        private float m_VerticalNormalizedPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set
            {
                if (m_VerticalScrollbar && isActiveAndEnabled) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
                m_VerticalScrollbar = value;
                if (m_VerticalScrollbar && isActiveAndEnabled) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set
            {
                SetVerticalNormalizedPosition(value);
                if (m_VerticalScrollbar) m_VerticalScrollbar.Set(m_VerticalNormalizedPosition, false);
            }
        }

        private void SetVerticalNormalizedPosition(float value)
        {
            m_VerticalNormalizedPosition = value;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            base.OnDisable();
        }
    }
}
