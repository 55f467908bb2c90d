/*
 * Shows a selected book using the custom book sprite, with optional magic and enchant icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedBookManager : MonoBehaviour
{
    [SerializeField]
    private Image _magicIcon;
    [SerializeField]
    private Image _magicEnchant;
    [SerializeField]
    private Image _bookImage;
    [SerializeField]
    private Sprite _bookCustomImage;

    /// <summary>
    /// The book sprite is always replaced. A null icon leaves that Image in whatever state it had
    /// and does not hide it.
    /// </summary>
    public void Init(Sprite micon, Sprite eicon)
    {
        _bookImage.sprite = _bookCustomImage;
        if (micon != null)
        {
            _magicIcon.gameObject.SetActive(true);
            _magicIcon.enabled = true;
            _magicIcon.sprite = micon;
        }

        if (eicon != null)
        {
            _magicEnchant.gameObject.SetActive(true);
            _magicEnchant.enabled = true;
            _magicEnchant.sprite = eicon;
        }
    }
}
