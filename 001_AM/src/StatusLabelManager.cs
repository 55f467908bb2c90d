/*
 * Shows one status requirement in the UI as an icon and a number, colored by whether a character's
 * stat meets that number. Awake finds the scene object named GameManager and caches its system
 * variable master, so Awake must run before Init. Init stores the character, stat type and
 * required value, picks the icon, colors the text through ChangeColorText and then writes the
 * number. ChangeColorText reads only the stored fields, so it can be called again to recolor after
 * the character's stats change.
 */
using CHAR;
using SYS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatusLabelManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _imageStatusIcon;

    [SerializeField]
    private GameObject _textStatusValue;

    private GameManager _gameManager;

    private SystemVariableMaster _systemVariableMaster;

    private CharaData _charaData;

    private COMDATA.EVALUTYPE _valueType;

    private int _value;

    private void Awake()
    {
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _systemVariableMaster = _gameManager.systemVariableMaster;
    }

    /// <summary>
    /// 初期化を行う
    /// </summary>
    /// <param name="charaData">キャラのデータ</param>
    /// <param name="eVALUTYPE">評価のタイプ</param>
    /// <param name="value">値</param>
    public void Init(CharaData charaData, COMDATA.EVALUTYPE eVALUTYPE, int value)
    {
        _charaData = charaData;
        _valueType = eVALUTYPE;
        _value = value;

        // ステータスタイプに応じたアイコンを設定
        if (_systemVariableMaster.SystemImage.SystemStatusIcons.Find(ic => ic.ID == eVALUTYPE && ic.CHARAID == charaData.PlayerData.eCHARAID) != null)
        {
            // An icon registered for this character's ID is used first. Otherwise the generic icon
            // registered under CH_None for this stat type is used, so that entry has to exist for
            // every stat type passed in.
            _imageStatusIcon.GetComponent<Image>().sprite
                = _systemVariableMaster.SystemImage.SystemStatusIcons.Find(ic => ic.ID == eVALUTYPE && ic.CHARAID == charaData.PlayerData.eCHARAID).ICONIMAGE;
        }
        else
        {
            _imageStatusIcon.GetComponent<Image>().sprite
                = _systemVariableMaster.SystemImage.SystemStatusIcons.Find(ic => ic.ID == eVALUTYPE && ic.CHARAID == ECHARAID.CH_None).ICONIMAGE;
        }

        // 色の入れ替えを行う
        ChangeColorText();

        // テキストを設定
        _textStatusValue.GetComponent<TextMeshProUGUI>().text = value.ToString();
    }

    /// <summary>
    /// テキストの色の切り替え
    /// </summary>
    public void ChangeColorText()
    {
        // This flag stays false for any stat type other than the four handled below, so such
        // labels always show the shortage color.
        bool isEnough = false;

        // 数値をキャラクターのデータと照らし合わせて、超えているかどうか
        switch (_valueType)
        {
            case COMDATA.EVALUTYPE.ATK:
                // The comparison is >=, so a stat that equals the requirement counts as enough:
                // Atk 12 against a value of 12 gets the normal color.
                if (_charaData.Atk >= _value)
                {
                    isEnough = true;
                }
                break;
            case COMDATA.EVALUTYPE.DEF:
                if (_charaData.Def >= _value)
                {
                    isEnough = true;
                }
                break;
            case COMDATA.EVALUTYPE.SPD:
                if (_charaData.Spd >= _value)
                {
                    isEnough = true;
                }
                break;
            case COMDATA.EVALUTYPE.LUC:
                if (_charaData.Luc >= _value)
                {
                    isEnough = true;
                }
                break;
        }

        // 足りない場合、足りていない色に設定
        if (!isEnough)
        {
            _textStatusValue.GetComponent<TextMeshProUGUI>().color = _systemVariableMaster.SystemColor.SystemColorCostShortage;
        }
        else
        {
            // 大丈夫なら普通の色に設定する
            _textStatusValue.GetComponent<TextMeshProUGUI>().color = _systemVariableMaster.SystemColor.SystemColorTextDefult;
        }
    }
}
