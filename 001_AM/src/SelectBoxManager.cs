/*
 * Fills a two-part select box with a sprite and text for each part. Null or empty arguments leave
 * the current content as it is. The getters give callers direct access to both panels.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectBoxManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _panelTop;
    [SerializeField]
    private GameObject _textTop;
    [SerializeField]
    private GameObject _panelBelow;
    [SerializeField]
    private GameObject _textBelow;
    [SerializeField]
    public Button UiButtonSelect;

    public void SetSelectBox(Sprite topsprite, string topstring, Sprite belowsprite, string belowtext, bool nouse = false)
    {
        //Sprite
        if (topsprite != null)
        {
            _panelTop.GetComponent<Image>().sprite = topsprite;
        }
        if (!string.IsNullOrEmpty(topstring))
        {
            _textTop.GetComponent<TextMeshProUGUI>().text = topstring;
        }
        if (belowsprite != null)
        {
            _panelBelow.GetComponent<Image>().sprite = belowsprite;
        }
        if (!string.IsNullOrEmpty(belowtext))
        {
            _textBelow.GetComponent<TextMeshProUGUI>().text = belowtext;
        }

        // Hides the top panel and text; no path in this class shows them again.
        if (nouse)
        {
            _panelTop.SetActive(false);
            _textTop.SetActive(false);
        }
    }

    public GameObject GetPanelBelow()
    {
        return _panelBelow;
    }

    public GameObject GetPanelTop()
    {
        return _panelTop;
    }

}
