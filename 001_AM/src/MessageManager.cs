using System.Collections;
using COMDATA;
using TMPro;
using UnityEngine;

/// <summary>
/// One line of the battle action list: the action name, its MP cost and its target. Lines are
/// stacked by index, one line height apart.
/// </summary>
public class MessageManager : MonoBehaviour
{
    public enum EMESSAGEPOS
    {
        MSSGPOS_UP,
        MSSGPOS_DOWN,
    }

    [SerializeField] private TextMeshProUGUI _textMessage;
    [SerializeField] private TextMeshProUGUI _textCost;
    [SerializeField] private TextMeshProUGUI _textTarget;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private float _lineHeight = 40f;
    [SerializeField] private float _moveTime = 0.2f;
    [SerializeField] private Color _actionColor = Color.white;
    [SerializeField] private Color _disableColor = Color.grey;

    private Coroutine _move;
    private Coroutine _color;

    /// <summary>
    /// An action line at row index (from 1). It appears over fadeTime, sliding in from slideX to
    /// its place.
    /// </summary>
    public void SetMessage(string message, int mpCost, int index, EMESSAGETYPE type, float fadeTime, float slideX, ABILITY.EABILITID abilityId, string targetName, EnemyDataGroup target)
    {
        _textMessage.text = message;
        _textCost.text = mpCost.ToString();
        _textTarget.text = targetName;
        Show(new Vector3(slideX, RowY(index)), new Vector3(0f, RowY(index)), fadeTime);
    }

    /// <summary>
    /// A single message line with no cost or target, e.g. the enemy's action.
    /// </summary>
    public void SetMessage(string message, EMESSAGETYPE type, float fadeTime)
    {
        _textMessage.text = message;
        Show(Vector3.zero, Vector3.zero, fadeTime);
    }

    /// <summary>
    /// Moves the line one row up or down over duration seconds.
    /// </summary>
    public void SetMessagePos(EMESSAGEPOS pos, float duration = -1f)
    {
        var from = transform.localPosition;
        var to = from + new Vector3(0f, pos == EMESSAGEPOS.MSSGPOS_UP ? _lineHeight : -_lineHeight);
        Move(from, to, duration < 0f ? _moveTime : duration, false);
    }

    public void UpdateMpCost(int mpCost)
    {
        _textCost.text = mpCost.ToString();
    }

    /// <summary>
    /// Turns the text to the acting colour over duration seconds.
    /// </summary>
    public void SetActionTextColor(float duration)
    {
        ChangeColor(_actionColor, duration);
    }

    /// <summary>
    /// Greys the text out over duration seconds, for an action that will not run.
    /// </summary>
    public void SetActionTextColorDisable(float duration)
    {
        ChangeColor(_disableColor, duration);
    }

    public void Finish()
    {
        Destroy(gameObject);
    }

    private float RowY(int index)
    {
        return -(index - 1) * _lineHeight;
    }

    private void Show(Vector3 from, Vector3 to, float fadeTime)
    {
        Move(from, to, fadeTime, true);
    }

    private void Move(Vector3 from, Vector3 to, float duration, bool fadeIn)
    {
        if (_move != null)
        {
            StopCoroutine(_move);
        }
        _move = StartCoroutine(CoMove(from, to, duration, fadeIn));
    }

    private IEnumerator CoMove(Vector3 from, Vector3 to, float duration, bool fadeIn)
    {
        float time = 0f;
        while (time < duration)
        {
            float t = Mathf.Clamp01(time / duration);
            transform.localPosition = Vector3.Lerp(from, to, t);
            if (fadeIn)
            {
                _canvasGroup.alpha = t;
            }
            time += Time.deltaTime;
            yield return null;
        }
        transform.localPosition = to;
        if (fadeIn)
        {
            _canvasGroup.alpha = 1f;
        }
        _move = null;
    }

    private void ChangeColor(Color color, float duration)
    {
        if (_color != null)
        {
            StopCoroutine(_color);
        }
        _color = StartCoroutine(CoColor(color, duration));
    }

    private IEnumerator CoColor(Color color, float duration)
    {
        var texts = new[] { _textMessage, _textCost, _textTarget };
        var starts = new Color[texts.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            starts[i] = texts[i].color;
        }
        float time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i].color = Color.Lerp(starts[i], color, Mathf.Clamp01(time / duration));
            }
            yield return null;
        }
        foreach (var text in texts)
        {
            text.color = color;
        }
        _color = null;
    }
}
