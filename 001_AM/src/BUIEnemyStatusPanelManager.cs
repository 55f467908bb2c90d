/*
 * Drives one enemy's status panel in battle: it shows name, HP, MP, MP gain, block value, buff and
 * debuff icons, and a row of plates predicting the enemy's next actions. SetStatus fills
 * everything from a CharaData and a list of chosen magics, then stores that CharaData. Update then
 * compares it each frame with the cached HP, block and buff count, and starts the HP animation,
 * block counter or icon rebuild when a value has changed. Each prediction plate gets a
 * special-attack state that drives its panel, its description text from GetTarget and the enemy's
 * action effect. EnableCustamButton switches the plates and icons between target selection and
 * showing descriptions.
 */
using COMDATA;
using CHAR;
using DG.Tweening;
using MAGIC;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ICON;
using ENEMY;
using BU;
using SYS;
using AM;
using Cysharp.Threading.Tasks;

public class BUIEnemyStatusPanelManager : MonoBehaviour
{
    [SerializeField] GameObject _uiName;
    [SerializeField] GameObject _uiHp;
    [SerializeField] GameObject _uiMp;
    [SerializeField] GameObject _uiMpGain;
    [SerializeField] GameObject _buffDebuffIconArea;
    [SerializeField] GameObject _buffDebuffIconPrefab;
    [SerializeField] GameObject _uiMagicType;
    [SerializeField] GameObject _uiRaceType;
    [SerializeField] GameObject _imageBlock;
    [SerializeField] GameObject _textBlock;
    [SerializeField] GameObject _blockBreakFx;
    [SerializeField] GameObject _behaviorPredictionPanelPrefab;
    /// <summary>
    /// Set by SetStatus and read by every later refresh; while it is null, Update keeps the panel
    /// transparent.
    /// </summary>
    private CharaData _charaData;
    private List<GameObject> _buffDebuffIcons = new List<GameObject>();
    List<GameObject> _magicObjlist = new List<GameObject>();
    /// <summary>
    /// HP value the slider last finished animating to; Update starts HPTween when currentHp differs
    /// from it.
    /// </summary>
    private int _currentHP;
    /// <summary>
    /// True while an HPTween coroutine runs, so Update does not start a second one each frame.
    /// </summary>
    private bool _hpTweening;
    private int _currentMP;
    private int _currentMpGain;
    /// <summary>
    /// Block value the panel last showed; also fed to damage prediction as TotalBlockValue.
    /// </summary>
    private int _currenBlock;
    /// <summary>
    /// Buff count when the icons were last built; Update compares it with the live count to decide
    /// on a rebuild.
    /// </summary>
    private int _currentBuffCount;
    [SerializeField] Slider _uiHPSlider;
    [SerializeField] Slider _uiMPSlider;
    [SerializeField] GameObject _targetBoard;
    [SerializeField] GameObject _textTargetBoard;
    private Tweener _hpTweener;
    private Tweener _blockTweener;
    /// <summary>
    /// Per-magic prediction plates created by SetStatus or UpdateBehaviorPrediction and destroyed
    /// on the next rebuild.
    /// </summary>
    List<BUFFDEBUFF> _currentBuffDEBuffs = new List<BUFFDEBUFF>();
    /// <summary>
    /// Text added to the enemy name; SetPrifix sets it only while it is still empty.
    /// </summary>
    string prifix = "";

    /// <summary>
    /// Inserted before the target line in GetTarget and closed there with "&lt;/color&gt;", so it
    /// is expected to hold an opening rich-text color tag.
    /// </summary>
    [SerializeField]
    string _textTargetTextColor;


    /// <summary>
    /// Special-attack state given to each prediction plate and to the enemy's action effect; NONE
    /// means the magic's type text is used instead of a special-attack message.
    /// </summary>
    public enum EBSTATE
    {
        NONE,
        SP_STATE_A,
        SP_STATE_B,
        SP_STATE_C,
    }

    /// <summary>
    /// Holds the state of the plate being built so GetTarget, which reads it, matches the plate; it
    /// must be set before GetTarget is called.
    /// </summary>
    EBSTATE _eBSTATE = EBSTATE.NONE;

