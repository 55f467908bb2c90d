using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen fade panel, instantiated for one fade; it destroys itself when the fade is over.
/// </summary>
public class FadeManager : MonoBehaviour
{
    public enum EFADETYPE
    {
        BATTLEIN,
    }

    [SerializeField] private Image _image;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private float _fadeTime = 0.5f;
    [SerializeField] private Color _colorWhite = Color.white;
    [SerializeField] private Color _colorBlack = Color.black;

    /// <summary>
    /// BATTLEIN starts covered, holds wait seconds, then clears. fadeblackflg or forceblack fade
    /// from black instead of white.
    /// </summary>
    public void Fade(EFADETYPE type, bool fadeblackflg = false, float wait = 0.2f, bool forceblack = false)
    {
        _image.color = fadeblackflg || forceblack ? _colorBlack : _colorWhite;
        _canvasGroup.alpha = 1f;
        switch (type)
        {
            case EFADETYPE.BATTLEIN:
                StartCoroutine(CoFadeIn(wait));
                break;
        }
    }

    private IEnumerator CoFadeIn(float wait)
    {
        yield return new WaitForSeconds(wait);

        float time = 0f;
        while (time < _fadeTime)
        {
            time += Time.deltaTime;
            _canvasGroup.alpha = 1f - Mathf.Clamp01(time / _fadeTime);
            yield return null;
        }
        Destroy(gameObject);
    }
}
