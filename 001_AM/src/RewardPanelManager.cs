/*
 * Fills and styles a single reward panel: icon, title, element, name, description, an optional
 * sub-description, grade pips and character faces. Awake hides the optional parts. NotSetPanel or
 * one of the SetPanel overloads then writes the texts and applies layout by GameManager.Ins.LANG.
 * NotSelect and SetSelectColor recolour the panel for selection, and Earned marks it as taken. No
 * state is kept apart from the serialized child objects, so the last call to write a text, colour
 * or spacing decides what is shown.
 */
using COMDATA;
using AUDIO;
using MAGIC;
using SYS;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CHAR;

public class RewardPanelManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _imageItemIcon;
    [SerializeField]
    private GameObject _textTitle;
    [SerializeField]
    private GameObject _textMagicElement;
    [SerializeField]
    private GameObject _textName;
    [SerializeField]
    private GameObject _textDescription;
    [SerializeField]
    private GameObject _imageBackGround;
    [SerializeField]
    private GameObject _imageLine;
    [SerializeField]
    private GameObject _imageCheck;
    [SerializeField]
    private GameObject _effect;
    [SerializeField]
    private GameObject _textDescription_sub;
    [SerializeField]
    private GameObject _panelDescription_sub;
    [SerializeField]
    private GameObject _panelGrade;
    [SerializeField]
    private Sprite _spriteGrade;
    [SerializeField]
    private GameObject _faceCanvas;
    [SerializeField]
    private GameObject _facePrefab;

    /// <summary>
    /// Hides the optional parts so that a setup call shows only what it switches on. If the panel
    /// was created inactive, Awake runs on its first activation and would hide parts a setup call
    /// had already turned on.
    /// </summary>
    void Awake()
    {
        _faceCanvas.SetActive(false);
        _imageCheck.SetActive(false);
        _panelDescription_sub.SetActive(false);
        _panelGrade.SetActive(false);
    }

    /// <summary>
    /// Setup variant with no item icon; only this variant writes the element text and builds grade
    /// pips. The en flag aligns the description to the top, lowers its minimum font size to 9 and
    /// sets line spacing adjustment to -5, or to 0 for Thai.
    /// </summary>
    public void NotSetPanel(Sprite sprite, string name, string description, string title = "", string element = "", string description_sub = "", int maxGrade = 0,bool en = false)
    {
        _imageItemIcon.SetActive(false);
        _textMagicElement.GetComponent<TextMeshProUGUI>().text = element;

        _textTitle.GetComponent<TextMeshProUGUI>().text = title;
        _textName.GetComponent<TextMeshProUGUI>().text = name;
        _textDescription.GetComponent<TextMeshProUGUI>().text = description;

        // English and French widen the name box to 168 by 23.
        if (GameManager.Ins.LANG == ELANG.ENGLISH || GameManager.Ins.LANG == ELANG.FRENCH)
        {
            _textName.GetComponent<RectTransform>().sizeDelta = new Vector2(168f, 23f);
        }

        // Thai gets a larger description box, moves the element text down to y -10 and sets line
        // spacing to 40.
        if (GameManager.Ins.LANG == ELANG.THAI)
        {
            _textDescription.GetComponent<RectTransform>().sizeDelta = new Vector2(170f, 161f);
            _textMagicElement.GetComponent<RectTransform>().localPosition = new Vector3(0f, -10f);
            _textDescription.GetComponent<TextMeshProUGUI>().lineSpacing = 40f;
        }

        if (en)
        {
            _textDescription.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.Top;
            _textDescription.GetComponent<TextMeshProUGUI>().fontSizeMin = 9;
            _textDescription.GetComponent<TextMeshProUGUI>().lineSpacingAdjustment = -5f;
            if (GameManager.Ins.LANG == ELANG.THAI)
            {
                _textDescription.GetComponent<TextMeshProUGUI>().lineSpacingAdjustment = 0f;
            }
        }

        // Any nonzero maxGrade shows the grade panel; a negative value creates no pips but still
        // shows it. Each pip is a new black-tinted Image child, and pips from earlier calls are
        // not removed, so repeated calls add more.
        if (maxGrade != 0)
        {
            _panelGrade.SetActive(true);
            for (int i = 0; i < maxGrade; i++)
            {
                GameObject GradeObj = new GameObject();
                GradeObj.AddComponent<Image>();
                GradeObj.GetComponent<Image>().sprite = _spriteGrade;
                GradeObj.GetComponent<Image>().color = Color.black;
                GradeObj.transform.SetParent(_panelGrade.transform);

            }
            // Width is 10 plus 10.5 per pip and the height is kept: for maxGrade 3 the width is 10
            // + 31.5 = 41.5.
            _panelGrade.GetComponent<RectTransform>().sizeDelta = new Vector2(10f + 10.5f * maxGrade, _panelGrade.GetComponent<RectTransform>().sizeDelta.y);
        }


        // Runs after the en block. For Thai it sets the same spacing of 40 again and gives the sub
        // text 10. Languages not listed keep whatever spacing the prefab or an earlier call left.
        switch (GameManager.Ins.LANG)
        {
            case ELANG.ENGLISH:
            case ELANG.FRENCH:
                _textDescription.GetComponent<TextMeshProUGUI>().lineSpacing = -20;
                _textDescription_sub.GetComponent<TextMeshProUGUI>().lineSpacing = -20f;
                break;
            case ELANG.THAI:
                _textDescription.GetComponent<TextMeshProUGUI>().lineSpacing = 40;
                _textDescription_sub.GetComponent<TextMeshProUGUI>().lineSpacing = 10;
                break;
        }

        // An empty sub-description leaves the sub panel hidden, as Awake left it.
        if (description_sub != "")
        {
            _panelDescription_sub.SetActive(true);
            _textDescription_sub.GetComponent<TextMeshProUGUI>().text = description_sub;
            // During the tutorial both sub canvases sort at 91 and so draw above canvases with
            // lower orders.
            if (UtilityManager.Ins.IsTutorial())
            {
                _panelDescription_sub.GetComponent<Canvas>().sortingOrder = 91;
                _textDescription_sub.GetComponent<Canvas>().sortingOrder = 91;
            }
        }

    }

    /// <summary>
    /// Setup variant that shows the item icon with the given sprite. It leaves the element text,
    /// grade pips and tutorial sorting untouched. The sub panel is switched on here but never
    /// switched off, so reusing the panel with an empty sub text keeps the earlier one visible.
    /// </summary>
    public void SetPanel(Sprite sprite, string name, string description, string title = "", string description_sub = "")
    {

        _imageItemIcon.GetComponent<Image>().sprite = sprite;
        _textTitle.GetComponent<TextMeshProUGUI>().text = title;
        _textName.GetComponent<TextMeshProUGUI>().text = name;
        _textDescription.GetComponent<TextMeshProUGUI>().text = description;

        switch (GameManager.Ins.LANG)
        {
            case ELANG.ENGLISH:
            case ELANG.FRENCH:
                _textDescription.GetComponent<TextMeshProUGUI>().lineSpacing = -20;
                _textDescription_sub.GetComponent<TextMeshProUGUI>().lineSpacing = -20f;
                break;
            case ELANG.THAI:
                _textDescription.GetComponent<TextMeshProUGUI>().lineSpacing = 40;
                _textDescription_sub.GetComponent<TextMeshProUGUI>().lineSpacing = 10;
                break;
        }
        if (description_sub != "")
        {
            _panelDescription_sub.SetActive(true);
            _textDescription_sub.GetComponent<TextMeshProUGUI>().text = description_sub;
        }
    }

    /// <summary>
    /// Setup variant that puts a caller-supplied object in place of the icon. SetParent keeps the
    /// world position, and localPosition then moves the object to (0, adjustY) inside the panel.
    /// The sub-description is not written.
    /// </summary>
    public void SetPanel(GameObject obj, string name, string description, string title = "", float adjustY = 0f)
    {
        _imageItemIcon.SetActive(false);
        obj.transform.SetParent(this.gameObject.transform);
        obj.transform.localPosition = new Vector3(0f, adjustY);
        _textTitle.GetComponent<TextMeshProUGUI>().text = title;
        _textName.GetComponent<TextMeshProUGUI>().text = name;
        _textDescription.GetComponent<TextMeshProUGUI>().text = description;

        switch (GameManager.Ins.LANG)
        {
            case ELANG.ENGLISH:
            case ELANG.FRENCH:
                _textDescription.GetComponent<TextMeshProUGUI>().lineSpacing = -20;
                _textDescription_sub.GetComponent<TextMeshProUGUI>().lineSpacing = -20f;
                break;
            case ELANG.THAI:
                _textDescription.GetComponent<TextMeshProUGUI>().lineSpacing = 40;
                _textDescription_sub.GetComponent<TextMeshProUGUI>().lineSpacing = 10;
                break;
        }
    }

    /// <summary>
    /// Recolours only the background; the line keeps the colour SetSelectColor gave it.
    /// </summary>
    public void NotSelect()
    {
        _imageBackGround.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
    }

    public void SetSelectColor()
    {
        _imageLine.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorItemSelect_LINE;
        _imageBackGround.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorItemSelect_BG;
    }

    public void Earned()
    {
        // Removing the EventTrigger removes every pointer callback registered on it, so an earned
        // panel no longer reacts to selection.
        if (GetComponent<EventTrigger>() != null) Destroy(GetComponent<EventTrigger>());
        _imageBackGround.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        _imageCheck.SetActive(true);
        // The effect is optional. When it is set, each call creates a new copy, parents it without
        // keeping world position, centres it and plays its particle system.
        if (_effect == null) return;
        var effectObj = Instantiate(_effect);
        effectObj.transform.SetParent(this.gameObject.transform, false);
        effectObj.transform.localPosition = new Vector3(0f, 0f);
        effectObj.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Changes only the alpha and never the active state, so the sub text appears only if a setup
    /// call has already activated its panel.
    /// </summary>
    public void SwitchSubText(bool flg)
    {
        if (flg)
        {
            _panelDescription_sub.GetComponent<CanvasGroup>().alpha = 1f;
        }
        else
        {
            _panelDescription_sub.GetComponent<CanvasGroup>().alpha = 0f;
        }
    }

    /// <summary>
    /// Faces show only when the save holds more than one character; with one character the face
    /// canvas stays hidden. A specific ID adds one face, and CH_None adds one face per saved
    /// character in save order. Faces from earlier calls are not removed.
    /// </summary>
    public void SetFace(ECHARAID eCHARAID)
    {
        var saveData = GameManager.Ins.GetSaveData();

        if (saveData.charaDatas.Count > 1)
        {
            _faceCanvas.SetActive(true);

            if (eCHARAID != ECHARAID.CH_None)
            {
                var faceObj = Instantiate(_facePrefab, _faceCanvas.transform);
                // Takes the IMGPIECE sprite of the character master entry whose ID matches.
                var chara = GameManager.Ins.charaMaster.Charas.Find(ch => ch.ID == eCHARAID);
                faceObj.GetComponent<Image>().sprite = chara.IMGPIECE;
            }
            else
            {
                foreach (var item in saveData.charaDatas)
                {
                    var faceObj = Instantiate(_facePrefab, _faceCanvas.transform);
                    var chara = GameManager.Ins.charaMaster.Charas.Find(ch => ch.ID == item.PlayerData.eCHARAID);
                    faceObj.GetComponent<Image>().sprite = chara.IMGPIECE;
                }

            }
        }
    }

}
