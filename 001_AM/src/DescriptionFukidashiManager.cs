/*
 * Speech-bubble description popup. Awake hides it through its CanvasGroup and deactivates the
 * text, and Init shows it, punches the bubble's scale and types the given string in over 0.2
 * seconds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DescriptionFukidashiManager : MonoBehaviour
{
    GameManager _gameManager;

    #region SerializeField

    [SerializeField] private GameObject _textDescription = default;
    [SerializeField] private GameObject _imageFukidashi = default;

    #endregion SerializeField

    #region unityfunction
    private void Awake()
    {
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        gameObject.GetComponent<CanvasGroup>().alpha = 0;
        _textDescription.SetActive(false);
    }

    public void Init(string desc)
    {
        gameObject.GetComponent<CanvasGroup>().alpha = 1;

        // DOTween punch with vibrato 12 and elasticity 1, lasting 0.2 s.
        _imageFukidashi.transform.DOPunchScale(new Vector3(1.1f, 1.1f), 0.2f, 12, 1f);
        _textDescription.SetActive(true);
        _textDescription.GetComponent<TextMeshProUGUI>().DOText(desc, 0.2f);
    }
    #endregion unityfunction
}
