// Stand-in for TextMesh Pro's TMPro.TMP_Text (the library is not here): holds the text, font, sizes, spacing and
// alignment; nothing is rendered or measured.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_text = string.Empty;
        private TMP_FontAsset m_fontAsset;
        private float m_fontSize = 36f;
        private float m_fontSizeMin = 18f;
        private float m_fontSizeMax = 72f;
        private float m_lineSpacing;
        private float m_lineSpacingMax;
        private TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text { get { return m_text; } set { m_text = value; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMin { get { return m_fontSizeMin; } set { m_fontSizeMin = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }
        public float lineSpacing { get { return m_lineSpacing; } set { m_lineSpacing = value; } }
        public float lineSpacingAdjustment { get { return m_lineSpacingMax; } set { m_lineSpacingMax = value; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }

        // The alpha of the vertex colour, as TMP keeps it.
        public float alpha
        {
            get { return color.a; }
            set { var c = color; c.a = value; color = c; }
        }
    }
}
