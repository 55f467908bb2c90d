// Stand-in for UIEffect's Coffee.UIExtensions.UIShiny (the library is not here): a shine sweeping across a UI
// graphic. effectFactor is the sweep's position (0 to 1); while playing it moves from 0 to 1 over the duration.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    public class UIShiny : BaseMeshEffect
    {
        private float m_EffectFactor;
        private float m_Duration = 1f;
        private bool m_Playing;

        public float effectFactor
        {
            get { return m_EffectFactor; }
            set { m_EffectFactor = Mathf.Clamp01(value); }
        }

        public void Play(bool reset)
        {
            if (reset) m_EffectFactor = 0f;
            m_Playing = true;
        }

        public void Stop(bool reset)
        {
            if (reset) m_EffectFactor = 0f;
            m_Playing = false;
        }

        private void Update()
        {
            if (!m_Playing) return;
            m_EffectFactor = Mathf.Clamp01(m_EffectFactor + Time.deltaTime / m_Duration);
            if (m_EffectFactor >= 1f) m_Playing = false;
        }
    }
}
