// Stand-in for Damage Numbers Pro's DamageNumbersPro.DamageNumber (the library is not here): a popup text. Spawn
// makes a copy of this prefab at a position, holding the given text; a copy lives for its lifetime plus the fade-out
// and then destroys itself.
using TMPro;
using UnityEngine;

namespace DamageNumbersPro
{
    public class DamageNumber : MonoBehaviour
    {
        public string leftText = "";
        public float lifetime = 2f;
        public float durationFadeOut = 0.2f;

        private Color m_Color = new Color(1f, 1f, 1f, 1f);
        private TMP_FontAsset m_FontAsset;
        private float m_Age;

        public DamageNumber Spawn(Vector3 newPosition, string newLeftText)
        {
            var newDN = Instantiate(gameObject, newPosition, Quaternion.identity).GetComponent<DamageNumber>();
            newDN.leftText = newLeftText;
            newDN.m_Age = 0f;
            return newDN;
        }

        public DamageNumber Spawn(Vector3 newPosition, string newLeftText, Color newColor)
        {
            var newDN = Spawn(newPosition, newLeftText);
            newDN.SetColor(newColor);
            return newDN;
        }

        public void SetColor(Color newColor)
        {
            m_Color = newColor;
        }

        public void SetFontMaterial(TMP_FontAsset font)
        {
            m_FontAsset = font;
        }

        private void Update()
        {
            m_Age += Time.deltaTime;
            if (m_Age >= lifetime + durationFadeOut) Destroy(gameObject);
        }
    }
}
