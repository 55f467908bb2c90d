/*
 * Builds one choice button for a cut scene from CutButtonData, or a timing-gauge button from
 * TimingButtonData, and reports the gauge value when stopped. The data overload hides every child,
 * then turns back on only the label, icon, cost and probability parts the data asks for. It reads
 * cost balances from the save data cached in Awake. ChangeQaText fills each result line from the
 * cut scene master and also remembers a reward item, which ShowDesc later shows on the description
 * board. The timing overload starts ActivateGage, which starts CoTimingGage; Stop ends that loop
 * and returns where the slider was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ITEM;
using UnityEngine;
using UnityEngine.UI;
using SYS;
using QUEST;
using CUT;
using COMDATA;
using TMPro;
using System.Linq;
using AUDIO;
using DG.Tweening;
using CHAR;

public class CutButtonManager : MonoBehaviour
{
    //変数
    [SerializeField] GameObject _imageButtonBase;
    [SerializeField] GameObject _imageButtonBGLine;
    [SerializeField] GameObject _textButtonCommit;
    [SerializeField] GameObject _imageIcon;
    [SerializeField] GameObject _textMessage;
    [SerializeField] GameObject _textCost;
    [SerializeField] GameObject _imageCost;
    [SerializeField] GameObject _textProb;

    //コスト用リソース　※本来はマスタから
    [SerializeField]
    Sprite _iCON_JEWEL;
    [SerializeField]
    Sprite _iCON_LANTAN;

    //タイミング演出
    [SerializeField] GameObject _timingGage;
    [SerializeField] Slider _timingSlider;
    [SerializeField] bool _timingGageActive = false;

    //データ関連
    SaveData _saveData;
    GameManager _gameManager;
    SystemVariableMaster _systemVariable;

    bool _timingActive;
    float _time;
    ITEM.Item _item;

    public void Awake()
    {
        // Needs a scene object named "GameManager" to exist before this Awake runs; the save data
        // and system variables are cached here and read by Initialize and ChangeQaText.
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _saveData = _gameManager.GetSaveData();
        _systemVariable = _gameManager.systemVariableMaster;
    }

    public void Initialize(CutButtonData cutButtonData, string chara = "")
    {
        // Every part is hidden and the probability text is cleared first, so only what this call's
        // data enables shows, and the Thai check at the end sees only this call's text.
        _timingGage.SetActive(false);
        _textButtonCommit.SetActive(false);
        _imageIcon.SetActive(false);
        _textMessage.SetActive(false);
        _textCost.SetActive(false);
        _imageCost.SetActive(false);
        _textProb.SetActive(false);
        _textProb.GetComponent<TextMeshProUGUI>().text = "";

        if (cutButtonData.TEXT_BUTTON_COMMENT != 0)
        {
            _textButtonCommit.SetActive(true);

            //引数に文字列がある場合はその文字列を表示する
            if (chara != "")
            {
                _textButtonCommit.GetComponent<TextMeshProUGUI>().text = chara;
            }
            else
            {
                _textButtonCommit.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, cutButtonData.TEXT_BUTTON_COMMENT);
            }
        }

        if (cutButtonData.ICON != null)
        {
            _imageIcon.SetActive(true);
            _imageIcon.GetComponent<Image>().sprite = cutButtonData.ICON;
        }

        // An ITEM cost falls back to LACRIMA when the save holds no items, so the ITEM case below
        // can always read itemDatas[0].
        ECOST eCOST = cutButtonData.ECOST;
        if (eCOST == ECOST.ITEM)
        {
            if (SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().itemDatas.Count() == 0)
            {
                eCOST = ECOST.LACRIMA;
            }
        }
        // When the player holds less than COST_VALUE, the base image is tinted with the disable
        // color; this method only darkens it and does not set an enabled color back.
        if (eCOST != ECOST.NONE)
        {
            _imageCost.SetActive(true);
            _textCost.SetActive(true);
            _textCost.GetComponent<TextMeshProUGUI>().text = "";
            switch (eCOST)
            {
                case ECOST.JEWEL:
                    _imageCost.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageJwaleIcon;
                    //所持ジュエル数が必要数より少ない場合は、ボタンを無効色にする
                    if (_saveData.JEWEL < cutButtonData.COST_VALUE)
                    {
                        _imageButtonBase.GetComponent<Image>().color = _systemVariable.SystemColor.SystemColorDisable;
                    }
                    _textCost.GetComponent<TextMeshProUGUI>().text = "x" + cutButtonData.COST_VALUE.ToString();
                    break;
                case ECOST.LANTAN:
                    _imageCost.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageLantanIcon;
                    // The lantern balance comes from the current dungeon rather than the top level
                    // of the save data.
                    if (_saveData.currentDungeon.CurrentLantan < cutButtonData.COST_VALUE)
                    {
                        _imageButtonBase.GetComponent<Image>().color = _systemVariable.SystemColor.SystemColorDisable;
                    }
                    // Choosing a lantern cost also asks the cut scene manager to show its LACRIMA
                    // UI element.
                    SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().DisplayBDUi(EUIOBJ.LACRIMA);
                    _textCost.GetComponent<TextMeshProUGUI>().text = "x" + cutButtonData.COST_VALUE.ToString();
                    break;
                case ECOST.LACRIMA:
                    _imageCost.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageLacrimaIcon;
                    // With no LIFE entry in lacrimaDatas, neither the cost text nor the button is
                    // recolored; only when one exists and its Number is under COST_VALUE do both
                    // change.
                    if (_saveData.lacrimaDatas.Count(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE) > 0)
                    {
                        if (_saveData.lacrimaDatas.Find(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number < cutButtonData.COST_VALUE)
                        {
                            _textCost.GetComponent<TextMeshProUGUI>().color = _systemVariable.SystemColor.SystemColor_CheckRed;
                            _imageButtonBase.GetComponent<Image>().color = _systemVariable.SystemColor.SystemColorDisable;
                        }
                    }
                        _textCost.GetComponent<TextMeshProUGUI>().text = "x" + cutButtonData.COST_VALUE.ToString();
                    break;
                case ECOST.ITEM:
                    // The icon is that of the first saved item, looked up by ID in the item
                    // master; no count text is written, so the cost text stays empty.
                    _imageCost.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.itemMaster.Items.Find(i => i.ID == SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().itemDatas[0].eITEMID).ITEMICON;
                    break;
            }
        }

        if (cutButtonData.PROBT_EXT_FLG) //コマンドの下に成功確率などを表示する場合
        {
            // Two or more results count as a rolled check: index 0 is treated as success and index
            // 1 as failure. With PROB 0.755 the label gains " (" + rate text + "75%)", because
            // FloorToInt truncates 75.5.
            if (cutButtonData.SUBCUTPROBs.Count > 1)    //判定結果が2つ以上あると、判定を行うと判断する
            {
                string asteriskMessage = " (";
                asteriskMessage += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SUCCESS_RATE);
                asteriskMessage += Mathf.FloorToInt(cutButtonData.SUBCUTPROBs[0].PROB * 100f).ToString() + "%)";
                _textButtonCommit.GetComponent<TextMeshProUGUI>().text += asteriskMessage;

                string satisfactionLevelText = "";
                satisfactionLevelText += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_QA_SUCCSESS);
                satisfactionLevelText += " ";
                satisfactionLevelText += ChangeQaText(cutButtonData.SUBCUTPROBs[0].SUBCUTID);
                // The failure label and its result follow inside a red color tag after two spaces.
                satisfactionLevelText += "  <color=#ff0000>";
                satisfactionLevelText += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_QA_FAILURE);
                satisfactionLevelText += " ";
                satisfactionLevelText += ChangeQaText(cutButtonData.SUBCUTPROBs[1].SUBCUTID);
                _textProb.GetComponent<TextMeshProUGUI>().text = satisfactionLevelText;
            }
            else
            {
                _textProb.GetComponent<TextMeshProUGUI>().text = ChangeQaText(cutButtonData.SUBCUTPROBs[0].SUBCUTID);
            }
            _textProb.SetActive(true);
        }

        //クリアとオーバー文字
        switch (cutButtonData.TEXT_MESSAGE)
        {
            case ESYSTEM_TEXT_LOCALIZATION_KEY.DAIZA_CUT_CLEAR:
            case ESYSTEM_TEXT_LOCALIZATION_KEY.DAIZA_CUT_OVER:
            case ESYSTEM_TEXT_LOCALIZATION_KEY.GLORY_CUT_CLEAR:
            case ESYSTEM_TEXT_LOCALIZATION_KEY.GLORY_CUT_OVER:
                _textProb.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, cutButtonData.TEXT_MESSAGE);
                _textProb.SetActive(true);
                break;
        }

        //タイ語は文章が長いのでY軸上げる
        if(_gameManager.LANG == ELANG.THAI)
        {
            // Only when a probability line is shown is the main label moved to local (0, 5).
            if(_textProb.GetComponent<TextMeshProUGUI>().text != "")
                _textButtonCommit.GetComponent<RectTransform>().localPosition = new Vector3(0,5);
        }
            
    }

    /// <summary>
    /// Returns the localized result text for one cut ID. The format is looked up under
    /// "SYSTEM_QA_MESSAGE_" followed by the ID name, and each placeholder it contains decides which
    /// behavior is read from the cut scene master. Every branch writes the same conv.VALUE slot, so
    /// when more than one matches, the later branch's value is the one kept. As a side effect it
    /// may set _item for ShowDesc.
    /// </summary>
    private string ChangeQaText(ECUTID eCUTID)
    {

        string strText = "";

        StringConv conv = new StringConv();
        conv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_QA_MESSAGE_.ToString() + eCUTID.ToString());

        CharaData cha = _saveData.GetMainCharaData();

        //HP回復割合;
        if (conv.format.Contains("VALUE_HPHEAL"))
        {
            float reckon = _gameManager.cutSceneMaster.CSs.Find(c => c.ID == eCUTID).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.HP_HEAL).HEAL_VALUE_F;

            // With one party member, the exact heal amount is computed from the main character's
            // current and max HP; otherwise it shows a percentage, e.g. 0.25 becomes "25%".
            if (_saveData.charaDatas.Count == 1)    //数値で指定
            {
                int healValue = SingletonMonoBehaviour<UtilityManager>.Ins.GetHealValue(false, reckon, cha.currentHp, cha.Hp);
                conv.VALUE = healValue.ToString();
            }
            else //割合で指定
            {
                conv.VALUE = Mathf.FloorToInt(reckon * 100).ToString() + "%";
            }
        }

        //失われるHP割合;
        if (conv.format.Contains("VALUE_LOSTHP"))
        {
            float reckon = _gameManager.cutSceneMaster.CSs.Find(c => c.ID == eCUTID).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.LOST_HP).LOST_VALUE_F;

            if (_saveData.charaDatas.Count == 1)    //数値で指定
            {
                // Rounds half away from zero: currentHp 10 and reckon 0.35 give 3.5, shown as 4.
                // If that would leave zero HP or less, the amount is cut to currentHp - 1, e.g.
                // currentHp 3 and reckon 1 give 2.
                int lostValue = (int)Float_Ex.Round(cha.currentHp * reckon, 0, MidpointRounding.AwayFromZero);
                if ((cha.currentHp - lostValue) <= 0)
                {
                    lostValue = cha.currentHp - 1;
                }
                conv.VALUE = lostValue.ToString();
            }
            else //割合で指定
            {
                conv.VALUE = Mathf.FloorToInt(reckon * 100).ToString() + "%";
            }
        }

        //失われるラクリマ;
        if (conv.format.Contains("VALUE_LOSTLACRIMA"))
        {
            float reckon = _gameManager.cutSceneMaster.CSs.Find(c => c.ID == eCUTID).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.LOST_LACRIMA).LOST_VALUE_F;
            // The amount is taken from the first lacrima entry; Number 7 and reckon 0.5 give 3.5,
            // shown as 4.
            int lostValue = (int)Float_Ex.Round(_saveData.lacrimaDatas[0].Number * reckon, 0, MidpointRounding.AwayFromZero);
            conv.VALUE = lostValue.ToString();
        }

        //獲得ラクリマ
        if (conv.format.Contains("VALUE_GETITEM_LACRIMA"))
        {
            // Shows NUMMIN, the lower bound, of the LACRIMA reward of the GETITEM behavior.
            int reckon = _gameManager.cutSceneMaster.CSs.Find(c => c.ID == eCUTID).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.Find(r => r.eREWARDTYPE == EREWARDTYPE.LACRIMA).NUMMIN;
            conv.VALUE = reckon.ToString();
        }

        //獲得アイテム名
        EITEMID randomItemID = EITEMID.IT_Recoveryagents_not_use;       //初期化を行わないと、以降で使用できないため、不活性の値で初期化する
        // This check includes the square brackets, unlike the other placeholder checks.
        if (conv.format.Contains("[VALUE_GETITEM_ITEM]"))
        {
            randomItemID = _gameManager.cutSceneMaster.CSs.Find(c => c.ID == eCUTID).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.Find(r => r.eREWARDTYPE == EREWARDTYPE.ITEM).eITEMID;
            conv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, randomItemID.ToString());
        }

        strText = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(conv);
        //ダイザの場合は獲得アイテムを説明表示用に取得
        switch (eCUTID)
        {
            case ECUTID.EVENT_DAIZA_R_OK_1:
            case ECUTID.EVENT_DAIZA_Y_OK_1:
            case ECUTID.EVENT_DAIZA_G_OK_1:
            case ECUTID.EVENT_DAIZA_P_OK_1:
                randomItemID = _gameManager.cutSceneMaster.CSs.Find(c => c.ID == eCUTID).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.Find(r => r.eREWARDTYPE == EREWARDTYPE.ITEM).eITEMID;
                break;
        }

        // The master lookup can return null, for example when the placeholder ID is still set.
        // _item is filled only while it is null, so once a call sets an item, later calls on the
        // same button do not replace it.
        Item item = _gameManager.itemMaster.Items.Find(i => i.ID == randomItemID);
        if (_item == null)
        {
            _item = item;
        }

        return strText;
    }

    public void ShowDesc()
    {
        // The existing board is removed before the null check, so tapping a button with no item
        // still clears any open description.
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();

        if(_item == null)
        {
            return;
        }

        //表示内容取得
        string name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, _item.ID.ToString());
        string desc = "";
        string effect = SingletonMonoBehaviour<UtilityManager>.Ins.MakeItemDesc(_item.ID);
        string effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubItem(_item.ID);
        // Battle-only items get the item note line appended to their effect text.
        if (_item.eITEMTYPE == ITEM.EITEMTYPE.BATTLE_ONLY)
        {
            effect = effect + "\n" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ITEM_NOTE);
        }

        //表示データ作成
        DBOARD.DescriptionBoardViewData data = new DBOARD.DescriptionBoardViewData();

        data.Type = EBOARD.ITEM;
        data.Name = name;
        data.Desc = desc;
        data.Effect = effect;
        data.Effect_sub = effect_sub;
        data.EffectColor = _gameManager.systemVariableMaster.SystemColor.SystemColorTextDefult;

        //説明文表示
        SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(data, this.gameObject, new Vector3(380f, -50f));

    }

    public void SetWideView()
    {
        // Wide layout: the base and background line become 600 wide and the three text areas 550,
        // keeping each height; CustomButton's _posX and _posY are set to 280 and 0.
        _imageButtonBase.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, _imageButtonBase.GetComponent<RectTransform>().sizeDelta.y);
        _imageButtonBGLine.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, _imageButtonBGLine.GetComponent<RectTransform>().sizeDelta.y);
        _textButtonCommit.GetComponent<RectTransform>().sizeDelta = new Vector2(550f, _textButtonCommit.GetComponent<RectTransform>().sizeDelta.y);
        _textMessage.GetComponent<RectTransform>().sizeDelta = new Vector2(550f, _textMessage.GetComponent<RectTransform>().sizeDelta.y);
        _textProb.GetComponent<RectTransform>().sizeDelta = new Vector2(550f, _textProb.GetComponent<RectTransform>().sizeDelta.y);
        this.gameObject.GetComponent<CustomButton>()._posX = 280f;
        this.gameObject.GetComponent<CustomButton>()._posY = 0f;
    }

    public void SetSemiWideView()
    {
        // Semi-wide layout: 400 for the base and line, 350 for the texts; CustomButton's _posX and
        // _posY are set to 190 and 0.
        _imageButtonBase.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, _imageButtonBase.GetComponent<RectTransform>().sizeDelta.y);
        _imageButtonBGLine.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, _imageButtonBGLine.GetComponent<RectTransform>().sizeDelta.y);
        _textButtonCommit.GetComponent<RectTransform>().sizeDelta = new Vector2(350f, _textButtonCommit.GetComponent<RectTransform>().sizeDelta.y);
        _textMessage.GetComponent<RectTransform>().sizeDelta = new Vector2(350f, _textMessage.GetComponent<RectTransform>().sizeDelta.y);
        _textProb.GetComponent<RectTransform>().sizeDelta = new Vector2(350f, _textProb.GetComponent<RectTransform>().sizeDelta.y);
        this.gameObject.GetComponent<CustomButton>()._posX = 190f;
        this.gameObject.GetComponent<CustomButton>()._posY = 0f;
    }

    public void Initialize(CUT.TimingButtonData cutButtonData)
    {
        // In timing mode the base is stretched to 2000 by 1000 and made fully transparent, so it
        // covers a large area without being seen.
        _imageButtonBase.GetComponent<RectTransform>().sizeDelta = new Vector3(2000,1000);
        _imageButtonBase.GetComponent<Image>().color = new Color(0,0,0,0);
        _timingGage.SetActive(true);
        _timingSlider.value = 0f;
        _timingGageActive = true;
        _textButtonCommit.SetActive(false);
        _imageIcon.SetActive(false);
        _textMessage.SetActive(false);
        _textCost.SetActive(false);
        _imageCost.SetActive(false);
        _textProb.SetActive(false);
   
        if (cutButtonData.TEXT_BUTTON_COMMENT != "")
        {
            _textButtonCommit.SetActive(true);

            _textButtonCommit.GetComponent<TextMeshProUGUI>().text = cutButtonData.TEXT_BUTTON_COMMENT;
        }

        if (cutButtonData.TEXT_MESSAGE != "")
        {
            _textMessage.SetActive(true);
            _textMessage.GetComponent<TextMeshProUGUI>().text = cutButtonData.TEXT_MESSAGE;

        }

        if (cutButtonData.ICON != null)
        {
            _imageIcon.SetActive(true);
            _imageIcon.GetComponent<Image>().sprite = cutButtonData.ICON;
        }
        // GAGEWAIT becomes the slider maximum and GAGESPEED the seconds between steps.
        StartCoroutine(ActivateGage(cutButtonData.GAGEWAIT, cutButtonData.GAGESPEED));
    }

    float _timingWait = 0.1f;
    float _timingSpeed = 0.1f;

    public IEnumerator ActivateGage(float wait = 0.1f, float speed = 0.1f)
    {
        _timingSlider.value = 0f;
        _timingActive = true;
        _timingWait = wait;
        _timingSpeed = speed;
        // Records the start time in _time and stores the settings, then starts the gauge loop as
        // its own coroutine and returns after one frame.
        _time = Time.time;
        StartCoroutine(CoTimingGage(wait, speed));
        yield return null;
    }

    /// <summary>
    /// Adds 1 to the slider every speed seconds until it reaches max, then wraps it to 0. With max
    /// 10 and speed 0.1 the gauge fills in about 1 second and repeats. The loop checks
    /// _timingActive only after each wait, so it exits on the first step after Stop.
    /// </summary>
    public IEnumerator CoTimingGage(float max, float speed)
    {
        WaitForSeconds waitmin = new WaitForSeconds(speed);
        _timingSlider.value = 0f;
        _timingSlider.maxValue = max;

        while (_timingActive)
        {
            if (_timingSlider.value < _timingSlider.maxValue)
            {
                _timingSlider.GetComponent<Slider>().value ++;
                yield return waitmin;
            }
            else
            {
                _timingSlider.value = 0f;
                yield return waitmin;
            }
        }
    }
    /// <summary>
    /// Returns the slider value at the moment of the call; the coroutine may still run one more
    /// wait before it ends.
    /// </summary>
    public float Stop()
    {
        _timingActive = false;
        _timingGageActive = false;
        return _timingSlider.value;
    }

}
