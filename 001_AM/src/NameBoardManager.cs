using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A name board shown beside a character, an enemy or a message: name, second line (alias or
/// guild), type line and icon. It fades in over the board data's FadeDuration, faces the side it
/// stands on, and fades out and removes itself through SelfDestruct.
/// </summary>
public class NameBoardManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _textName;
    [SerializeField] private TextMeshProUGUI _textAka_Guild;
    [SerializeField] private TextMeshProUGUI _textType;
    [SerializeField] private Image _imageIcon;
    /// <summary>
    /// The board's background, mirrored for a board on the left.
    /// </summary>
    [SerializeField] private RectTransform _imageBase;

    public void Set(NameBoard_In nameBoard_In)
    {
        _textName.text = nameBoard_In.Name;
        _textAka_Guild.text = nameBoard_In.Aka_Guild;
        _textType.text = nameBoard_In.Type;
        // Enemy and message boards, and some characters, have no type line.
        _textType.gameObject.SetActive(!string.IsNullOrEmpty(nameBoard_In.Type));
        _imageIcon.sprite = nameBoard_In.Icon;

        var scale = _imageBase.localScale;
        scale.x = nameBoard_In.eNAMEBOARD == ENAMEBOARD.LEFT ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        _imageBase.localScale = scale;

        // A zero duration shows the board at once.
        var canvasGroup = GetComponent<CanvasGroup>();
        if (nameBoard_In.FadeDuration > 0)
        {
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, nameBoard_In.FadeDuration);
        }
        else
        {
            canvasGroup.alpha = 1;
        }
    }

    /// <summary>
    /// Fades the board out over fadeduration seconds, then destroys it.
    /// </summary>
    public IEnumerator SelfDestruct(float fadeduration)
    {
        GetComponent<CanvasGroup>().DOFade(0, fadeduration);
        yield return new WaitForSeconds(fadeduration);
        Destroy(gameObject);
    }
}
