using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// A speech bubble: shows a talk's message, either for the talk's time (then fades away and
/// destroys itself) or until it is removed, and can be turned to face the other way.
/// </summary>
public class FukidashiManager : MonoBehaviour
{
    [SerializeField] private GameObject _imageBalloon;
    [SerializeField] private TextMeshProUGUI _textMessage;
    /// <summary>
    /// How long a timed bubble takes to fade once its time is up.
    /// </summary>
    [SerializeField] private float _fadeDuration = 0.3f;

    private bool _destroyFlg;

    /// <summary>
    /// Shows the talk; after its WITE seconds the bubble fades away.
    /// </summary>
    public void TalkStart(COMDATA.TalkPrm talkPrm)
    {
        SetTalk(talkPrm);
        if (talkPrm.WITE > 0f)
        {
            StartCoroutine(CoTalkEnd(talkPrm.WITE));
        }
    }

    /// <summary>
    /// Shows the talk until the bubble is removed.
    /// </summary>
    public void TalkKeep(COMDATA.TalkPrm talkPrm)
    {
        SetTalk(talkPrm);
    }

    /// <summary>
    /// Turns the balloon to point the other way; the text stays readable.
    /// </summary>
    public void FukidashiFlip(bool flip)
    {
        var scale = _imageBalloon.transform.localScale;
        scale.x = flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        _imageBalloon.transform.localScale = scale;
    }

    /// <summary>
    /// Fades the bubble out over duration, then destroys it. A bubble already going away is left
    /// to that.
    /// </summary>
    public IEnumerator FadeAndSelfDestruct(float duration)
    {
        if (_destroyFlg)
        {
            yield break;
        }
        _destroyFlg = true;
        var canvasGroup = GetComponent<CanvasGroup>();
        float start = canvasGroup.alpha;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            if (this == null)
            {
                yield break;
            }
            elapsed += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(start, 0f, elapsed / duration);
            yield return null;
        }
        if (this != null)
        {
            Destroy(gameObject);
        }
    }

    private void SetTalk(COMDATA.TalkPrm talkPrm)
    {
        _textMessage.text = talkPrm.MSG;
        GetComponent<Canvas>().sortingOrder = talkPrm.SORTINGORDER;
        GetComponent<CanvasGroup>().alpha = 1f;
    }

    private IEnumerator CoTalkEnd(float wait)
    {
        yield return new WaitForSeconds(wait);
        yield return FadeAndSelfDestruct(_fadeDuration);
    }
}