    /// <summary>
    /// Starts hidden through the CanvasGroup alpha, not SetActive, so the object stays active and
    /// Update keeps running.
    /// </summary>
    private void Awake()
    {
        gameObject.GetComponent<CanvasGroup>().alpha = 0;
        _imageBlock.SetActive(false);
        _textTargetBoard.GetComponent<TextMeshProUGUI>().text
            = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TARGETBOARD);
        _targetBoard.SetActive(false);

    }

    public void Initialize()
    {
        gameObject.GetComponent<CanvasGroup>().alpha = 0;
    }

    public IEnumerator UpdateSELECT_RESET()
    {


        yield return null;
    }

    /// <summary>
    /// Showing or hiding kills both fade tweens first, so a running fade cannot override the alpha
    /// set here; on show, the buff icons replay their effects.
    /// </summary>
    public void ActionView(bool ViewFlg)
    {
        if (ViewFlg)
        {
            _uiHp.SetActive(true);
            _uiName.SetActive(true);
            _uiMagicType.SetActive(true);
            _buffDebuffIconArea.SetActive(true);
            _hpTweener.Kill();
            _blockTweener.Kill();
            _uiHPSlider.GetComponent<CanvasGroup>().alpha = 1f;
            _imageBlock.GetComponent<CanvasGroup>().alpha = 1f;
            foreach (var buffDebuffIcon in _buffDebuffIcons)
            {
                buffDebuffIcon.GetComponent<BuffDebuffIconManager>().ReplayFX();
            }
        }
        else
        {
            _uiHp.SetActive(false);
            _uiName.SetActive(false);
            _uiMagicType.SetActive(false);
            _buffDebuffIconArea.SetActive(false);
            _hpTweener.Kill();
            _blockTweener.Kill();
            _uiHPSlider.GetComponent<CanvasGroup>().alpha = 0f;
            _imageBlock.GetComponent<CanvasGroup>().alpha = 0f;
        }
    }

    /// <summary>
    /// Only the first non-empty call has an effect; the suffix is added to the current name text,
    /// and SetStatus adds it again whenever it rebuilds the name.
    /// </summary>
    public void SetPrifix(string s)
    {
        if (prifix == "")
        {
            prifix = s;
            TextMeshProUGUI t = _uiName.GetComponent<TextMeshProUGUI>();
            t.text += prifix;
        }
    }


    /// <summary>
    /// Full rebuild of the panel for one enemy; it ends by making the panel visible.
    /// </summary>
    public void SetStatus(CharaData charaData, List<SelectMagic> selectMagics)
    {
        // A character of type NONE leaves the panel unchanged.
        if (charaData.eCHARATYPE == ECHARATYPE.NONE)
        {
            return;
        }
        foreach (var magicObj in _magicObjlist)
        {
            Destroy(magicObj);
        }
        _magicObjlist.Clear();
        _charaData = charaData;
        // Finds the battle object whose CharaData has the same SEQ; its running action effect is
        // stopped before new effects are played for each plate.
        GameObject BCharEnemy = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Find(b => b.GetComponent<BattleActionManager>().charaData.SEQ == _charaData.SEQ);
        BCharEnemy.GetComponent<BattleActionManager>().StopEnemyActionFX();
        // The slider jumps straight to the current HP here; later changes are animated by HPTween.
        _uiHPSlider.maxValue = _charaData.Hp;
        _uiHPSlider.value = _charaData.currentHp;
        _uiName.GetComponent<TextMeshProUGUI>().text = _charaData.enemyData.Name + " " + prifix;
        _uiHp.GetComponent<TextMeshProUGUI>().text = HpFormatting(_charaData.Hp, _charaData.currentHp);
        _uiMp.GetComponent<TextMeshProUGUI>().text = MpFormatting(_charaData.currentMp);
        _uiMpGain.GetComponent<TextMeshProUGUI>().text = MpGain(_charaData.MpGain);

        // One plate is built for each chosen magic, in list order.
        foreach (var selectMagic in selectMagics)
        {
            // State choice, traced: an SPATTAK magic of kind ATTACK gets SP_STATE_C and the damage
            // icon; a listed ID such as MG_BOAR then overrides it with SP_STATE_B; otherwise an
            // SPATTAK magic of kind TEXT_ONLY gets SP_STATE_C with the support icon, and an
            // SPATTAK with a gimmick ends as SP_STATE_A even if C was set above.
            EBSTATE bstate = EBSTATE.NONE;
            GameObject plate = Instantiate(_behaviorPredictionPanelPrefab);
            plate.transform.SetParent(_uiMagicType.transform);
            Magic magicdata = selectMagic.magic;
            BehaviorPredictionPanel_in behaviorPredictionPanel_In = new BehaviorPredictionPanel_in();
            behaviorPredictionPanel_In.MagicIcon = SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicIcon(magicdata);
            // Attack magics show a predicted power from CalcPower using the block value cached in
            // _currenBlock, and use the generic attack icon instead of the magic's own icon.
            if (magicdata.MAIN_MAGICKIND == EMAGICKIND.ATTACK)
            {
                CalcDamageData cd = new CalcDamageData();
                cd.charaData = _charaData;
                cd.magicdata = magicdata;
                cd.TotalBlockValue = _currenBlock;
                behaviorPredictionPanel_In.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(cd);
                behaviorPredictionPanel_In.MagicIcon = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SystemMagicTypeIcons.Find(type => type.ID == EMAGICTYPE.ATTACK).ICONIMAGE;
            }

            behaviorPredictionPanel_In.eMAGICTYPE = magicdata.TYPE;
            behaviorPredictionPanel_In.RangeFlg = magicdata.RANGE;

            switch (behaviorPredictionPanel_In.eMAGICTYPE)
            {
                case EMAGICTYPE.SPATTAK:
                    if (magicdata.MAIN_MAGICKIND == EMAGICKIND.ATTACK)
                    {
                        behaviorPredictionPanel_In.MagicIcon = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SystemMagicTypeIcons.Find(type => type.ID == EMAGICTYPE.SPATTAK_DMG).ICONIMAGE;
                        behaviorPredictionPanel_In.SPfx = true;
                        bstate = EBSTATE.SP_STATE_C;
                    }
                    break;
            }
            switch (magicdata.ID)
            {
                case EMAGICID.MG_BOAR:
                case EMAGICID.MG_ACNOROGIA_H_03:
                case EMAGICID.MG_KOBOLDKING_SP_02:
                case EMAGICID.MG_GACHIN:
                case EMAGICID.MG_FUTE:
                    bstate = EBSTATE.SP_STATE_B;
                    break;
                default:
                    if (behaviorPredictionPanel_In.eMAGICTYPE == EMAGICTYPE.SPATTAK && magicdata.MAIN_MAGICKIND == EMAGICKIND.TEXT_ONLY)
                    {
                        behaviorPredictionPanel_In.MagicIcon = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SystemMagicTypeIcons.Find(type => type.ID == EMAGICTYPE.SPATTAK_SUPPORT).ICONIMAGE;
                        behaviorPredictionPanel_In.SPfx = true;
                        bstate = EBSTATE.SP_STATE_C;
                    }
                    if (behaviorPredictionPanel_In.eMAGICTYPE == EMAGICTYPE.SPATTAK && magicdata.eGIMICKID != GIMMICK.EGIMICKID.NONE)
                    {
                        bstate = EBSTATE.SP_STATE_A;
                    }
                    break;
            }

            behaviorPredictionPanel_In.eBSTATE = bstate;
            // GetTarget reads this field, not the local, so this assignment must stay before the
            // GetTarget call.
            _eBSTATE = bstate;
            behaviorPredictionPanel_In.effect = GetTarget(selectMagic);
            plate.GetComponent<BehaviorPredictionPanelManager>().Init(behaviorPredictionPanel_In);
            // Selecting the plate opens its description; individual selection starts disabled
            // until EnableCustamButton(true) turns it on.
            plate.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => { TouchBehavior(plate); });
            plate.GetComponent<CustomButton>().EnableIndividualOnSelect(false);
            AddEventListenerOnDescription(plate);

            // The effect position comes from the enemy master entry; for the four listed enemies
            // it is moved 4.5 right and 1 down, with z set to 0 by the two-argument Vector3.
            Enemy nemyMasterData = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(e => e.ID == _charaData.enemyData.eENEMYID);
            Vector3 pos = nemyMasterData.ENEMY_STATUS_POS;
            switch (nemyMasterData.ID)
            {
                case EENEMYID.EN_TURTLE:
                case EENEMYID.EN_TURTLE_02:
                case EENEMYID.EN_DEMON:
                case EENEMYID.EN_DEMON_02:
                    pos = new Vector3(nemyMasterData.ENEMY_STATUS_POS.x + 4.5f, nemyMasterData.ENEMY_STATUS_POS.y - 1f);
                    break;
            }
            // Called once per plate, so with several magics the enemy's effect is played once for
            // each state in turn.
            BCharEnemy.GetComponent<BattleActionManager>().PlayEnemyActionFX(true, bstate, pos);

            _magicObjlist.Add(plate);
        }
        // The buff icons are rebuilt with noturnflg false, and the panel is shown only after all
        // plates exist.
        ShowBUFFDEBUFF();
        gameObject.GetComponent<CanvasGroup>().alpha = 1;
    }

    /// <summary>
    /// Puts the plate into description mode: the first handler opens the description board through
    /// TouchBehavior, the second removes the board.
    /// </summary>
    private void AddEventListenerOnDescription(GameObject obj)
    {
        BehaviorPredictionPanel_in bp = obj.GetComponent<BehaviorPredictionPanelManager>().GetBehaviorPredictionPanel_In();
        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDescription(obj,
            (x) =>
            {
                TouchBehavior(obj);
            },
            (y) =>
            {
                SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
            }
        );
    }

    /// <summary>
    /// Puts the plate into selection mode: individual selection is enabled, and the pointer handler
    /// selects the plate's Button.
    /// </summary>
    private void AddEventListenerOnPointer(GameObject obj)
    {
        obj.GetComponent<CustomButton>().EnableIndividualOnSelect(true);
        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, (x) =>
        {
            SetTarget(obj);
        });
    }

    private void SetTarget(GameObject obj)
    {
        obj?.GetComponent<Button>().Select();
    }

    /// <summary>
    /// Builds the description text for one plate: a base message from the special-attack state, or
    /// for NONE from the magic type, then an override for some magic IDs, then an optional target
    /// line.
    /// </summary>
    private string GetTarget(SelectMagic selectMagic)
    {
        string effectString = "";

        switch(_eBSTATE)
        {
            case EBSTATE.SP_STATE_A:
                effectString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPATTACK_STATE_A);
                break;
            case EBSTATE.SP_STATE_B:
                effectString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPATTACK_STATE_B);
                break;
            case EBSTATE.SP_STATE_C:
                effectString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPATTACK_STATE_C);
                break;
            default:
                // The key is built from enum names; a magic of TYPE ATTACK, for example, looks up
                // "SYSTEM_EMAGICTYPE_ATTACK".
                effectString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGICTYPE_.ToString() + selectMagic.magic.TYPE.ToString());
                break;
        }

        // These IDs replace whatever text the state chose, including special-attack messages.
        switch (selectMagic.magic.ID)
        {
            case EMAGICID.MG_ACNOROGIA_H_03:
            case EMAGICID.MG_BOAR:
                effectString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPATTACK_NOBLOCK_STUN);
                break;
            case EMAGICID.MG_EN_STEAL:
                effectString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BEHAVIOR_BUFF_DRAIN);
                break;
            case EMAGICID.MG_ITEM_PACKN:
                effectString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BEHAVIOR_ITEM_DRAIN);
                break;
            case EMAGICID.MG_LACRIMA_PACKN:
                effectString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BEHAVIOR_LACRIMA_DRAIN);
                break;
        }
        // With a single character in the save data, no target line is added.
        if (GameManager.Ins.GetSaveData().charaDatas.Count == 1) { return effectString; }

        // The target line is added only when currentTarget is ENEMY, the magic is not a BLOCK, and
        // it is not forced onto the party or onto itself.
        if (selectMagic.currentTarget == ECHARATYPE.ENEMY && selectMagic.magic.MAIN_MAGICKIND != EMAGICKIND.BLOCK
            && !(
            selectMagic.magic.eFORCETARGET == EFORCETARGET.FORCEPARTYTARGET
            ||
            selectMagic.magic.eFORCETARGET == EFORCETARGET.FORCESELFTARGET
            ))
        {
            // Appends the color prefix, a new line, and a localized label followed by " : ".
            effectString += _textTargetTextColor
                        + System.Environment.NewLine
                        + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTENEMY.ToString())
                        + " : ";

            if (selectMagic.magic.RANGE)
            {
                effectString += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL)
                     + "</color>";
            }
            else
            {
                // For a single-target magic, CTPartySEQ indexes BCHARs, and that character's ID
                // name is the lookup key for the displayed name.
                effectString += SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT,
                     SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[selectMagic.CTPartySEQ].GetComponent<BattleActionManager>().charaData.PlayerData.eCHARAID.ToString())
                     + "</color>";
            }
        }

        return effectString;
    }

    //呪文タッチ時の処理
    private void TouchBehavior(GameObject obj)
    {
        // Fills a description board: the name is the localized action label and the effect is the
        // text stored on the plate when it was built.
        DBOARD.DescriptionBoardViewData dBVD = new DBOARD.DescriptionBoardViewData();
        dBVD.Type = EBOARD.OTHER;
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        dBVD.Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACTION_BEHAVIOR.ToString());
        dBVD.Desc = "";
        dBVD.Effect = obj.GetComponent<BehaviorPredictionPanelManager>().GetBehaviorPredictionPanel_In().effect;
        dBVD.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
        dBVD.Episode = "";
        // The OTHER set above is replaced here, so the board is shown as DETAIL.
        dBVD.Type = EBOARD.DETAIL;
        SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(dBVD, SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI(), SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_DETAIL, 1f, false);

        // A highlight effect is instantiated on each touch; it is attached at a fixed offset on
        // the plate and played only when the plate still exists.
        GameObject FX = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.BuffTypeiconDescFX);
        if (obj != null)
        {
            FX.transform.SetParent(obj.transform);
            FX.transform.localPosition = new Vector3(-5f, -4f);
            FX.GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// The block image and text are shown only while the block value is not zero.
    /// </summary>
    public void UpdateBlockIcon()
    {
        if (_charaData.blockPrm.BlockValue != 0)
        {
            _imageBlock.SetActive(true);
            _textBlock.SetActive(true);
        }
        else
        {
            _imageBlock.SetActive(false);
            _textBlock.SetActive(false);
        }
    }

    /// <summary>
    /// True switches plates and buff icons to pointer selection; false returns them to description
    /// mode. Both branches register their listeners again on every call.
    /// </summary>
    public void EnableCustamButton(bool flg, string target = "")
    {
        foreach (var magicObj in _magicObjlist)
        {
            magicObj.GetComponent<CustomButton>().EnableIndividualOnSelect(flg);
            if (flg)
            {
                AddEventListenerOnPointer(magicObj);
            }
            else
            {
                AddEventListenerOnDescription(magicObj);
            }
        }
        foreach (var buffDebuffIcon in _buffDebuffIcons)
        {
            buffDebuffIcon.GetComponent<CustomButton>().EnableIndividualOnSelect(flg); ;
            if (flg)
            {
                buffDebuffIcon.GetComponent<BuffDebuffIconManager>().AddEventListenerOnPointer();
            }
            else
            {
                buffDebuffIcon.GetComponent<BuffDebuffIconManager>().AddEventListenerOnDescription();
            }
        }
    }

    /// <summary>
    /// Removes the prediction plates only; the status values and buff icons stay.
    /// </summary>
    public void DestoryBehaviorPrediction()
    {
        foreach (var magicObj in _magicObjlist)
        {
            Destroy(magicObj);
        }
        _magicObjlist.Clear();
    }

    /// <summary>
    /// Refreshes the plates of a panel that is already showing a prediction.
    /// </summary>
    public void UpdateBehaviorPrediction(CharaData charaData, List<SelectMagic> selectMagics)
    {
        if (charaData.eCHARATYPE == ECHARATYPE.NONE)
        {
            return;
        }
        // The enemy is found by the SEQ of the passed CharaData, but power and effect position
        // below use the _charaData stored by SetStatus.
        GameObject BCharEnemy = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Find(b => b.GetComponent<BattleActionManager>().charaData.SEQ == charaData.SEQ);
        BCharEnemy.GetComponent<BattleActionManager>().StopEnemyActionFX();

        // The action effect is stopped first; if no plates exist, for example after
        // DestoryBehaviorPrediction, the method returns with no plates rebuilt.
        if (_magicObjlist.Count == 0) { return; }
        foreach (var magicObj in _magicObjlist)
        {
            Destroy(magicObj);
        }
        _magicObjlist.Clear();
        foreach (var selectMagic in selectMagics)
        {
            EBSTATE bstate = EBSTATE.NONE;
            GameObject plate = Instantiate(_behaviorPredictionPanelPrefab);
            plate.transform.SetParent(_uiMagicType.transform);
            Magic magicdata = selectMagic.magic;
            BehaviorPredictionPanel_in behaviorPredictionPanel_In = new BehaviorPredictionPanel_in();
            behaviorPredictionPanel_In.MagicIcon = SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicIcon(magicdata);
            if (magicdata.MAIN_MAGICKIND == EMAGICKIND.ATTACK)
            {
                CalcDamageData cd = new CalcDamageData();
                cd.charaData = _charaData;
                cd.magicdata = magicdata;
                cd.TotalBlockValue = _currenBlock;
                behaviorPredictionPanel_In.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(cd);
                behaviorPredictionPanel_In.MagicIcon = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SystemMagicTypeIcons.Find(type => type.ID == EMAGICTYPE.ATTACK).ICONIMAGE;
            }

            behaviorPredictionPanel_In.eMAGICTYPE = magicdata.TYPE;
            behaviorPredictionPanel_In.RangeFlg = magicdata.RANGE;

            switch (behaviorPredictionPanel_In.eMAGICTYPE)
            {
                case EMAGICTYPE.SPATTAK:
                    if (magicdata.MAIN_MAGICKIND == EMAGICKIND.ATTACK)
                    {
                        behaviorPredictionPanel_In.MagicIcon = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SystemMagicTypeIcons.Find(type => type.ID == EMAGICTYPE.SPATTAK_DMG).ICONIMAGE;
                        behaviorPredictionPanel_In.SPfx = true;
                        bstate = EBSTATE.SP_STATE_C;
                    }
                    break;
            }
            switch (magicdata.ID)
            {
                case EMAGICID.MG_BOAR:
                case EMAGICID.MG_ACNOROGIA_H_03:
                case EMAGICID.MG_KOBOLDKING_SP_02:
                case EMAGICID.MG_GACHIN:
                case EMAGICID.MG_FUTE:
                    bstate = EBSTATE.SP_STATE_B;
                    break;
                default:
                    if (behaviorPredictionPanel_In.eMAGICTYPE == EMAGICTYPE.SPATTAK && magicdata.MAIN_MAGICKIND == EMAGICKIND.TEXT_ONLY)
                    {
                        behaviorPredictionPanel_In.MagicIcon = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SystemMagicTypeIcons.Find(type => type.ID == EMAGICTYPE.SPATTAK_SUPPORT).ICONIMAGE;
                        behaviorPredictionPanel_In.SPfx = true;
                        bstate = EBSTATE.SP_STATE_C;
                    }

                    if (behaviorPredictionPanel_In.eMAGICTYPE == EMAGICTYPE.SPATTAK && magicdata.eGIMICKID != GIMMICK.EGIMICKID.NONE)
                    {
                        bstate = EBSTATE.SP_STATE_A;
                    }
                    break;
            }

            behaviorPredictionPanel_In.eMAGICTYPE = magicdata.TYPE;
            behaviorPredictionPanel_In.RangeFlg = magicdata.RANGE;
            behaviorPredictionPanel_In.eBSTATE = bstate;
            _eBSTATE = bstate;
            behaviorPredictionPanel_In.effect = GetTarget(selectMagic);
            plate.GetComponent<BehaviorPredictionPanelManager>().Init(behaviorPredictionPanel_In);
            plate.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => { TouchBehavior(plate); });
            plate.GetComponent<CustomButton>().EnableIndividualOnSelect(false);
            AddEventListenerOnDescription(plate);

            Enemy nemyMasterData = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(e => e.ID == _charaData.enemyData.eENEMYID);
            Vector3 pos = nemyMasterData.ENEMY_STATUS_POS;
            switch (nemyMasterData.ID)
            {
                case EENEMYID.EN_TURTLE:
                case EENEMYID.EN_TURTLE_02:
                case EENEMYID.EN_DEMON:
                case EENEMYID.EN_DEMON_02:
                    pos = new Vector3(nemyMasterData.ENEMY_STATUS_POS.x + 4.5f, nemyMasterData.ENEMY_STATUS_POS.y - 1f);
                    break;
            }
            BCharEnemy.GetComponent<BattleActionManager>().PlayEnemyActionFX(true, bstate, pos);
            _magicObjlist.Add(plate);

        }
        // Buff icons are rebuilt with noturnflg false, as in SetStatus.
        ShowBUFFDEBUFF(false);
        gameObject.GetComponent<CanvasGroup>().alpha = 1;
    }

    /// <summary>
    /// For example, max 120 and current 35 give "35/120".
    /// </summary>
    string HpFormatting(int maxhp, int currenthp)
    {
        return currenthp + "/" + maxhp;
    }

    /// <summary>
    /// The maximum is fixed at 20, so 7 gives "7/20".
    /// </summary>
    string MpFormatting(int currentmp)
    {
        return currentmp + "/" + 20;
    }

    string MpGain(int mpgain)
    {
        return mpgain.ToString();
    }

    /// <summary>
    /// Destroys all current icons and builds new ones from the live buff list.
    /// </summary>
    public void ShowBUFFDEBUFF(bool noturnflg = false)
    {
        _buffDebuffIcons.ForEach(bi => Destroy(bi));
        _buffDebuffIcons.Clear();
        foreach (var bf in _charaData.BuffDEBuffs)
        {
            // A buff whose master entry has no BaseICON gets no icon but is still counted below.
            if (SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bd => bd.ID == bf.ID).BaseICON != null)
            {
                GameObject go = Instantiate(_buffDebuffIconPrefab);
                go.layer = 0;
                go.transform.SetParent(_buffDebuffIconArea.transform);

                // gimmicknoturn is true only when noturnflg is set and the buff has a
                // battleGimmick.
                bool noTurn = false;
                if (noturnflg)
                {
                    if (bf.battleGimmick != null)
                    {
                        noTurn = true;
                    }
                }
                go.GetComponent<BuffDebuffIconManager>().Init(
                    buffdebuff: bf,
                    MainCanvasFlg: true,
                    noturnflg: noturnflg,
                    gimmicknoturn: noTurn,
                    right: false,
                    charahp: _charaData.Hp,
                    charaData: null,
                    count: 0
                );
                _buffDebuffIcons.Add(go);
            }
        }
        // The total list count is stored, not the number of icons built, so Update compares like
        // with like and stops rebuilding.
        _currentBuffCount = _charaData.BuffDEBuffs.Count;

    }

    /// <summary>
    /// Changes are found by polling each frame against cached values, not by events.
    /// </summary>
    void Update()
    {
        if (_charaData == null)
        {
            gameObject.GetComponent<CanvasGroup>().alpha = 0;
            return;
        }
        // The guard lets only one HPTween run; _currentHP is updated only when it ends, so a
        // change during the animation is followed inside its loop.
        if (_currentHP != _charaData.currentHp && !_hpTweening)
        {
            _hpTweening = true;
            StartCoroutine(HPTween());
        }
        if (_currenBlock != _charaData.blockPrm.BlockValue)
        {
            UpdateBlock();
        }
        // Only a change in count causes a rebuild; a buff replaced by another with the count
        // unchanged is not picked up here.
        if (_charaData.BuffDEBuffs.Count != _currentBuffCount)
        {
            ShowBUFFDEBUFF(true);
        }
    }

    /// <summary>
    /// Disabling stops the object's coroutines, so the flag is cleared here; otherwise a stopped
    /// HPTween would leave it set and block later HP animations.
    /// </summary>
    void OnDisable()
    {
        _hpTweening = false;
    }

    public void BuffDebuff()
    {
    }

    /// <summary>
    /// Moves the slider toward currentHp in steps and waits about 0.005 seconds, or at least a
    /// frame, after each. Example: from 100 to 40, the gap 60 is halved to 70, the gap 30 to 55,
    /// then the last 15 points go down one at a time.
    /// </summary>
    public IEnumerator HPTween()
    {

        // The text shows the final value at once; only the slider animates.
        _uiHp.GetComponent<TextMeshProUGUI>().text = HpFormatting(_charaData.Hp, _charaData.currentHp);
        var waitmin = new WaitForSeconds(0.005f);
        bool tween = false;
        // A transparent bar, hidden by ActionView(false) or an earlier fade, is shown for the
        // animation and faded out afterwards.
        if (_uiHPSlider.GetComponent<CanvasGroup>().alpha < 1)
        {
            tween = true;
        }
        if (tween)
        {
            _hpTweener.Kill();
            _blockTweener.Kill();
            _uiHPSlider.GetComponent<CanvasGroup>().alpha = 1f;
            _imageBlock.GetComponent<CanvasGroup>().alpha = 1f;
        }
        // The loop compares the target with the truncated slider value, and re-reads currentHp on
        // every step, so a new change during the animation moves the target.
        while ((int)_uiHPSlider.value != _charaData.currentHp)
        {
            if ((int)_uiHPSlider.value > _charaData.currentHp)
            {
                if ((int)_uiHPSlider.value - _charaData.currentHp > 20)
                {

                    // Integer division: a gap of 21 moves the slider by 10.
                    _uiHPSlider.value -= ((int)_uiHPSlider.value - _charaData.currentHp) / 2;
                }
                else
                {
                    _uiHPSlider.value--;
                }
            }
            else
            {
                if (_charaData.currentHp - (int)_uiHPSlider.value > 20)
                {
                    _uiHPSlider.value += (_charaData.currentHp - (int)_uiHPSlider.value) / 2;
                }
                else
                {
                    _uiHPSlider.value++;
                }
            }
            yield return waitmin;
        }
        // The bar and block image fade to 0 over 1.5 seconds; ActionView(true) kills these fades.
        if (tween)
        {
            _hpTweener = _uiHPSlider.GetComponent<CanvasGroup>().DOFade(0, 1.5f).SetEase(Ease.InQuart);
            _hpTweener.Play();
            _blockTweener = _imageBlock.GetComponent<CanvasGroup>().DOFade(0, 1.5f).SetEase(Ease.InQuart);
            _blockTweener.Play();
        }
        // Storing the reached value lets Update start a new animation if HP changes again.
        _currentHP = _charaData.currentHp;
        _hpTweening = false;
    }

    /// <summary>
    /// The same stepping as HPTween applied to the MP slider, without the fade; it ends by storing
    /// the reached MP value.
    /// </summary>
    public IEnumerator MPTween()
    {
        _uiMp.GetComponent<TextMeshProUGUI>().text = MpFormatting(_charaData.currentMp);
        var waitmin = new WaitForSeconds(0.005f);
        while ((int)_uiMPSlider.value != _charaData.currentMp)
        {
            if ((int)_uiMPSlider.value > _charaData.currentMp)
            {
                if ((int)_uiMPSlider.value - _charaData.currentMp > 20)
                {

                    _uiMPSlider.value -= ((int)_uiMPSlider.value - _charaData.currentMp) / 2;
                }
                else
                {
                    _uiMPSlider.value--;
                }
            }
            else
            {
                if (_charaData.currentMp - (int)_uiMPSlider.value > 20)
                {
                    _uiMPSlider.value += (_charaData.currentMp - (int)_uiMPSlider.value) / 2;
                }
                else
                {
                    _uiMPSlider.value++;
                }
            }
            yield return waitmin;
        }
        _currentMP = _charaData.currentMp;
    }
    
    public void TouchBuffDebuffIcon()
    {
    }

    /// <summary>
    /// Returns the live list, which is cleared and refilled on each rebuild.
    /// </summary>
    public List<GameObject> GetBuffDebuffObjects()
    {
        return _buffDebuffIcons;
    }

    /// <summary>
    /// Returns the live plate list; its objects are destroyed by the next plate rebuild.
    /// </summary>
    public List<GameObject> GetBehaviorObjects()
    {
        return _magicObjlist;
    }

    /// <summary>
    /// Animates the block text from the old value to the new one over 0.5 seconds; for example 0 to
    /// 8 counts up, then UpdateBlockIcon shows the icon because 8 is not zero.
    /// </summary>
    private void UpdateBlock()
    {
        int currentBlock = _currenBlock;
        int afterBlock = _charaData.blockPrm.BlockValue;
        _textBlock.GetComponent<TextMeshProUGUI>().DOCounter(currentBlock, afterBlock, 0.5f).SetEase(Ease.OutCirc)
            .OnComplete(() =>
            {
                UpdateBlockIcon();
            });
        // Cached at once, before the counter ends, so Update does not start a new counter every
        // frame.
        _currenBlock = _charaData.blockPrm.BlockValue;
    }

    /// <summary>
    /// Tweens of the target board's slide and color; they are kept so the next SetTarget can kill
    /// them first.
    /// </summary>
    Tweener tweenerA;
    Tweener tweenerB;

    /// <summary>
    /// Each call plays the select sound, resets the board to x -20 in its base color, then slides
    /// it to x 5 and blinks the color three times over 0.2-second loops.
    /// </summary>
    public void SetTarget(bool flg = false)
    {
        // Killing the previous tweens stops a fast repeat call from stacking slides and color
        // loops.
        if (tweenerA is not null)
        {
            tweenerA.Kill();
        }
        if (tweenerB is not null)
        {
            tweenerB.Kill();
        }
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT);
        _targetBoard.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnemyStatus_SelectedLight;
        // The board is reset even when flg is false and it is hidden, so the next show always
        // starts from the same position.
        _targetBoard.transform.localPosition = new Vector3(-20f, -1f);
        _targetBoard.SetActive(flg);
        tweenerA = _targetBoard.transform.DOLocalMoveX(5f, 0.2f).SetEase(Ease.OutBack);
        tweenerA.Play();
        tweenerB = _targetBoard.GetComponent<Image>().DOColor(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnemyStatus_SelectedBase, 0.2f).SetLoops(3);
        tweenerB.Play();
    }
}
