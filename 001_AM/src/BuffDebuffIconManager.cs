/*
 * Shows one buff or debuff on a status icon and builds its explanation board. Init looks up the
 * master record by ID, then sets the base icon, the stack count, the colored sub-icon (flipped for
 * debuffs), the remaining turns and the effect particles. It also wires the icon's CustomButton so
 * that selecting the icon calls OnBuffDebuffIcon. OnBuffDebuffIcon assembles a localized name and
 * description from string templates, fills their placeholders from the live buff data and the
 * stored character HP, hands the result to UtilityManager's description board and spawns a
 * highlight effect. AddEventListenerOnDescription and AddEventListenerOnPointer switch the icon
 * between hover-description input and pointer-selection input.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DBOARD;
using BU;
using COMDATA;
using TMPro;
using Steamworks;

public class BuffDebuffIconManager : MonoBehaviour
{
    [SerializeField] private GameObject _textBuffDebuffTrun;
    [SerializeField] private GameObject _imageBaseIcon;
    [SerializeField] private GameObject _imageSubIcon;

    [SerializeField] private GameObject _touchEvent;
    [SerializeField] private GameObject _textValue;
    [SerializeField] private GameObject _BDUIDescriptionBoxPrefab;

    private GameManager _gameManager;
    private BU.BuffDebuffMaster _buffDebuffMaster;
    private BU.BuffDebuff _currentbuffMasterData;
    private COMDATA.BUFFDEBUFF _currentbuff;
    /// <summary>
    /// _mainCanvasFlg and _rightFlg copy Init's arguments, so the hover listener, which runs after
    /// Init returns, can reuse them.
    /// </summary>
    private bool _mainCanvasFlg;
    private bool _rightFlg;
    /// <summary>
    /// Used only to size the curse and burn damage shown in shield descriptions, at 10% rounded up.
    /// </summary>
    private int _charahp;
    private CHAR.CharaData _charadata;
    /// <summary>
    /// Pointer offsets passed to UtilityManager when the icon is selected.
    /// </summary>
    [SerializeField] public float _pointerPosX;
    [SerializeField] public float _pointerPosY;

    [SerializeField] GameObject _permanenceBuffFx;
    [SerializeField] GameObject _gimmikBuffFx;
    [SerializeField] GameObject _gimmikBuffFxCounter;

    [SerializeField] GameObject _countAmount;

    /// <summary>
    /// Invoked at the very end of every OnBuffDebuffIcon call, after the board is shown; it may be
    /// null.
    /// </summary>
    public System.Action TutorialAction;
     

    /// <summary>
    /// Starts with the turn text and both icons hidden; Init re-enables only the parts that the
    /// buff uses.
    /// </summary>
    private void Awake()
    {
        _textBuffDebuffTrun.SetActive(false);
        _imageBaseIcon.SetActive(false);
        _imageSubIcon.SetActive(false);
    }

    /// <summary>
    /// バトル情報の画面表示でFXを削除してしまっているので、その対策
    /// </summary>
    public void ReplayFX() {
        // Restarts only the effects that Init had activated, so an effect that was never shown
        // stays hidden.
        if(_gimmikBuffFx != null && _gimmikBuffFx.activeSelf) { _gimmikBuffFx.GetComponent<ParticleSystem>().Play(); }
        if(_gimmikBuffFxCounter != null && _gimmikBuffFxCounter.activeSelf) { _gimmikBuffFxCounter.GetComponent<ParticleSystem>().Play(); }
        if(_permanenceBuffFx != null && _permanenceBuffFx.activeSelf) { _permanenceBuffFx.GetComponent<ParticleSystem>().Play(); }
    }

    /// <summary>
    /// count below 2 hides the stack label, so 0 and 1 show no multiplier. gimmicknoturn hides the
    /// turn counter even for timed buffs. charahp and charaData feed the description text built
    /// later.
    /// </summary>
    public void Init(COMDATA.BUFFDEBUFF buffdebuff, bool MainCanvasFlg = false, bool noturnflg = false, bool gimmicknoturn = false, bool right = false, int charahp = 0, CHAR.CharaData charaData = null, int count = 0)
    {
        _charadata = charaData;
        _charahp = charahp; //UI関連も整えてから戻しておく
        _gameManager = GameManager.Ins;
        _buffDebuffMaster = _gameManager.buffDebuffMaster;
        _currentbuff = buffdebuff;
        // Find returns null when the master table has no row for this ID, and the next line would
        // then throw, so every runtime ID needs a master row.
        _currentbuffMasterData = _buffDebuffMaster.BuffDebuffs.Find(bd => bd.ID == buffdebuff.ID);

        if (_currentbuffMasterData.BaseICON != null)
        {
            _imageBaseIcon.SetActive(true);
            _imageBaseIcon.GetComponent<Image>().sprite = _currentbuffMasterData.BaseICON;
        }

        // For count 3 the label reads x3. OnBuffDebuffIcon appends this label's text to the
        // board's Effect line.
        if(count < 2) { //2つ以上重なった時のみ重なり状態を記載する
            _countAmount.SetActive(false);
        } else {
            _countAmount.SetActive(true);
            _countAmount.GetComponent<TextMeshProUGUI>().text = "x" + count.ToString();
        }

        switch (_currentbuffMasterData.CATEGORY)
        {
            case EBUFFCATEGORY.BUFF:
                _imageSubIcon.SetActive(true);
                _imageSubIcon.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemBUFF;
                break;
            case EBUFFCATEGORY.DEBUFF:
                _imageSubIcon.SetActive(true);
                // Debuffs reuse the same sub-icon, rotated half a turn about the x axis.
                _imageSubIcon.transform.localRotation = new Quaternion(180, 0, 0, 0);
                _imageSubIcon.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemDEBUFF;
                break;
            default:
                break;
        }

        // Permanent buffs, and gimmick buffs flagged as turnless, show no counter; the text stays
        // hidden from Awake.
        if (!buffdebuff.PermanenceFlg && !gimmicknoturn)
        {
            _textBuffDebuffTrun.SetActive(true);
            _textBuffDebuffTrun.GetComponent<TextMeshProUGUI>().text = buffdebuff.TURN.ToString(); ;

        }

        // BD_CRITICAL_NEXT is permanent but is excluded from the permanence effect.
        if(buffdebuff.PermanenceFlg && buffdebuff.ID != BU.EBUFFDEBUFFID.BD_CRITICAL_NEXT && _permanenceBuffFx != null) { 
            _permanenceBuffFx.SetActive(true); 
            _permanenceBuffFx.GetComponent<ParticleSystem>().Play(); 
        }

        //ギミック状態のFXを再生
        if(buffdebuff.battleGimmick != null && buffdebuff.battleGimmick.eGIMICKID != GIMMICK.EGIMICKID.NONE) {
            // Under an active gimmick, SP_ATTACK_CHARGE plays one effect and every other value
            // type plays the counter effect; null effect references are skipped.
            if(buffdebuff.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE) {
                if(_gimmikBuffFx != null) { 
                    _gimmikBuffFx.SetActive(true); 
                    _gimmikBuffFx.GetComponent<ParticleSystem>().Play(); 
                }
            } else {
                if(_gimmikBuffFxCounter != null) { 
                    _gimmikBuffFxCounter.SetActive(true); 
                    _gimmikBuffFxCounter.GetComponent<ParticleSystem>().Play(); 
                }
            }
        }

        // When ValueViewFlg is false, the value text keeps its prefab contents.
        if (buffdebuff.ValueViewFlg)
        {
            _textValue.GetComponent<TextMeshProUGUI>().text = buffdebuff.Value.ToString();
        }

        _gameManager.GetScreenBDUI();

        //一旦すべて削除（決定ボタンのリスナも）
        GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => {
            OnBuffDebuffIcon(this.gameObject, _currentbuff.vALUTYPE, _pointerPosX, _pointerPosY, MainCanvasFlg, right);
        });

        _mainCanvasFlg = MainCanvasFlg;
        _rightFlg = right;

        // Init always ends in description mode, which turns off the select handling just
        // registered until AddEventListenerOnPointer re-enables it.
        AddEventListenerOnDescription();
    }

    /// <summary>
    /// descriptionダイアログのリスナを追加。
    /// ポインタはEventSystemからの選択状態と異なり、ボタン要素の選択状態が残るとそれを優先して反映されてしまう仕様。
    /// そのため、description表示対応をする場合、予めcontroller入力対応のリスナを取り除く必要がある。
    /// 解除したい場合はAddEventListenerOnPointer()を実行する。
    /// </summary>
    public void AddEventListenerOnDescription()
    {
        GetComponent<CustomButton>().EnableIndividualOnSelect(false);

        // On enter the board opens with showPointer false, so no pointer is moved; on exit the
        // board is closed.
        UtilityManager.Ins.AddEventListenerOnDescription(gameObject,
            (PointerEventData e) =>
            {
                OnBuffDebuffIcon(this.gameObject, _currentbuff.vALUTYPE, _pointerPosX, _pointerPosY, _mainCanvasFlg, _rightFlg, false);
            },
            (PointerEventData e) =>
            {
                UtilityManager.Ins.DelDescriptionBoard();
            }
        ); 
    }

    /// <summary>
    /// Reverses AddEventListenerOnDescription: select handling is re-enabled and a pointer event
    /// selects the button, so selection rather than hover drives the icon.
    /// </summary>
    public void AddEventListenerOnPointer()
    {
        GetComponent<CustomButton>().EnableIndividualOnSelect(true);

        UtilityManager.Ins.AddEventListenerOnPointer(gameObject,
            (PointerEventData e) =>
            {
                SetTarget();
            }
        );
    }

    void SetTarget()
    {
        GetComponent<Button>().Select();
    }

    /// <summary>
    /// The buff shown is read from game's own BuffDebuffIconManager, while the character data and
    /// HP come from this instance. MainCanvasFlg decides whether the main pointer or the regular
    /// pointer is used.
    /// </summary>
    public void OnBuffDebuffIcon(GameObject game, EVALUTYPE_BUFFDEBUFF eVALUTYPE, float posx, float posy, bool MainCanvasFlg = false, bool Right = false, bool showPointer = true)
    {
        SingletonMonoBehaviour<BDUIManager>.Ins.onCallCommonEventCall();
        //描画
        if (showPointer)
        {
            // Each branch first hides the other kind of pointer and then places its own, so only
            // one pointer is visible.
            if (MainCanvasFlg)
            {
                UtilityManager.Ins.AwayPointer();

                game.GetComponent<CustomButton>().ChangeMainPointer();
                UtilityManager.Ins.SetPointerMain(game, posx, posy, true, true, false, false, 1f);
            }
            else
            {
                //描画
                UtilityManager.Ins.AwayPointerMain();
                game.GetComponent<CustomButton>().ChangePointer();
                UtilityManager.Ins.SetPointer(game, posx, posy, true, true, false, false, false);
            }
        }

        Debug.Log("==> Call OnBuffDebuffIcon");

        //ゲーム画面の絶対数値でスケールを取得
        _gameManager.GetScreenBattle();

        BU.BuffDebuffMaster buffDebuffMaster = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster;
        COMDATA.BUFFDEBUFF _buffDebuffData = game.GetComponent<BuffDebuffIconManager>().GetBUffDebuff();
        BU.BuffDebuff buffMasterData = buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == _buffDebuffData.ID);

        DescriptionBoardViewData descriptionBoardViewData = new DescriptionBoardViewData();

        StringConv nameText = new StringConv();
        // NONE and the two special-attack types use the ID itself as the name key. Other types
        // build SYSTEM_BUFFDEBUFF_TYPE_NAME_ plus the value type, or plus the ID inside the
        // special ID range.
        switch (buffMasterData.vALUTYPE) {
            case EVALUTYPE_BUFFDEBUFF.NONE:
            case EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE:
            case EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK:
                nameText.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, buffMasterData.ID.ToString());
                break;
            default:
                string nameSuffix = "";
                // ATK and DEF debuffs get a D suffix so they have names separate from the buffs;
                // e.g. an ATK debuff outside the special range looks up
                // SYSTEM_BUFFDEBUFF_TYPE_NAME_ATKD.
                if ((buffMasterData.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || buffMasterData.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF) && buffMasterData.CATEGORY == EBUFFCATEGORY.DEBUFF) {
                    nameSuffix = "D";
                }
                // This is a comparison of enum values, so it depends on the special IDs being
                // declared between BD_SPECIAL_FIRST and BD_SPECIAL_LAST.
                if (buffMasterData.ID >= EBUFFDEBUFFID.BD_SPECIAL_FIRST && buffMasterData.ID <= EBUFFDEBUFFID.BD_SPECIAL_LAST) {
                    nameText.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffMasterData.ID.ToString() + nameSuffix);
                } else {
                    nameText.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffMasterData.vALUTYPE.ToString() + nameSuffix);
                }
                break;
        }
        // The value placeholders are blanked so the name template renders without numbers.
        nameText.VALUE = "";
        nameText.VALUE_F = "";
        nameText.VALUE_F_G = "";

        string buffName = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(nameText, false);
        // Every '+' and every '-' is removed, including any that belong to the name itself; e.g. a
        // name rendered as "X+" becomes "X".
        if (buffName.Contains("+")) {
            buffName = buffName.Replace("+", "");
        }
        if (buffName.Contains("-")) {
            buffName = buffName.Replace("-", "");
        }
        descriptionBoardViewData.Name = buffName;

        descriptionBoardViewData.Type = EBOARD.DETAIL;

        StringConv descriptionText = new StringConv();
        int defaultgimVal = 0;
        bool isGimVal = false;
        // For gimmick buffs the base value is VALUE plus the size-L difference minus TMP_VALUE;
        // e.g. VALUE 5, difference 2 and TMP_VALUE 3 give 4. Without a gimmick it is 0 and the
        // flag stays false.
        if(_buffDebuffData.battleGimmick != null) {
            defaultgimVal = _buffDebuffData.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(_buffDebuffData.battleGimmick, ENEMY.ESIZE.L) - _buffDebuffData.battleGimmick.TMP_VALUE;
            isGimVal = true;
        }
        descriptionText.format = SingletonMonoBehaviour<UtilityManager>.Ins.MakeBuffDebuffDesc(buffMasterData.ID, defaultgimVal, isGimVal, _charadata, true); //元の数値を取得

        //キャラ用の解説
        switch (buffMasterData.ID) {
            case EBUFFDEBUFFID.BD_FROSTBITE:
            case EBUFFDEBUFFID.BD_CURS_SHIELD:
            case EBUFFDEBUFFID.BD_CURS_SHIELD_SHORT:
            case EBUFFDEBUFFID.BD_FLAME_SHIELD:
                descriptionText.format += "[TURN_B]"; //英語で使われているので日本語で入力してもstrにてTURNはBが使われている
                break;
        }

        // A TURN of -1 means no turn limit: the marker is removed instead of filled.
        if(_buffDebuffData.TURN == -1) {
            descriptionText.format = descriptionText.format.Replace("[TURN_B]", ""); //Symbol置換
        } else {
            descriptionText.TURN = _buffDebuffData.TURN.ToString();
            descriptionText.TURN_B = _buffDebuffData.TURN.ToString();
        }
        
        // CARD reuses the cleaned buff name built above.
        descriptionText.CARD = descriptionBoardViewData.Name;
        descriptionText.VALUE = _buffDebuffData.Value.ToString();

        //対象がインベージョンの場合
        if (buffMasterData.ID == EBUFFDEBUFFID.BD_EXATTACK_GEMINI)
        {
            descriptionText.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_EXATTACK_GEMINI.ToString());
        }

        // Holds a ^-delimited appendix about the side effect a shield applies; it is rendered on
        // its own and appended to the main format before that format is filled.
        StringConv descriptionTextExStr = new StringConv(); //バトル用説明引用文を指定

        //変換のみ行う
        switch (buffMasterData.ID) {
            case EBUFFDEBUFFID.BD_BMP_SHIELD:
            case EBUFFDEBUFFID.BD_BMP_SHIELD_SHORT:
                descriptionText.VALUE = "<color #EEAA00>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_MBP.ToString()) + "</color>";
                descriptionTextExStr.format = "^" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_MBP.ToString()) + " : " + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_MBP.ToString()).Replace("[TURN_B]", "") + "^"; //Symbol置換//↑「MPの最大回復の2％」という固定文をブロック
                // A fixed text, not derived from the buff data.
                descriptionTextExStr.VALUE_F = "2%";
                descriptionText.format += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(descriptionTextExStr, false); //解説用の情報の挿入
                descriptionText.TURN = "2";
                descriptionText.TURN_B = "2"; 
                break;
            case EBUFFDEBUFFID.BD_CURS_SHIELD:
            case EBUFFDEBUFFID.BD_CURS_SHIELD_SHORT:
                descriptionText.VALUE = "<color #EEAA00>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE.ToString()) + "</color>";

                descriptionTextExStr.format = string.Concat(new string[] {
                        "^",
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE.ToString()),
                        " : ",
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_DAMAGE_OVER_TIME_ELEMENT.ToString()).Replace("[TURN_B]", ""), //解説部分のTURNを削除する
                        "^"
                    }); //Symbol置換//少し癖になってしまっているが、説明を参考に「ダイアログのシステムに使われている呪い」による「ダメージ」について
                // The damage is 10% of the stored HP rounded up; e.g. 95 HP gives CeilToInt(9.5) =
                // 10, and the default HP of 0 gives 0.
                descriptionTextExStr.VALUE = Mathf.CeilToInt(_charahp * 0.1f).ToString(); //解説文で指定していて文字数算出以下の文言を記載したいため、ここ引いている
                descriptionText.format += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(descriptionTextExStr, false); //解説用の情報の挿入
                descriptionText.TURN = "2"; 
                break;
            case EBUFFDEBUFFID.BD_FLAME_SHIELD:
            case EBUFFDEBUFFID.BD_FLAME_SHIELD_SHORT:
                descriptionText.VALUE = "<color #EEAA00>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_DAMAGE_OVER_TIME_BURN.ToString()) + "</color>";
                
                descriptionTextExStr.format = string.Concat(new string[] {
                        "^",
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_DAMAGE_OVER_TIME_BURN.ToString()),
                        " : ",
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_DAMAGE_OVER_TIME_ELEMENT.ToString() + "_ENEMY").Replace("[TURN_B]", ""), //解説部分のTURNを削除する
                        "^"
                    }); //Symbol置換//少し癖になってしまっているが、説明を参考に「ダイアログのシステムに使われている燃焼」による「ダメージ」について
                descriptionTextExStr.VALUE = Mathf.CeilToInt(_charahp * 0.1f).ToString(); //解説文で指定していて文字数算出以下の文言を記載したいため、ここ引いている
                descriptionText.format += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(descriptionTextExStr, false); //解説用の情報の挿入
                descriptionText.TURN = "2"; //解説文内部の効果発動をTURNで決めているが行動パターンによっては行動まで3TURNになる場合もあるのでそちらには注意をしていただきたく 
                break;
            case EBUFFDEBUFFID.BD_ICE_SHIELD:
            case EBUFFDEBUFFID.BD_ICE_SHIELD_SHORT:
                descriptionText.VALUE = "<color #EEAA00>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_FROSTBITE.ToString()) + "</color>";
                
                // Frostbite builds its appendix in its own StringConv, with no values filled.
                StringConv descriptionTextExStr2 = new StringConv(); //凍結専用処理はこちら
                descriptionTextExStr2.format = "^" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_FROSTBITE.ToString()) + " : " + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_FROSTBITE.ToString()) + "^";
                descriptionText.format += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(descriptionTextExStr2, false); //解説用の情報の挿入
                descriptionText.TURN = "2"; //解説文内部の効果発動をTURNで決めているが行動パターンによっては行動まで3TURNになる場合もあるのでそちらには注意をしていただきたく 
                break;
        }

        if(descriptionText.format.Contains("[VALUE_F]")) {
            // VALUE_F shows Value as a percentage capped at 100; e.g. 0.25 gives 25% and 1.5 gives
            // 100%.
            float changeNum = _buffDebuffData.Value * 100;
            if(changeNum > 100) { changeNum = 100; }
            descriptionText.VALUE_F = changeNum.ToString() + "%"; //100％を超える場合は100%で記載
        }

        if(descriptionText.format.Contains("[VALUE_F_G]")) {
            // VALUE_F_G uses the absolute value without scaling; e.g. -15 gives 15%.
            descriptionText.VALUE_F_G = Math.Abs(_buffDebuffData.Value).ToString() + "%"; //括弧方式では正の値を送る
        }

        // '*' in the rendered text becomes a newline. The sub text is derived from csvText before
        // GetStringRegexMain rewrites it, so the order of these lines matters.
        string csvText = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(descriptionText, false).Replace("*", System.Environment.NewLine); //中央表示の説明をここで取得　*を改行タグに置き換え
        string csvTextSub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(csvText).Replace("*", System.Environment.NewLine); //サブ画面補足表示用
        csvText = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(csvText); //正規表示時に消えるタグの表示をなくす

        // Buffs that cannot be removed get a BUFF or DEBUFF notice in Desc, except the
        // special-attack types and BD_LEVITATION_B; other categories leave Desc unset.
        if (buffMasterData.CAN_NOT_CANCELED_FLG && buffMasterData.vALUTYPE != EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE && buffMasterData.vALUTYPE != EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK && buffMasterData.ID != EBUFFDEBUFFID.BD_LEVITATION_B) {
            switch(buffMasterData.CATEGORY) {
                case EBUFFCATEGORY.BUFF:
                    descriptionBoardViewData.Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NOT_REMOVE_BUFF.ToString()); //ダイアログの説明に付け足し(バフ、デバフの場合のみ)
                    break;
                case EBUFFCATEGORY.DEBUFF:
                    descriptionBoardViewData.Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NOT_REMOVE_DEBUFF.ToString()); //ダイアログの説明に付け足し(バフ、デバフの場合のみ)
                    break;
            }
        }

        // The stack label's text is appended to the effect text.
        descriptionBoardViewData.Effect = csvText + _countAmount.GetComponent<TextMeshProUGUI>().text;
        descriptionBoardViewData.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
        descriptionBoardViewData.Effect_sub = csvTextSub;

        if (Right)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(descriptionBoardViewData, SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI(), SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_DETAIL, 1f, false);
        }
        else
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(descriptionBoardViewData, SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI(), SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_DETAIL, 1f, false);
        }

        GameObject desciptionFx;

        // Layer 5 is Unity's built-in UI layer, so icons on the UI get the UI variant of the
        // highlight effect.
        if(game.layer == 5) {
            desciptionFx = GameObject.Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.BuffTypeiconDescFX_UI);
        } else {
            desciptionFx = GameObject.Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.BuffTypeiconDescFX);
        }

        // The effect is parented to the icon at its center and played; each call creates a new
        // one.
        if(game != null) {
            desciptionFx.transform.SetParent(game.transform);
            desciptionFx.transform.localPosition = new Vector3(0f, 0f);
            desciptionFx.GetComponent<ParticleSystem>().Play();
        }

        //強制的にActionにAddListenerを最後に呼ぶとコントローラ操作が効かなくなるので、再生された際に閉じるAddListenerを追加する
        SingletonMonoBehaviour<BDUIManager>.Ins.GetUnityEvent().AddListener(SingletonMonoBehaviour<BDUIManager>.Ins.common);
        SingletonMonoBehaviour<BDUIManager>.Ins.unityEventFlg = true;
        TutorialAction?.Invoke();
    }
    
    /// <summary>
    /// Plays the select sound and then builds a plain-text description. The gimmick value here is
    /// TMP_VALUE - VALUE + the size-L difference, e.g. 3 - 5 + 2 = 0, and battleGimmick must be
    /// non-null.
    /// </summary>
    public string GetDiscription()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT);
        string descriptiontext = SingletonMonoBehaviour<UtilityManager>.Ins.MakeBuffDebuffDesc(_currentbuffMasterData.ID, _currentbuff.battleGimmick.TMP_VALUE - _currentbuff.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(_currentbuff.battleGimmick, ENEMY.ESIZE.L), false, null, true); //元の数値を取得
        return StringFormatting(descriptiontext);
    }

    /// <summary>
    /// &lt;T&gt; becomes the turns, &lt;D&gt; the raw value, &lt;P&gt; the value times 100
    /// truncated to int, and &lt;G&gt; 100 minus that; e.g. Value 0.25 gives P 25 and G 75.
    /// </summary>
    private string StringFormatting(string descriptiontext)
    {
        if (descriptiontext.Contains("<T>"))
        {
            descriptiontext = descriptiontext.Replace("<T>", _currentbuff.TURN.ToString());
        }

        if (descriptiontext.Contains("<D>"))
        {
            descriptiontext = descriptiontext.Replace("<D>", _currentbuff.Value.ToString());
        }

        if (descriptiontext.Contains("<P>"))
        {
            int a = (int)(_currentbuff.Value * 100);
            descriptiontext = descriptiontext.Replace("<P>", a.ToString());
        }

        if (descriptiontext.Contains("<G>"))
        {
            int a = (int)(_currentbuff.Value * 100);
            int b = 100 - a;
            descriptiontext = descriptiontext.Replace("<G>", b.ToString());
        }

        // The localized name, looked up by the buff ID, is placed on a first line above the
        // description.
        descriptiontext = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _currentbuff.ID.ToString()) + "\n" + descriptiontext;

        return descriptiontext;
    }

    public COMDATA.BUFFDEBUFF GetBUffDebuff()
    {
        return _currentbuff;
    }
}
