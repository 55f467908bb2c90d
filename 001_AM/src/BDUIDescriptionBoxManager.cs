/*
 * Shows text in a description box. IconDiscription sets free text and, unless told otherwise,
 * first resizes the panel and text to a rough line estimate. StatusDescription lists the
 * character's nonzero ATK, DEF, SPD and LUC buff or debuff percentages without resizing. Awake
 * caches the GameManager found by object name.
 */
using UnityEngine;
using TMPro;

public class BDUIDescriptionBoxManager : MonoBehaviour
{
    [SerializeField] private GameObject _panelBackGround;
    [SerializeField] private GameObject _textDescription;
    private GameManager _gameManager;
    private SYS.SystemVariableMaster _systemVariableMaster;
    private void Awake()
    {
        // Find returns null if no object is named "GameManager", and GetComponent on it then
        // throws.
        GameObject gameManagerObj = GameObject.Find("GameManager");
        _gameManager = gameManagerObj.GetComponent<GameManager>();
        _systemVariableMaster = _gameManager.systemVariableMaster;
    }
    public void IconDiscription(string descriptionText, bool resize=true)
    {
        if (resize)
        {
            // Resizing runs before the text is set, using the new text.
            ResizingTextBox(descriptionText);
        }
        _textDescription.GetComponent<TextMeshProUGUI>().text = "";
        _textDescription.GetComponent<TextMeshProUGUI>().text = descriptionText;
    }
    
    /// <summary>
    /// Line estimate: newline count plus one line per 10 characters (at least one line), 15 units per line, at a fixed
    /// width of 125. For 25 characters with one "\n", that is 1 + 2 = 3 lines, or 45 high.
    /// </summary>
    private void ResizingTextBox(string descriptiontext)
    {
        //改行後の位置検索を
        int sizeY = 0;
        // Counts each "\n" in the text, which gives the explicit line breaks.
        int addNyLine = CountOf(descriptiontext, new string[] {"\n"});

        int textLength = descriptiontext.Length;
        if (textLength != 0)
        {
            addNyLine += (textLength / 10);
        }
        // Only an empty string reaches zero here, so the box always keeps at least one line.
        if (addNyLine == 0)
        {
            addNyLine = 1;
        }
        
        sizeY = addNyLine * 15;
        
        //画像のサイズ調整20行で1画面
        _panelBackGround.GetComponent<RectTransform>().sizeDelta = new Vector2(125, sizeY);
        _textDescription.GetComponent<RectTransform>().sizeDelta = new Vector2(125, sizeY);

    }

    private static int CountOf(string target, params string[] strArray)
    {
        int cnt = 0;

        foreach (string s in strArray)
        {
            // Matches do not overlap, because the search resumes after each match; for example,
            // "aa" in "aaa" counts once.
            int pos = target.IndexOf(s, 0);
            while (pos != -1)
            {
                cnt++;
                pos = target.IndexOf(s, pos + s.Length);
            }

        }

        return cnt;
    }

    /// <summary>
    /// Each nonzero value adds one line, "label:value%"; for example, ATK 10 and SPD -5 give two
    /// lines, and all zeros give an empty box.
    /// </summary>
    public void StatusDescription(CHAR.CharaData charaData)
    {
        //文字列作成
        int calcValue = 0;
        string valueString = "";
        calcValue = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBuffDebuff(charaData, BU.EVALUTYPE_BUFFDEBUFF.ATK);
        if (calcValue != 0)
        {
            valueString += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ATK) + ":" + calcValue.ToString() + "%\n";
            calcValue = 0;
        }
        calcValue = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBuffDebuff(charaData, BU.EVALUTYPE_BUFFDEBUFF.DEF);
        if (calcValue != 0)
        {
            valueString += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DEF) + ":" + calcValue.ToString() + "%\n";
            calcValue = 0;
        }
        calcValue = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBuffDebuff(charaData, BU.EVALUTYPE_BUFFDEBUFF.SPD);
        if (calcValue != 0)
        {
            valueString += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPD) + ":" + calcValue.ToString() + "%\n";
            calcValue = 0;
        }
        calcValue = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBuffDebuff(charaData, BU.EVALUTYPE_BUFFDEBUFF.LUC);
        if (calcValue != 0)
        {
            valueString += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LUC) + ":" + calcValue.ToString() + "%\n";
            calcValue = 0;
        }

        _textDescription.GetComponent<TextMeshProUGUI>().text = "";
        _textDescription.GetComponent<TextMeshProUGUI>().text = valueString;
    }

}
