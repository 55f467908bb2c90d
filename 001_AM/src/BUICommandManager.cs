/*
 * Runs one character's battle command panel: four card slots built from the hand, an action or
 * skip button, and a reload or burst-skill button. Init, or InitRash for the Rash variant, caches
 * the singletons, wires the buttons, seeds a zero baseline power per slot, and then either starts
 * a deck reload or builds the card icons. Tapping a card toggles it through SelectMagicCommand or
 * CancelMagic. Each of these rebuilds the unselected list and reruns TotalDamageCalc, which
 * recomputes costs, combos, block and shown power on copied character data. The selection is
 * mirrored into save data so Init can replay it on resume.
 */
using AM;
using COMDATA;
using DG.Tweening;
using CALBETEC.UI;
using MAGIC;
using Sirenix.OdinInspector;
using CHAR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ABILITY;
using BU;

using Common;
using UnityEngine.EventSystems;

public partial class BUICommandManager : SingletonMonoBehaviour<BUICommandManager>
{
    /// <summary>
    /// IconCreate and RashIconCreate instantiate this once per hand slot, for real cards and for
    /// empty-slot reload placeholders alike. The code reads MagicCommandManager, CustomButton,
    /// CanvasGroup and ButtonIndicatorControllerCustom from each instance, so the prefab must carry
    /// all of them.
    /// </summary>
    [SerializeField] private GameObject MagicIconPrefab = null;
    [SerializeField] public GameObject _imageAction_icon = null;
    [SerializeField] public Sprite Action_Guard_Icon = null;
    [SerializeField] public Sprite Action_Atack_Icon = null;
    [SerializeField] public GameObject _textAction = null;
    [SerializeField] private GameObject _uiActionButton = null;


    /// <summary>
    /// SwitchAction cross-fades the guard and attack icons. Guard shows while nothing is selected
    /// and attack shows once a card is chosen. Init starts in the guard state: guard opaque at
    /// (20,20), attack transparent at (0,20).
    /// </summary>
    [SerializeField] private GameObject _imageAction_icon_Guard = null;
    [SerializeField] private GameObject _imageAction_icon_Attack = null;
    [SerializeField] private GameObject _uiActionButton_Change_Guard_FX = null;
    [SerializeField] private GameObject _uiActionButton_Change_Attack_FX = null;
    /// <summary>
    /// Particle effect that SwitchAction plays when the first card is selected and stops when the
    /// selection empties.
    /// </summary>
    [SerializeField] private GameObject _uiActionButton_Change_Attack_Focus_FX = null;


    [SerializeField] private GameObject _uiActionButton_Touch_FX = null;
    [SerializeField] private GameObject _uiCancelButton = null;
    /// <summary>
    /// Fill amount follows the action button's hold progress, from 0 at press up to 1 when the hold
    /// completes.
    /// </summary>
    [SerializeField] private Image _progressImage = null;
    /// <summary>
    /// SetButton subscribes to its elapsed stream and divides each value by holdTime to get the
    /// fill of _progressImage. For example, 0.3 elapsed with a holdTime of 0.6 gives a half-filled
    /// ring.
    /// </summary>
    [SerializeField] private ButtonIndicatorHoldController _buttonIndicatorAction = null;
    /// <summary>
    /// SetButton wires the R button to CharaChange with E_S_DIRECTION.Left and the L button with
    /// Right. InitRash hides both.
    /// </summary>
    [SerializeField] private ButtonIndicatorController _buttonCharaChange_R = null;
    [SerializeField] private ButtonIndicatorController _buttonCharaChange_L = null;
    /// <summary>
    /// Parent for every effect spawned by PlayFX: reload hand, deck reload and draw effects all
    /// appear on the deck icon.
    /// </summary>
    [SerializeField] private GameObject _uiDeckIcon = null;
    /// <summary>
    /// Init sets this to CurrentDeck.Count; InitRash blanks it.
    /// </summary>
    [SerializeField] private GameObject _uiDeckCount = null;
    /// <summary>
    /// Hold indicator for the reload button. The same fill and vibration subscription is attached
    /// whether the button reloads the hand or fires the burst skill.
    /// </summary>
    [SerializeField] private ButtonIndicatorHoldController _buttonIndicatorReload = null;
    [SerializeField] private GameObject _uiReloadButton = null;
    [SerializeField] private Image _progressReloadImage = null;
    [SerializeField] private TextMeshProUGUI _textReload = null;
    /// <summary>
    /// Shows one of three values, depending on the branch InitSPCommandButton takes: the reload HP
    /// cost as a negative number, the burst cost, or the turns left on the burst cooldown.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _textReloadCost = null;
    [SerializeField] private GameObject _reloadCostHPIcon = null;
    /// <summary>
    /// When reload costs MP, this holds one MagicPoint icon per unit of tmpBattleData.ReloadCount.
    /// </summary>
    [SerializeField] private GameObject _reloadCostPanel = null;

    // ===============================
    private List<CommandMagic> _uiMagicButton = new List<CommandMagic>();
    // ===============================
    // UniRx 変数
    private List<IDisposable> _subscriptions = new List<IDisposable>();
    // ===============================
    // 魔法
    private List<CommandMagic> _commandMagics = new List<CommandMagic>();
    /// <summary>
    /// Holds every slot, including empty-slot reload placeholders. Placeholders have ReloadCard set
    /// and no magic, so loops over this list check magic or ReloadCard before touching card data.
    /// _commandMagics holds real cards only.
    /// </summary>
    private List<CommandMagic> _allcommandMagics = new List<CommandMagic>();
    /// <summary>
    /// Master table that IconCreate and RashIconCreate search by EMAGICID before cloning the magic
    /// with the slot's extra data.
    /// </summary>
    private MagicMaster _magicMaster = null;
    private CharaData _charaData = null;
    private int _storageCurrentMp;
    // ===============================
    private SaveData _saveData;
    /// <summary>
    /// Cards chosen this turn, in tap order. The order decides combo matching in TotalDamageCalc,
    /// the SelectNum each card gets, and the list handed to BattleManager.TouchAction.
    /// </summary>
    private List<SelectMagic> _selectMagics = new List<SelectMagic>();
    /// <summary>
    /// Real cards not in _selectMagics. It is rebuilt from _allCommands before each
    /// TotalDamageCalc, and CheckMagicChain reads it to show chain signs among unselected cards.
    /// </summary>
    private List<SelectMagic> _otherCommands = new List<SelectMagic>();
    /// <summary>
    /// One SelectMagic per real card created. It is the source for _otherCommands and for marking
    /// slots empty on reload.
    /// </summary>
    private List<SelectMagic> _allCommands = new List<SelectMagic>();
    /// <summary>
    /// Slots named by COMMAND_DISABLED buffs, collected without duplicates in SetMagic.
    /// </summary>
    private List<COMMANDID> _dissable_cOMMANDIDs = new List<COMMANDID>();
    /// <summary>
    /// Card types locked by CARD_TYPE_LOCK buffs. Every card of a listed type is disabled, whatever
    /// its slot.
    /// </summary>
    private List<EMAGICTYPE> _dissable_cOMMANDIDs_TYPE = new List<EMAGICTYPE>();
    /// <summary>
    /// Last power shown per slot, one entry per COMMANDID, seeded by InitPreMagic. CmdEffect
    /// compares new power against it to choose the up or down effect, then overwrites it.
    /// </summary>
    private List<SelectMagic> _preMagicLiset = new List<SelectMagic>();
    /// <summary>
    /// Current MP minus the MpCost of every selected card. UpdateMagicIcon greys out cards whose
    /// cost exceeds it, and TouchAction asks for confirmation when it is not zero.
    /// </summary>
    private int _remainingMP;
    // ===============================
    private GameManager _gameManager;
    private BattleManager _battleManager;
    private SYS.SystemVariableMaster _systemVariableMaster;
    /// <summary>
    /// Per-screen tuning read throughout: slot offset, scale, draw timings, the deck start
    /// position, sounds and effect prefabs.
    /// </summary>
    private SYS.BUICommandPrefab _commandVariable;
    [SerializeField] public GameObject _skipSkillPanel = null;
    /// <summary>
    /// Layout parent whose children UpdateSkipSkillIcon destroys and recreates on each call.
    /// </summary>
    [SerializeField] public GameObject _skipSkillPanelRayout = null;
    [SerializeField] public GameObject _skipSkillIconPrefab = null;
    // ===============================
    private GameObject _screenBDUI;
    // ===============================

    // Microinteractions
    [SerializeField] private Ease _Microinteractions_Ease = Ease.InOutQuart;
    [SerializeField] private Vector3 _Microinteractions_start_size = new Vector3(0, 0, 0);
    /// <summary>
    /// Target uniform scale of the pop-in tween in Microinteractions. The panel grows from
    /// _Microinteractions_start_size, which defaults to zero, up to this value over
    /// _Microinteractions_duration.
    /// </summary>
    [SerializeField] private float _Microinteractions_endsize = 3;
    [SerializeField] private float _Microinteractions_duration = 0.25f;
    private GameObject _buttonOption = null;
    // ===============================
    private List<CharaData> _enemy_charaDatas = new List<CharaData>();
    private List<CharaData> _party_charaDatas = new List<CharaData>();
    //
    private bool _flgCancelLock = false;
    /// <summary>
    /// Current redraw-lock state. SetLock returns early when asked for the state already held, so
    /// the ice effect is created at most once per lock.
    /// </summary>
    private bool _lcok = false;
    [SerializeField] private GameObject _LockOBJ = null;
    /// <summary>
    /// Holds the ice effect spawned while locked. It is replaced by a fresh instance on each lock
    /// and destroyed on unlock.
    /// </summary>
    [SerializeField] private GameObject _LockOBJ_FX = null;
    //
    private List<MagicSlotData> RashCards = new List<MagicSlotData>();

    // ===============================
    // オブジェクト生成部 処理ここから
    private void Awake()
    {
        // Plays the pop-in scale tween as soon as the panel object wakes, before Init runs.
        Microinteractions();
    }

    /// <summary>
    /// Returns the card objects of real, enabled slots in creation order. Reload placeholders and
    /// slots whose DissableFlg is set are skipped, as are entries without an object.
    /// </summary>
    public List<GameObject> GetCommandMagics()
    {
        List<GameObject> commandMagics = new List<GameObject>();
        foreach (CommandMagic command in _allcommandMagics)
        {
            if (command.CmdObj != null)
            {
                if (!command.ReloadCard)
                {
                    if (!command.DissableFlg)
                    {
                        commandMagics.Add(command.CmdObj);
                    }
                }
            }
        }
        return commandMagics;
    }

    /// <summary>
    /// DOScale with a single float scales all three axes, so the panel goes from the start vector,
    /// zero by default, to a uniform endsize, 3 by default, with the configured ease.
    /// </summary>
    public void Microinteractions()
    {
        gameObject.transform.localScale = _Microinteractions_start_size;
        gameObject.transform.DOScale(_Microinteractions_endsize, _Microinteractions_duration).SetEase(_Microinteractions_Ease);
    }

    public class EstablishedStack
    {
        public List<SelectMagic> SelectMagics = new List<SelectMagic>();
    }

    /// <summary>
    /// Must run before the panel is used, because it fills the cached singletons, _charaData and
    /// _saveData that almost every other method reads. InitPreMagic must seed all four slots before
    /// SetMagic, since IconCreate writes baseline power into _preMagicLiset with an unchecked Find.
    /// When auto reload fires, it returns right after calling onDeckReload. In that case navigation
    /// wiring, resume replay, the reload-button hide, the lock check and the skip icons are all
    /// skipped for this call.
    /// </summary>
    public void Init(CharaData charadata, bool FastFxFlg, bool ResumeFlg)
    {
        _gameManager = SingletonMonoBehaviour<GameManager>.Ins;
        _magicMaster = SingletonMonoBehaviour<GameManager>.Ins.magicMaster;
        _charaData = charadata;
        _battleManager = SingletonMonoBehaviour<BattleManager>.Ins;
        _systemVariableMaster = _gameManager.systemVariableMaster;
        _commandVariable = _systemVariableMaster.ScreenBattle.BUICommandPrefab;
        _screenBDUI = _gameManager.GetScreenBDUI();

        // Both MP figures start equal to current MP, because nothing is selected yet.
        _storageCurrentMp = _charaData.currentMp;
        _remainingMP = _charaData.currentMp;


        _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        // Puts the action button in its no-selection look (guard visible, attack hidden, skip
        // label), matching what SwitchAction(false) produces later.
        _imageAction_icon_Attack.GetComponent<CanvasGroup>().alpha = 0;
        _imageAction_icon_Attack.transform.localPosition = new Vector3(0, 20, 0);
        _imageAction_icon_Guard.GetComponent<CanvasGroup>().alpha = 1;
        _imageAction_icon_Guard.transform.localPosition = new Vector3(20, 20, 0);
        _textAction.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_SKIP);
        _textReload.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELOAD);
        // Must follow the _saveData assignment above, because both the reload cost display and the
        // burst cooldown lookup read tmpBattleData.
        InitSPCommandButton();
        SetButton();

        // Seeds a zero-power entry for each slot. IconCreate later overwrites it with each card's
        // starting power.
        InitPreMagic(COMMANDID.TOP);
        InitPreMagic(COMMANDID.RIGHT);
        InitPreMagic(COMMANDID.LEFT);
        InitPreMagic(COMMANDID.BOTTOM);

        _uiDeckCount.GetComponent<TextMeshProUGUI>().text = _charaData.PlayerData.CurrentDeck.Count.ToString();

        // Even with auto reload on, icons are built directly when no slot is empty or nothing is
        // available to fill one. For example, a hand with one empty slot and three cards in
        // CurrentDeck goes to onDeckReload instead of building icons.
        if (_systemVariableMaster.SystemPrm.AUTOReload)
        {
            // A reload fills an empty slot only from the pile or from deck cards not held in hand.
            if (_charaData.PlayerData.HandCard.FindIndex(hc => hc.EmptyFlg) != -1
                && (_charaData.PlayerData.CurrentDeck.Count != 0 || _charaData.PlayerData.TmpDeck.Any(td => !SingletonMonoBehaviour<BattleManager>.Ins.IsHeldInHand(_charaData, td))))
            {
                SingletonMonoBehaviour<BattleManager>.Ins.onDeckReload(_charaData, false);
                return;
            }
            else
            {
                SetMagic(FastFxFlg);
            }
        }
        else
        {
            SetMagic(FastFxFlg);
        }

        // In navigate mode, cards only show descriptions. Real cards open the board on click and
        // on select. Reload placeholders lose their long tap and click listeners. The action
        // button is hidden, so no turn can be submitted from here.
        if (SingletonMonoBehaviour<BattleManager>.Ins.OpenNavigateMode == true)
        {
            foreach(var cmd in _allcommandMagics)
            {
                var button = cmd.CmdObj.GetComponent<MagicCommandManager>().Button;
                if (cmd.ReloadCard == true)
                {
                    cmd.CmdObj.GetComponent<MagicCommandManager>().LongTapDissable();
                    button.onClick.RemoveAllListeners();
                }
                else
                {
                    // The lambda captures cmd from the foreach, and C# gives each iteration its
                    // own variable, so each card opens its own description.
                    button.RemoveAllAndAddListener(() => CreateMagicDescription(cmd, cmd.ReloadCard, cmd.DissableFlg));
                    cmd.CmdObj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => CreateMagicDescription(cmd, cmd.ReloadCard, cmd.DissableFlg));
                }
            }

            _uiActionButton.SetActive(false);
        }
        else
        {
            // A saved selection is replayed only when it was stored for this character's SEQ.
            // Otherwise it is discarded and SEQ is set to -1.
            if (ResumeFlg == true)
            {
                if (_saveData.tmpBattleData.resumeCommand.SEQ != charadata.SEQ)
                {
                    Debug.Log("BDUI Command 別キャラのデータでコマンドを復元しようとした");
                    _saveData.tmpBattleData.resumeCommand.selectMagics.Clear();
                    _saveData.tmpBattleData.resumeCommand.SEQ = -1;
                }
                else
                {
                    Debug.Log("BDUI Command コマンド復元");
                    // The resume path of SelectMagicCommand leaves resumeCommand.selectMagics
                    // untouched, so it is safe to enumerate the list while replaying. Each saved
                    // entry supplies its own target instead of the current one.
                    foreach (var cmd in _saveData.tmpBattleData.resumeCommand.selectMagics)
                    {
                        TouchMagicCommand(cmd.magicSlotData, true, cmd);
                    }
                }
            }
            else
            {
                // Fresh turn: the saved selection is cleared and stamped with this character's
                // SEQ, so a later resume can tell whose selection it is.
                Debug.Log("BDUI Command コマンド復元はなし");
                _saveData.tmpBattleData.resumeCommand.selectMagics.Clear();
                _saveData.tmpBattleData.resumeCommand.SEQ = charadata.SEQ;
            }
        }

        // ハイドリロードカウンター キャラ別使用可能キャラチェック
        if (SingletonMonoBehaviour<BattleManager>.Ins.IsHidenReloadFlg())
        {
            _uiReloadButton.SetActive(false);
        }

        // Runs after the icons exist so the lock overlay reflects the current buffs.
        CheckRedrawLock();

        UpdateSkipSkillIcon();

    }

    private void CheckRedrawLock()
    {
        // Reads the buff list of the character's battle object in BCHARs rather than _charaData,
        // and locks when BD_ICE_REDRAW_DISABLED is present on it.
        int ret = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<AM.BattleActionManager>().charaData.BuffDEBuffs.FindIndex(bd => bd.ID == EBUFFDEBUFFID.BD_ICE_REDRAW_DISABLED);
        if (ret != -1)
        {
            SetLock(true);
        }
        else
        {
            SetLock();
        }
    }

    /// <summary>
    /// Defaults to false, so a bare SetLock() unlocks. Locking shows the overlay with the ice lock
    /// sprite and spawns a particle effect under it. Unlocking hides the overlay and destroys that
    /// effect. TouchReload refuses to run while locked.
    /// </summary>
    public void SetLock(bool flg = false)
    {
        if (_lcok == flg)
        {
            return;
        }
        _lcok = flg;
        if (_lcok)
        {
            _LockOBJ.SetActive(true);
            // The effect is parented and reset to unit scale at the origin, so it sits centred on
            // the lock overlay whatever the prefab's own transform was.
            _LockOBJ_FX = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.IceCommandLock);
            _LockOBJ_FX.transform.SetParent(_LockOBJ.transform);
            _LockOBJ_FX.transform.localScale = new Vector3(1, 1, 1);
            _LockOBJ_FX.transform.localPosition = new Vector3(0, 0, 0);
            _LockOBJ_FX.GetComponent<ParticleSystem>().Play();
            _LockOBJ.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageLockICE;
        }
        else
        {
            _LockOBJ.SetActive(false);
            Destroy(_LockOBJ_FX);
        }
    }


    /// <summary>
    /// Chooses what the reload button's cost area shows. Without a burst skill it depends on the
    /// reload cost mode: HP shows the negative cost, for example "-12", and MP spawns one point
    /// icon per ReloadCount, so a ReloadCount of 2 gives two icons. With a burst skill, a running
    /// cooldown shows the turns left and stops here. Otherwise the five listed burst types show
    /// their cost.
    /// </summary>
    private void InitSPCommandButton()
    {
        Debug.Log("=> Call InitSPCommandButton()");
        ABILITY.Ability burstSkill;
        burstSkill = SingletonMonoBehaviour<AbilityEffectManager>.Ins.GetBurstSkill(_charaData);
        if (burstSkill == null)
        {
            switch (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.eRELAODCOST)
            {
                case SYS.ERELAODCOST.HP:
                    _textReloadCost.GetComponent<TextMeshProUGUI>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
                    int cost = 0;
                    cost = SingletonMonoBehaviour<UtilityManager>.Ins.GetReloadHPCost(_charaData);
                    _textReloadCost.GetComponent<TextMeshProUGUI>().text = "-" + cost;
                    _reloadCostHPIcon.SetActive(true);
                    break;
                case SYS.ERELAODCOST.MP:
                    for (int i = 0; i < _saveData.tmpBattleData.ReloadCount; i++)
                    {
                        Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.MagicPoint).transform.SetParent(_reloadCostPanel.transform);
                    }
                    break;
                default:
                    break;
            }
        }
        else
        {
            Debug.Log("InitSPCommandButton() eVALUTYPE " + burstSkill.eVALUTYPE);
            BurstSkillData burstSkillData = GetBurstSkillData(_charaData);
            // A cooldown takes priority over the cost. The label then shows the remaining turns,
            // and SetBurstSkillButton also skips attaching the tap listener.
            if (burstSkillData != null && burstSkillData.CoolTime > 0)
            {
                _textReloadCost.GetComponent<TextMeshProUGUI>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
                _textReloadCost.GetComponent<TextMeshProUGUI>().text = burstSkillData.CoolTime.ToString();
                return;
            }
            switch (burstSkill.eVALUTYPE)
            {
                case ABILITY.EABILITYTYPE.BURST_MY_PLAYER_CHARA:
                case ABILITY.EABILITYTYPE.BURST_MY_PLAYER_CHARA_STACK:
                case ABILITY.EABILITYTYPE.BURST_MY_PLAYER_CHARA_CHAIN:
                case ABILITY.EABILITYTYPE.BURST_SINGLE_ENEMY:
                case ABILITY.EABILITYTYPE.BURST_SINGLE_ENEMY_CHARA_CHAIN:
                    _textReloadCost.GetComponent<TextMeshProUGUI>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
                    int cost = SingletonMonoBehaviour<UtilityManager>.Ins.GetBurstCost(_charaData, burstSkill.BURST_SKILL_PRM.COST);
                    _textReloadCost.GetComponent<TextMeshProUGUI>().text = "" + cost;
                    _reloadCostHPIcon.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// Wires the three buttons and subscribes to hold progress. The subscription is added to
    /// _subscriptions so OnDestroy can dispose it. SetSPCommandButton then decides what the reload
    /// button does.
    /// </summary>
    private void SetButton()
    {
        Debug.Log("=> Call SetButton()");
        _uiActionButton.GetComponent<Button>().RemoveAllAndAddListener(() => TouchAction());
        _buttonCharaChange_R.GetComponent<Button>().RemoveAllAndAddListener(() => CharaChange(E_S_DIRECTION.Left, false));
        _buttonCharaChange_L.GetComponent<Button>().RemoveAllAndAddListener(() => CharaChange(E_S_DIRECTION.Right, false));
        _buttonIndicatorAction.elapsed.Subscribe(x =>
        {
            // Fill is elapsed divided by holdTime. Any nonzero fill starts a light vibration, and
            // an exact fill of 1 stops it. The pointer and description board are cleared on every
            // tick so they never sit over a hold in progress.
            _progressImage.GetComponent<Image>().fillAmount = x / _buttonIndicatorAction.holdTime;
            if (_progressImage.GetComponent<Image>().fillAmount != 0)
            {
                SingletonMonoBehaviour<VibrationManager>.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
            }
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
            if (_progressImage.GetComponent<Image>().fillAmount == 1)
            {
                SingletonMonoBehaviour<VibrationManager>.Ins.StopVibration();
            }
        }).AddTo(_subscriptions);
        SetSPCommandButton();
    }

    /// <summary>
    /// Without a burst skill, the reload button is wired only if this character's ID is not already
    /// in eRELOADs; otherwise it is hidden. With a burst skill, the button's wiring is delegated to
    /// SetBurstSkillButton.
    /// </summary>
    private void SetSPCommandButton()
    {
        Debug.Log("=> Call SetSPCommandButton()");
        ABILITY.Ability burstSkill;
        burstSkill = SingletonMonoBehaviour<AbilityEffectManager>.Ins.GetBurstSkill(_charaData);
        if (burstSkill == null)
        {
            Debug.Log("SetSPCommandButton() SetRedraw");
            var ret = _saveData.tmpBattleData.eRELOADs.FindIndex(e => e == _charaData.PlayerData.eCHARAID);
            if (ret == -1)
            {
                _uiReloadButton.GetComponent<Button>().RemoveAllAndAddListener(() => TouchReload());
                _buttonIndicatorReload.elapsed.Subscribe(x =>
                {
                    _progressReloadImage.GetComponent<Image>().fillAmount = x / _buttonIndicatorReload.holdTime;
                    if (_progressReloadImage.GetComponent<Image>().fillAmount != 0)
                    {
                        SingletonMonoBehaviour<VibrationManager>.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
                    }
                    SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
                    SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
                    if (_progressReloadImage.GetComponent<Image>().fillAmount == 1)
                    {
                        SingletonMonoBehaviour<VibrationManager>.Ins.StopVibration();
                    }
                }).AddTo(_subscriptions);
            }
            else
            {
                _uiReloadButton.SetActive(false);
            }
        }
        else
        {
            Debug.Log("SetSPCommandButton() BurstSkill");
            SetBurstSkillButton(burstSkill);
        }
    }

    /// <summary>
    /// The button is hidden when this character already appears in eRELOADs. During a cooldown the
    /// method returns before attaching any listener, so a tap on the button does not fire the
    /// skill. Otherwise a tap goes to TouchBurstSkill.
    /// </summary>
    private void SetBurstSkillButton(Ability ability)
    {
        Debug.Log("==> Call SetBurstSkillButton()");
        var ret = _saveData.tmpBattleData.eRELOADs.FindIndex(e => e == _charaData.PlayerData.eCHARAID);
        if (ret != -1)
        {
            Debug.Log("SetBurstSkillButton() Turn 1");
            _uiReloadButton.SetActive(false);
            return;
        }
        BurstSkillData burstSkillData = GetBurstSkillData(_charaData);
        if (burstSkillData != null && burstSkillData.CoolTime > 0)
        {
            Debug.Log("SetBurstSkillButton() CoolTime");
            return;
        }
        _uiReloadButton.GetComponent<Button>().RemoveAllAndAddListener(() => TouchBurstSkill(ability));
        _buttonIndicatorReload.elapsed.Subscribe(x =>
        {
            _progressReloadImage.GetComponent<Image>().fillAmount = x / _buttonIndicatorReload.holdTime;
            if (_progressReloadImage.GetComponent<Image>().fillAmount != 0)
            {
                SingletonMonoBehaviour<VibrationManager>.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
            }
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
            if (_progressReloadImage.GetComponent<Image>().fillAmount == 1)
            {
                SingletonMonoBehaviour<VibrationManager>.Ins.StopVibration();
            }
        }).AddTo(_subscriptions);
    }

    /// <summary>
    /// Validates the cost first and returns with nothing changed if it fails, then pays. HP mode
    /// refuses when currentHp is at or below the cost, so HP 30 with cost 30 is refused. MP mode
    /// refuses when currentMp is below ReloadCount and otherwise deducts ReloadCount, without
    /// increasing it. It then records the character in eRELOADs, sets or creates its cooldown to
    /// COOL_TURN, and fires onBurstSkill.
    /// </summary>
    private void TouchBurstSkill(Ability ability)
    {
        Debug.Log("==> Call TouchBurstSkill");
        string message = "";
        int cost = 0;
        switch (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.eRELAODCOST)
        {
            case SYS.ERELAODCOST.HP:
                cost = SingletonMonoBehaviour<UtilityManager>.Ins.GetBurstCost(_charaData, ability.BURST_SKILL_PRM.COST);
                if (_charaData.currentHp <= cost)
                {
                    message = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_COST_OVER);
                    SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(message);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR);
                    return;
                }
                break;
            case SYS.ERELAODCOST.MP:
                if (_charaData.currentMp < _saveData.tmpBattleData.ReloadCount)
                {
                    message = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_COST_OVER);
                    SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(message);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR);
                    return;
                }
                break;
            default:
                break;
        }

        // Payment happens only after the check above has passed, so a refused tap leaves HP and MP
        // untouched.
        switch (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.eRELAODCOST)
        {
            case SYS.ERELAODCOST.HP:
                _charaData.currentHp -= cost;
                PlayFXChara(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.FX_HP_RELOAD_CHARA);
                SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<AM.BattleActionManager>().PopDamge(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ], cost.ToString(), EMAGICKIND.DMG);
                break;
            case SYS.ERELAODCOST.MP:
                _charaData.currentMp -= _saveData.tmpBattleData.ReloadCount;
                break;
            default:
                break;
        }
        // Recording the ID here is what makes SetBurstSkillButton hide the button the next time it
        // runs for this character.
        _saveData.tmpBattleData.eRELOADs.Add(_charaData.PlayerData.eCHARAID);
        BurstSkillData burstSkillData = GetBurstSkillData(_charaData);
        if (burstSkillData == null)
        {
            burstSkillData = new BurstSkillData();
            burstSkillData.cHARAID = _charaData.PlayerData.eCHARAID;
            burstSkillData.CoolTime = ability.BURST_SKILL_PRM.COOL_TURN;
            _saveData.tmpBattleData.BurstSkillDatas.Add(burstSkillData);
        }
        else
        {
            burstSkillData.CoolTime = ability.BURST_SKILL_PRM.COOL_TURN;
        }
        SingletonMonoBehaviour<BattleManager>.Ins.onBurstSkill(_charaData, ability);
    }

    /// <summary>
    /// Order matters. The lock and a full four-card selection are rejected first, then the cost is
    /// checked, and only then is the hand emptied and the cost paid. Unselected slots are flagged
    /// empty, and redraw-triggered lacryma abilities fire. currentRedraw and ReloadCount rise by
    /// one, so an MP reload with ReloadCount 1 costs 1 MP and the next one costs 2. Finally
    /// onDeckReload is asked to refill.
    /// </summary>
    private void TouchReload()
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips();
        Debug.Log("==> Call TouchReload");
        string message = "";

        if (_lcok)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR);
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REDRAW_LOCK_MSG), ETEXTTYPE.WARNING);
            return;
        }

        int cost = 0;
        // When all four slots are selected there is no card left to redraw, so the reload is
        // refused with a message and an error sound.
        if (_selectMagics.Count + cost == 4)
        {
            message = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NO_CHANGE_CARD);
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(message);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR);
            return;
        }

        int hp_cost = 0;
        switch (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.eRELAODCOST)
        {
            case SYS.ERELAODCOST.HP:
                hp_cost = SingletonMonoBehaviour<UtilityManager>.Ins.GetReloadHPCost(_charaData);
                // HP must stay above the cost, so a character cannot redraw itself down to zero.
                // For example, HP 15 with cost 15 is refused.
                if (_charaData.currentHp <= hp_cost)
                {
                    message = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_COST_OVER);
                    SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(message);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR);
                    return;
                }
                break;
            case SYS.ERELAODCOST.MP:
                if (_charaData.currentMp < _saveData.tmpBattleData.ReloadCount)
                {
                    message = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_COST_OVER);
                    SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(message);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR);
                    return;
                }
                break;
            default:
                break;
        }
        PlaySE(_commandVariable.ReloadSE);
        PlayFX(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.FX_RELOAD_HAND);
        // Every slot whose card is not selected is flagged empty in HandCard. With two cards
        // selected, two slots are flagged before onDeckReload runs. Each entry in _allCommands was
        // built from a HandCard entry in IconCreate, so the Find is expected to hit.
        foreach (var command in _allCommands)
        {
            if (_selectMagics.FindIndex(sm => sm.cOMMANDID == command.cOMMANDID) == -1)
            {
                _charaData.PlayerData.HandCard.Find(cm => cm.cOMMANDID == command.cOMMANDID).EmptyFlg = true;
            }
        }
        switch (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.eRELAODCOST)
        {
            case SYS.ERELAODCOST.HP:
                _charaData.currentHp -= hp_cost;
                PlayFXChara(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.FX_HP_RELOAD_CHARA);
                SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<AM.BattleActionManager>().PopDamge(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ], hp_cost.ToString(), EMAGICKIND.DMG);
                break;
            case SYS.ERELAODCOST.MP:
                _charaData.currentMp -= _saveData.tmpBattleData.ReloadCount;
                break;
            default:
                break;
        }

        // Only the listed redraw abilities whose activation condition is REDRAW react. Each pops
        // its ability message and applies every buff it lists to the character's battle object.
        foreach (var current in _charaData.PlayerData.currentLacryma.AbilityIds)
        {
            switch (current)
            {
                case ABILITY.EABILITID.AB_REDRAW_UP:
                case ABILITY.EABILITID.AB_REDRAW_DOWN:
                case ABILITY.EABILITID.AB_REDRAW_MP_TEMPORARY_UP:
                case ABILITY.EABILITID.AB_REDRAW_MP_TEMPORARY_UP_SD:
                case ABILITY.EABILITID.AB_REDRAW_ATK_TEMPORARY_UP:
                case ABILITY.EABILITID.AB_REDRAW_ATK_TEMPORARY_UP_SD:
                    ABILITY.Ability ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a => a.ID == current);
                    if (ability.ABILITY_BUFF_DATAS.eABILITY_ACTIVATION_CONDITION == EABILITY_ACTIVATION_CONDITION.REDRAW)
                    {

                        BattleActionManager battleActionManager;
                        battleActionManager = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<BattleActionManager>();
                        ShowAbiltyData showAbiltyData = new ShowAbiltyData();
                        showAbiltyData.eABILITID = ability.ID;
                        showAbiltyData.bcuistatus = battleActionManager.BCUIStatus;
                        battleActionManager.PopAbilityMessage(showAbiltyData);
                        foreach (var bdId in ability.ABILITY_BUFF_DATAS.eBUFFDEBUFFIDs)
                        {
                            battleActionManager.SetBuffDebuff(bdId, SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ]);
                        }

                    }
                    break;
                default:
                    break;

            }
        }
        // Both counters are raised only after payment. ReloadCount also sets the next MP reload
        // cost and the number of point icons InitSPCommandButton draws.
        _charaData.currentRedraw++;

        _saveData.tmpBattleData.ReloadCount++;
        // With AB_REDRAW_PLUS, the first reload sets RedrawPlus, hides the button and reshows it
        // after half a second instead of recording the character in eRELOADs, which allows one
        // more reload. Without the ability, or once RedrawPlus is set, the ID is recorded and the
        // button hides on the next setup.
        if (_charaData.PlayerData.currentLacryma.AbilityIds.FindIndex(ab => ab == ABILITY.EABILITID.AB_REDRAW_PLUS) != -1 && _charaData.RedrawPlus == false)
        {
            _charaData.RedrawPlus = true;
            _uiReloadButton.SetActive(false);
            StartCoroutine(WaitReload());
        }
        else
        {
            _saveData.tmpBattleData.eRELOADs.Add(_charaData.PlayerData.eCHARAID);
        }

        SingletonMonoBehaviour<BattleManager>.Ins.onDeckReload(_charaData, true);
    }

    /// <summary>
    /// Reshows the reload button after 0.5 seconds. It is started by the AB_REDRAW_PLUS path of
    /// TouchReload.
    /// </summary>
    IEnumerator WaitReload()
    {
        yield return new WaitForSeconds(0.5f);
        _uiReloadButton.SetActive(true);
    }

    /// <summary>
    /// Plays every sound in the list at once, in list order. An empty list plays nothing.
    /// </summary>
    private void PlaySE(List<AUDIO.ESE> eSEs)
    {
        foreach (var eSE in eSEs)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(eSE);
        }
    }

    /// <summary>
    /// Public hook that plays the deck reload sound and the particle effect on the deck icon.
    /// </summary>
    public void PlayDeckReloadFX()
    {
        PlaySE(_commandVariable.DeckReloadSE);
        PlayFX(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.FX_DECK_RELOAD);
    }

    /// <summary>
    /// The effect's root object must carry a ParticleSystem. It is placed at the deck icon's origin
    /// and started immediately.
    /// </summary>
    private void PlayFX(GameObject effect)
    {
        GameObject gameObject = Instantiate(effect);
        gameObject.transform.SetParent(_uiDeckIcon.transform);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Same as PlayFX, but the effect is parented to this character's battle object in BCHARs.
    /// </summary>
    private void PlayFXChara(GameObject effect)
    {
        GameObject gameObject = Instantiate(effect);
        gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].transform);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.GetComponent<ParticleSystem>().Play();
    }

    // 使用可能スキル説明


    private void CreateSkipSkillDescription(string title, string effect, ABILITY.Ability ability = null)
    {
        // Called for skip-skill icons. It builds a board of type ITEM when no ability is passed
        // and ABILITY otherwise, then places it 25 units above BOARD_TOPRIGHT.
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT);
        DBOARD.DescriptionBoardViewData descriptionBoardViewData = new DBOARD.DescriptionBoardViewData();
        if (ability == null)
        {
            descriptionBoardViewData.Type = EBOARD.ITEM;
        }
        else
        {
            descriptionBoardViewData.Type = EBOARD.ABILITY;
        }
        descriptionBoardViewData.Name = title;
        descriptionBoardViewData.Effect = effect;
        descriptionBoardViewData.Ability = ability;
        descriptionBoardViewData.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
        descriptionBoardViewData.Episode = "";
        SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(descriptionBoardViewData, SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI(), new Vector3(_systemVariableMaster.Utility.BOARD_TOPRIGHT.x, _systemVariableMaster.Utility.BOARD_TOPRIGHT.y + 25));

    }

    /// <summary>
    /// Does nothing beyond the select sound for entries without magic, such as reload placeholders.
    /// For a card, it builds a MAGIC board with the slot's grade and the maximum grade, a name
    /// wrapped in the EX format for ex cards, an element or character-only note, and main and sub
    /// text computed against the current enemy target. A particle highlight is added unless the
    /// current device name contains "Keyboard".
    /// </summary>
    private void CreateMagicDescription(CommandMagic cmd, bool reloadFlg = false, bool dissableFlg = false,bool onmouse = false)
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT);
        if (cmd.magic != null)
        {
            DBOARD.DescriptionBoardViewData descriptionBoardViewData = new DBOARD.DescriptionBoardViewData();
            descriptionBoardViewData.Type = EBOARD.MAGIC;
            descriptionBoardViewData.grade = cmd.magicSlot.Count;
            descriptionBoardViewData.maxGrade = SingletonMonoBehaviour<UtilityManager>.Ins.MaxGrade(cmd.magic.ID, _charaData);
            if (cmd.magicSlot != null && cmd.magicSlot.ex)
            {
                StringConv stringcon = new StringConv();
                stringcon.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());

                stringcon.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, cmd.magic.ID.ToString());
                descriptionBoardViewData.Name = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringcon, false);
            }
            else
            {
                descriptionBoardViewData.Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, cmd.magic.ID.ToString());
            }

            descriptionBoardViewData.Desc = "";
            string discript = "";
            // The note is considered only for cards tied to a specific character or carrying an
            // element. An attack with no element and no main kind gets the character-only text;
            // other attacks with no main kind get the element description.
            if ((cmd.magic.eCHARAID != ECHARAID.CH_None && cmd.magic.eCHARAID != ECHARAID.CH_Other) || cmd.magic.ELEMENT != EELEMENT.NONE)
            {
                if (cmd.magic.ELEMENT == EELEMENT.NONE && cmd.magic.TYPE == EMAGICTYPE.ATTACK && cmd.magic.MAIN_MAGICKIND == EMAGICKIND.NONE)
                {
                    //冠名キャラのみ
                    StringConv stringcon2 = new StringConv();
                    stringcon2.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_CHARACTER_ONLY_NONE.ToString());
                    stringcon2.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, cmd.magic.eCHARAID.ToString());
                    discript = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringcon2, false);
                }
                else if (cmd.magic.TYPE == EMAGICTYPE.ATTACK && cmd.magic.MAIN_MAGICKIND == EMAGICKIND.NONE)
                {
                    discript = SingletonMonoBehaviour<UtilityManager>.Ins.ElementDiscription(cmd.magic);
                }
            }

            // MG_FEINT and MG_OFFENSIVE always show the element description, overriding whatever
            // the branch above chose.
            switch (cmd.magic.ID)
            {
                case EMAGICID.MG_FEINT:
                case EMAGICID.MG_OFFENSIVE:
                    discript = SingletonMonoBehaviour<UtilityManager>.Ins.ElementDiscription(cmd.magic);
                    break;
                default:
                    break;
            }
            descriptionBoardViewData.Desc = discript;
            // The target comes from fresh copies of the enemies. GetTargetCharaData returns null
            // when the current target is not an enemy, and GetMagicDiscription receives that null
            // as is.
            List<CharaData> charaDatas = GetTargetCharaDatas();
            string descriptionMain = SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(cmd.magic.ID, cmd.magicSlot, false, _charaData, GetTargetCharaData(charaDatas));
            // GetStringRegex extracts the sub part of the text and "*" markers in it become line
            // breaks. The main part is then reduced separately by GetStringRegexMain.
            string descriptionSub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(descriptionMain).Replace("*", Environment.NewLine);
            descriptionMain = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(descriptionMain);
            descriptionBoardViewData.Effect = descriptionMain;
            descriptionBoardViewData.Effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSub(descriptionSub, cmd.magic.MAGICKINDs, cmd.magicSlot.ExMagic.eSINGULAR, cmd.magic);
            // Auto-drop cards get an extra line in the sub text, with a newline inserted first
            // only when sub text already exists.
            if (cmd.magic.AUTO_DROP)
            {
                if (descriptionBoardViewData.Effect_sub != "")
                {
                    descriptionBoardViewData.Effect_sub += Environment.NewLine;
                }
                descriptionBoardViewData.Effect_sub += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AUTO_DROP_DESC_DESC.ToString());
            }
            descriptionBoardViewData.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
            descriptionBoardViewData.Episode = "";
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(descriptionBoardViewData, SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI(), _systemVariableMaster.Utility.BOARD_TOPRIGHT, 1, onmouse);
            if (!SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
            {
                GameObject descFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.CommandDescFX);
                if (cmd.CmdObj != null)
                {
                    descFx.transform.SetParent(cmd.CmdObj.transform);
                    descFx.transform.localPosition = new Vector3(0, 0);
                    descFx.GetComponent<ParticleSystem>().Play();
                }
            }
        }
    }

    /// <summary>
    /// Recomputes chain signs from scratch. Signs on every card are stopped first, then a card in
    /// the given list lights up if a combo starting with it can be completed from the rest of the
    /// list. Callers pass the unselected cards, or every card at setup. Nothing happens while
    /// CHAIN_INACTIVE is on the character.
    /// </summary>
    private void CheckMagicChain(List<SelectMagic> OtherMagics)
    {
        if (_charaData.BuffDEBuffs.FindIndex(bd => bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.CHAIN_INACTIVE) != -1)
        {
            return;
        }

        foreach (var command in _allCommands)
        {
            command.CardObject.GetComponent<MagicCommandManager>().StopFxComboSignsCommand();
        }


        foreach (var other in OtherMagics)
        {
            // The card itself is removed by UID so it cannot satisfy its own combo. Duplicates of
            // the same magic in other slots have different UIDs and still count.
            List<SelectMagic> newOtherMagics = new List<SelectMagic>();
            newOtherMagics.AddRange(OtherMagics);
            newOtherMagics.RemoveAll(rm => rm.UID == other.UID);
            if (CheckMagicChain(other, newOtherMagics))
            {
                other.CardObject.GetComponent<MagicCommandManager>().StartFxComboSignsCommand();
                // The first time a sign lights up, before tip 07 has been shown, the tutorial flag
                // is raised so BattleManager can show it.
                if (SingletonMonoBehaviour<UtilityManager>.Ins.OnceTipsd.FindIndex(o => o == ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_07) == -1)
                {
                    SingletonMonoBehaviour<BattleManager>.Ins.TutorialFirstMagicChainSignFlg = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns true when this card's magic is the first entry of some combo ability and every later
    /// entry appears somewhere in OtherMagics. Order does not matter, and one card can satisfy
    /// repeated IDs. For combo [A,B,C] and card A, others holding C and B return true. Others need
    /// at least CONBOs.Count - 1 cards before matching is tried.
    /// </summary>
    private bool CheckMagicChain(SelectMagic SelectedMagics, List<SelectMagic> OtherMagics)
    {
        if (_charaData.BuffDEBuffs.FindIndex(bd => bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.CHAIN_INACTIVE) != -1)
        {
            return false;
        }
        List<Ability> abilities = SingletonMonoBehaviour<UtilityManager>.Ins.GetComboAbility(_charaData);
        List<SelectMagic> establishedStacks = new List<SelectMagic>();

        int seq = 0;
        foreach (var ability in abilities)
        {
            if (abilities.Count != 0)
            {
                if (OtherMagics.Count >= ability.CONBOs.Count - 1)
                {
                    if (SelectedMagics.magic.ID == ability.CONBOs[0])
                    {
                        bool abilityEstablished = true;
                        int comboIndex = 0;
                        foreach (var com in ability.CONBOs)
                        {
                            if (comboIndex == 0)
                            {
                                comboIndex++;
                                continue;
                            }
                            else
                            {
                                if (OtherMagics.FindIndex(om => om.magic.ID == com) == -1)
                                {
                                    abilityEstablished = false;
                                }
                                comboIndex++;
                            }
                        }
                        if (abilityEstablished == true)
                        {
                            return true;
                        }
                    }
                }
                seq++;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds a zero-power baseline for one slot. It is called once per slot in Init and InitRash.
    /// </summary>
    private void InitPreMagic(COMMANDID cOMMANDID)
    {
        SelectMagic commandMagic = new SelectMagic();
        commandMagic.cOMMANDID = cOMMANDID;
        commandMagic.BattleValue = 0;
        _preMagicLiset.Add(commandMagic);
    }

    /// <summary>
    /// Runs CmdEffect for every card, selected or not, after TotalDamageCalc has stored fresh
    /// BattleValues.
    /// </summary>
    private void EffectValue()
    {
        foreach (var command in _selectMagics)
        {
            CmdEffect(command);
        }
        foreach (var command in _otherCommands)
        {
            CmdEffect(command);
        }
    }

    /// <summary>
    /// True for any main kind other than NONE, BLOCK and HEAL. CmdEffect skips such cards, so
    /// support cards never play power up or down effects.
    /// </summary>
    private bool IsSupportMagic(Magic magic)
    {
        return magic.MAIN_MAGICKIND != EMAGICKIND.NONE && magic.MAIN_MAGICKIND != EMAGICKIND.BLOCK && magic.MAIN_MAGICKIND != EMAGICKIND.HEAL;
    }

    /// <summary>
    /// Compares the card's new power with the slot's last shown value. A higher value plays the up
    /// effect and a lower one the down effect. The baseline is then updated, so going from 120 to
    /// 150 plays the up effect once, and a repeat call at 150 plays nothing. Support cards return
    /// before the update and keep their old baseline.
    /// </summary>
    private void CmdEffect(SelectMagic cmd)
    {
        var pre = _preMagicLiset.Find(pm => pm.cOMMANDID == cmd.cOMMANDID);
        Debug.Log("=> Call CmdEffect() CMD ID: " + cmd.cOMMANDID + "Pre CMD Power: " + pre.BattleValue + "=> CMD Power " + cmd.BattleValue);
        if (IsSupportMagic(cmd.magic))
        {
            Debug.Log("=> CmdEffect() IsSupportMagic");
            return;
        }
        if (cmd.BattleValue > pre.BattleValue)
        {
            Debug.Log("CMD ID: " + cmd.cOMMANDID + "威力増加");
            GameObject gameObject = _systemVariableMaster.ScreenBattle.BUICommandPrefab.COMMAND_POWER_UP_FX;
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(gameObject, cmd.CardObject.transform);
        }
        else if (cmd.BattleValue < pre.BattleValue)
        {
            Debug.Log("CMD ID: " + cmd.cOMMANDID + "威力低下");
            GameObject gameObject = _systemVariableMaster.ScreenBattle.BUICommandPrefab.COMMAND_POWER_DOWN_FX;
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(gameObject, cmd.CardObject.transform);
        }
        pre.BattleValue = cmd.BattleValue;
    }

    /// <summary>
    /// Collects disabled slots and locked types from buffs, builds one icon per hand slot,
    /// refreshes MP affordability, applies the disables and lights chain signs across all cards. A
    /// support lock disables both SUPPORT and SPCIAL types. Icons must exist before the disables
    /// run, because those look up card objects.
    /// </summary>
    private void SetMagic(bool FastFxFlg)
    {

        _dissable_cOMMANDIDs_TYPE.Clear();
        _dissable_cOMMANDIDs.Clear();
        if (_charaData.BuffDEBuffs.Count != 0)
        {
            _charaData.BuffDEBuffs.ForEach(bd =>
            {
                if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.COMMAND_DISABLED)
                {
                    bd.DISABLECOMMANDIDs.ForEach(dc =>
                    {
                        if (_dissable_cOMMANDIDs.FindIndex(cmd => cmd == dc) == -1)
                        {
                            _dissable_cOMMANDIDs.Add(dc);
                        }
                    });
                }
                if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.CARD_TYPE_LOCK)
                {
                    switch (bd.ID)
                    {
                        case EBUFFDEBUFFID.BD_CARD_TYPE_LOCK_ATTACK:
                            _dissable_cOMMANDIDs_TYPE.Add(EMAGICTYPE.ATTACK);
                            break;
                        case EBUFFDEBUFFID.BD_CARD_TYPE_LOCK_BLOCK:
                            _dissable_cOMMANDIDs_TYPE.Add(EMAGICTYPE.DEFFENSE);
                            break;
                        case EBUFFDEBUFFID.BD_CARD_TYPE_LOCK_SUPPORT:
                            _dissable_cOMMANDIDs_TYPE.Add(EMAGICTYPE.SUPPORT);
                            _dissable_cOMMANDIDs_TYPE.Add(EMAGICTYPE.SPCIAL);
                            break;
                        default:
                            break;
                    }
                }
            });
        }

        // Only drawn cards advance the stagger index. For a hand of [drawn, kept, drawn, drawn],
        // the drawn cards get 0, 1 and 2; the kept card gets 1, but it snaps into place with no
        // wait.
        int cardseq = 0;


        foreach (var magicSlotData in _charaData.PlayerData.HandCard)
        {
            IconCreate(magicSlotData, FastFxFlg, cardseq);
            // The flag is passed by value into the coroutine before being cleared here, so each
            // draw animation plays once and a later rebuild places the card directly.
            if (magicSlotData.AnimationFlg == true)
            {
                magicSlotData.AnimationFlg = false;
                cardseq++;
            }
        }

        // Affordability greys out cards the character cannot pay for before any are selected.
        UpdateMagicIcon();

        foreach (var cmd in _dissable_cOMMANDIDs)
        {
            // The slot is looked up among all entries, placeholders included, so a disabled slot
            // that is currently empty still gets its disabled look.
            _allcommandMagics.Find(am => am.cOMMANDID == cmd).CmdObj.GetComponent<MagicCommandManager>().DissableCommand();
        }

        foreach (var cmdType in _dissable_cOMMANDIDs_TYPE)
        {
            foreach (var allCommand in _allcommandMagics)
            {
                // Placeholders have no magic and are skipped, so type locks only hit real cards.
                if (allCommand.magic != null && allCommand.magic.TYPE == cmdType)
                {
                    allCommand.CmdObj.GetComponent<MagicCommandManager>().DissableCommandType();
                }
            }
        }

        CheckMagicChain(_allCommands);
    }

    /// <summary>
    /// Unlike GetCommand, this returns null for an unknown slot instead of throwing, and it also
    /// finds reload placeholders.
    /// </summary>
    public GameObject GetCommand_PAD(COMMANDID cOMMANDID)
    {
        var tmp = _allcommandMagics.Find(am => am.cOMMANDID == cOMMANDID);
        if (tmp != null)
        {
            return tmp.CmdObj;
        }
        return null;
    }

    /// <summary>
    /// A filled slot gets a full card: magic cloned with its extra data, a SelectMagic entry, a
    /// starting power shown on the card and stored as the slot's baseline, hold for description and
    /// release for select. An empty slot gets a placeholder that snaps into place and starts a deck
    /// reload when tapped.
    /// </summary>
    private void IconCreate(MagicSlotData magicSlotData, bool FastFxFlg, int cardseq = 0)
    {
        List<CharaData> charaDatas = GetTargetCharaDatas();
        if (magicSlotData.EmptyFlg == false)
        {
            CommandMagic commandMagic = new CommandMagic();
            commandMagic.CmdObj = Instantiate(MagicIconPrefab);
            Magic magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicSlotData.EMAGICID).CloneMagic(magicSlotData.ExMagic, magicSlotData.ex);
            commandMagic.CmdObj.transform.SetParent(gameObject.transform);
            commandMagic.cOMMANDID = magicSlotData.cOMMANDID;
            commandMagic.magic = magic;
            commandMagic.magicSlot = magicSlotData;
            _commandMagics.Add(commandMagic);
            _allcommandMagics.Add(commandMagic);



            SelectMagic commandCreate = new SelectMagic();
            commandCreate.cOMMANDID = magicSlotData.cOMMANDID;
            commandCreate.UID = magicSlotData.UID;
            commandCreate.OriginalUID = magicSlotData.OriginalUID;
            commandCreate.magic = magic;
            commandCreate.magicSlotData = magicSlotData;
            commandCreate.CardObject = commandMagic.CmdObj;
            commandCreate.ElapsedTurn = magicSlotData.Turn;
            commandCreate.MpCost = magic.MPCOST;
            commandCreate.exMagic = magicSlotData.ExMagic;

            MagicCommandManager.MagicViewData magicViewData = new MagicCommandManager.MagicViewData();
            magicViewData.MagicPosition = magicSlotData.cOMMANDID;
            magicViewData.Cost = magic.MPCOST;
            magicViewData.Magic = magic; ;
            magicViewData.CurrentMaxMp = _charaData.currentMp;
            magicViewData.magicSlotData = magicSlotData;
            // Starting power is previewed as if nothing were selected: first position, full
            // current MP, the character's current block and the current enemy target.
            CalcDamageData calcDamageData = new CalcDamageData();
            calcDamageData.charaData = _charaData;
            calcDamageData.magicdata = magic;
            calcDamageData.exvalue = magicSlotData.Value;
            calcDamageData.Trun = commandCreate.ElapsedTurn;
            calcDamageData.MpCost = _charaData.currentMp;
            calcDamageData.exMagic = magicSlotData.ExMagic;
            calcDamageData.SelectNum = 0;
            calcDamageData.TotalSelectNum = 0;
            calcDamageData.TotalBlockValue = _charaData.blockPrm.BlockValue;
            calcDamageData.CmdFieldMagicDatas = commandCreate.cmdFieldMagicDatas;
            calcDamageData.TargetCharaData = GetTargetCharaData(charaDatas);
            magicViewData.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);
            magicViewData.SEQ = 0;
            // Storing this as the baseline means the first EffectValue after a selection only
            // flashes cards whose power actually changed from their starting value.
            _preMagicLiset.Find(pm => pm.cOMMANDID == magicSlotData.cOMMANDID).BattleValue = magicViewData.Value;


            commandMagic.CmdObj.GetComponent<MagicCommandManager>().Init(magicViewData);
            _uiMagicButton.Add(commandMagic);
            commandMagic.CmdObj.GetComponent<MagicCommandManager>().ChangeBattleView(false);
            // Drawn cards fly in from the deck with a stagger, and other cards switch to battle
            // view and snap into place.
            StartCoroutine(CoAjustCommandPosMove(commandMagic.CmdObj, commandMagic.cOMMANDID, magicSlotData.AnimationFlg, cardseq));

            commandMagic.CmdObj.GetComponent<MagicCommandManager>().RegisterHoldAction(() => CreateMagicDescription(commandMagic));
            commandMagic.CmdObj.GetComponent<MagicCommandManager>().RegisterReleaseActionn(() => OnMagicCommand(magicSlotData));
            commandMagic.CmdObj.GetComponent<MagicCommandManager>().HoldSetting();
            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
            {
                // Hover descriptions are registered outside tutorials only; leaving the card
                // removes the board.
                SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDescription(commandMagic.CmdObj, (_) => CreateMagicDescription(commandMagic,false,false,true), (_) => SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard());
            }

            // コマンドの作成時のFX
            PlayCommandCreateFx(commandCreate, commandCreate.CardObject, ECARD_FX_PLAY_TYPE.TURNSTART, FastFxFlg);
            // Added after the creation effect, so the card's SelectMagic is complete before
            // anything iterates _allCommands.
            _allCommands.Add(commandCreate);


            // For MP-scaled cards, this sets the shown cost to the character's full current MP,
            // provided that MP is at least 1.
            MpCostUpdate(commandCreate, magic, _charaData.currentMp);
        }
        else
        {
            CommandMagic commandMagic = new CommandMagic();
            commandMagic.CmdObj = Instantiate(MagicIconPrefab);
            commandMagic.CmdObj.transform.SetParent(gameObject.transform);
            commandMagic.CmdObj.GetComponent<MagicCommandManager>().Init_reload(magicSlotData.cOMMANDID);


            commandMagic.cOMMANDID = magicSlotData.cOMMANDID;
            commandMagic.ReloadCard = true;
            _allcommandMagics.Add(commandMagic);
            AjustCommandPosMove(commandMagic.CmdObj, commandMagic.cOMMANDID, true);
            // Tapping an empty slot asks BattleManager for a deck reload with the same arguments
            // auto reload uses in Init.
            commandMagic.CmdObj.GetComponent<MagicCommandManager>().Button.RemoveAllAndAddListener(() => SingletonMonoBehaviour<BattleManager>.Ins.onDeckReload(_charaData, false));
        }
    }

    /// <summary>
    /// For each field magic entry on the card, plays that field's sound (chosen the same way as in
    /// PlayCommandCreateFx) and its effect on the given object. With firstFlg set, an OUTFIELD
    /// entry whose command conditions hold also plays the power-up sound and effect.
    /// </summary>
    private void PlayCmdFieldMagicFx(SelectMagic selectMagic, GameObject obj, bool firstFlg)
    {
        Magic magic = selectMagic.magic;

        foreach (var cmd in selectMagic.cmdFieldMagicDatas)
        {
            if (cmd.Magic.COMMAND_SE_DEFAULT == AUDIO.ESE.NONE)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(cmd.Magic.COMMAND_SE);
            }
            else
            {
                if(SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count(c => c.ID == cmd.Magic.COMMAND_SE_DEFAULT) > 0)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == cmd.Magic.COMMAND_SE_DEFAULT).CLIP);
                }
            }
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(cmd.Magic.COMMAND_FX, obj.transform);
            if (firstFlg == true)
            {
                if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckSpCondition(magic, cmd.fieldMagicData.FieldMagicCommandConditions) == true && cmd.fieldMagicData.ECMD_FIELD_MAGIC_TYPE == ECMD_FIELD_MAGIC_TYPE.OUTFIELD)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(_systemVariableMaster.ScreenBattle.BUICommandPrefab.COMMAND_POWER_UP_SE);
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_systemVariableMaster.ScreenBattle.BUICommandPrefab.COMMAND_POWER_UP_FX, obj.transform);
                }
            }
        }
    }

    private void PlayCommandCreateFx(SelectMagic selectMagic, GameObject obj, ECARD_FX_PLAY_TYPE eCARD_FX_PLAY, bool turnfirst = false)
    {
        // Plays nothing unless a branch below sets fxPlayFlg. Then one sound and one effect play
        // on the card.
        bool fxPlayFlg = false;
        Magic magic = selectMagic.magic;
        GameObject effect = null;
        switch (eCARD_FX_PLAY)
        {
            case ECARD_FX_PLAY_TYPE.TURNSTART:
                // A turn-start effect needs all of the following: the turnfirst flag, a passing
                // turn value check, an elapsed turn other than zero, and either the card's
                // turn-start flag or a power calc kind of NONE. A card on its first turn never
                // flashes.
                if (turnfirst == true)
                {
                    if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckCalcTurnValue(magic, selectMagic.ElapsedTurn) == true)
                    {
                        if (selectMagic.ElapsedTurn != 0)
                        {
                            if (magic.CARD_FX_FLG_TURN_START || magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.NONE)
                            {
                                fxPlayFlg = true;
                                effect = _systemVariableMaster.ScreenBattle.BUICommandPrefab.COMMAND_TURN_START_FX;
                            }
                        }
                    }
                }
                break;
            case ECARD_FX_PLAY_TYPE.CARD_SELECTTED:
                // When the card is chosen, it shows its own COMMAND_FX only if the card data
                // enables it.
                if (magic.CARD_FX_FLG_SELECTED)
                {
                    fxPlayFlg = true;
                    effect = magic.COMMAND_FX;
                }
                break;
        }

        if (fxPlayFlg == true)
        {
            // A COMMAND_SE_DEFAULT of NONE means the card's own clip. Any other ID is looked up in
            // the audio master, and nothing plays if it is absent.
            if (magic.COMMAND_SE_DEFAULT == AUDIO.ESE.NONE)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(magic.COMMAND_SE);
            }
            else
            {
                if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count(c => c.ID == magic.COMMAND_SE_DEFAULT) > 0)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == magic.COMMAND_SE_DEFAULT).CLIP);
                }
            }
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(effect, obj.transform);
        }
    }

    public void OnMagicCommand(MagicSlotData magicSlot)
    {
        // Release handler for a card: runs the screen's common event hook, clears the pointer and
        // board, then toggles selection.
        _screenBDUI.GetComponent<BDUIManager>().onCallCommonEventCall();
        Debug.Log("==> Call OnMagicCommand" + magicSlot.cOMMANDID);
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        TouchMagicCommand(magicSlot);
    }

    private void AjustCommandPos(GameObject obj, COMMANDID cOMMANDID)
    {
        // Places a slot at distance CommandAdjustPOS along its axis. For example, 100 puts TOP at
        // (0,100), RIGHT at (100,0), BOTTOM at (0,-100) and LEFT at (-100,0).
        obj.transform.localScale = _commandVariable.CommandScale;
        switch (cOMMANDID)
        {
            case COMMANDID.TOP:
                obj.transform.localPosition = new Vector3(0, _commandVariable.CommandAdjustPOS);
                break;
            case COMMANDID.RIGHT:
                obj.transform.localPosition = new Vector3(_commandVariable.CommandAdjustPOS, 0);
                break;
            case COMMANDID.BOTTOM:
                obj.transform.localPosition = new Vector3(0, -_commandVariable.CommandAdjustPOS);
                break;
            case COMMANDID.LEFT:
                obj.transform.localPosition = new Vector3(-_commandVariable.CommandAdjustPOS, 0);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For a drawn card, the fade starts at once, then the coroutine waits seq ×
    /// DrawBetweenDuration before playing the draw sound and deck effect and flying the card in.
    /// With seq 2 and 0.1 s that is 0.2 s. Other cards switch to battle view and are placed
    /// immediately.
    /// </summary>
    private IEnumerator CoAjustCommandPosMove(GameObject obj, COMMANDID cOMMANDID, bool Draw = false, int seq = 0)
    {
        if (Draw)
        {
            StartCoroutine(obj.GetComponent<MagicCommandManager>().FadeBattleView(_commandVariable.DrawDuration));
            yield return new WaitForSeconds(seq * _commandVariable.DrawBetweenDuration);
            PlaySE(_commandVariable.DrawSE);
            PlayFX(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.FX_DRAW);
            AjustCommandPosMove(obj, cOMMANDID, Draw);
        }
        else
        {
            obj.GetComponent<MagicCommandManager>().ChangeBattleView(true);
            AjustCommandPosMove(obj, cOMMANDID, Draw);
        }
    }

    private void AjustCommandPosMove(GameObject obj, COMMANDID cOMMANDID, bool Draw = false)
    {
        // Same slot offsets as AjustCommandPos. A drawn card starts at DeckPos and tweens to its
        // slot over DrawDuration with DrawEase; otherwise it is set there directly.
        obj.transform.localScale = _commandVariable.CommandScale;
        switch (cOMMANDID)
        {
            case COMMANDID.TOP:
                if (Draw)
                {
                    obj.transform.localPosition = _commandVariable.DeckPos;
                    obj.transform.DOLocalMove(new Vector3(0, _commandVariable.CommandAdjustPOS), _commandVariable.DrawDuration, false).SetEase(_commandVariable.DrawEase);
                }
                else
                {
                    obj.transform.localPosition = new Vector3(0, _commandVariable.CommandAdjustPOS);
                }
                break;
            case COMMANDID.RIGHT:
                if (Draw)
                {
                    obj.transform.localPosition = _commandVariable.DeckPos;
                    obj.transform.DOLocalMove(new Vector3(_commandVariable.CommandAdjustPOS, 0), _commandVariable.DrawDuration, false).SetEase(_commandVariable.DrawEase);
                }
                else
                {
                    obj.transform.localPosition = new Vector3(_commandVariable.CommandAdjustPOS, 0);
                }
                break;
            case COMMANDID.BOTTOM:
                if (Draw)
                {
                    obj.transform.localPosition = _commandVariable.DeckPos;
                    obj.transform.DOLocalMove(new Vector3(0, -_commandVariable.CommandAdjustPOS), _commandVariable.DrawDuration, false).SetEase(_commandVariable.DrawEase);
                }
                else
                {
                    obj.transform.localPosition = new Vector3(0, -_commandVariable.CommandAdjustPOS);
                }
                break;
            case COMMANDID.LEFT:
                if (Draw)
                {
                    obj.transform.localPosition = _commandVariable.DeckPos;
                    obj.transform.DOLocalMove(new Vector3(-_commandVariable.CommandAdjustPOS, 0), _commandVariable.DrawDuration, false).SetEase(_commandVariable.DrawEase);
                }
                else
                {
                    obj.transform.localPosition = new Vector3(-_commandVariable.CommandAdjustPOS, 0);
                }
                break;
            default:
                break;
        }
    }

    public int GetRemainigMP()
    {
        return _remainingMP;
    }

    /// <summary>
    /// Remaining MP is current MP minus the costs of selected cards. For example, 10 MP with
    /// selected costs 3 and 4 leaves 3, so an unselected card costing 5 is greyed and one costing 3
    /// is not. The status bar is told the planned spend, 7 in that example.
    /// </summary>
    public void UpdateMagicIcon(bool select = false)
    {
        _remainingMP = _charaData.currentMp;
        foreach (var selectMagic in _selectMagics)
        {
            _remainingMP -= selectMagic.MpCost;
        }

        SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<BattleActionManager>().BCUIStatus.GetComponent<BDUIStatusManager>().SetPlannedMp(_charaData.currentMp, _charaData.currentMp - _remainingMP, select);

        foreach (var commandMagic in _commandMagics)
        {
            // Selected cards are skipped. The match checks both slot and magic ID, and the cost is
            // read from the card's SelectMagic, which holds any reductions TotalDamageCalc
            // applied.
            if (_selectMagics.FindIndex(sm => sm.cOMMANDID == commandMagic.cOMMANDID && commandMagic.magic.ID == sm.magic.ID) == -1)
            {
                GameObject command = GetCommand(commandMagic.cOMMANDID);
                SelectMagic cmd = _allCommands.Find(sm => sm.cOMMANDID == commandMagic.cOMMANDID);
                if (_remainingMP < cmd.MpCost)
                {
                    command.GetComponent<MagicCommandManager>().ChangeMagicIcon(true);
                }
                else
                {
                    command.GetComponent<MagicCommandManager>().ChangeMagicIcon(false);
                }
            }
        }
    }

    /// <summary>
    /// Searches real cards only. Asking for a slot with no card makes Find return null and the
    /// property read throws, so callers must pass a filled slot.
    /// </summary>
    private GameObject GetCommand(COMMANDID cOMMANDID)
    {
        return _uiMagicButton.Find(um => um.cOMMANDID == cOMMANDID).CmdObj;
    }

    public void Terminate()
    {
        Destroy(gameObject);
    }

    public void TouchAction()
    {
        // A confirmation dialog appears only when SkipFlg is set, outside tutorials, and with MP
        // left over. Otherwise the turn is submitted directly. SkipFlg is cleared before the
        // dialog opens, so the question is asked at most once until something sets the flag again.
        if (SingletonMonoBehaviour<GameManager>.Ins.SkipFlg)
        {
            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
            {
                if (GetRemainigMP() != 0)
                {
                    SingletonMonoBehaviour<GameManager>.Ins.SkipFlg = false;
                    // While the dialog is open, the panel, the card hold indicators and card taps
                    // are all blocked. The end listener restores them through CoInteractable.
                    gameObject.GetComponent<CanvasGroup>().interactable = false;
                    TutorialEnableAllCommandCustomIndicator(false);
                    SingletonMonoBehaviour<BattleManager>.Ins.SubScreenInitialize(true);
                    LockCancelButton(true);
                    UnityEvent start = new UnityEvent();
                    UnityEvent close = new UnityEvent();
                    UnityEvent end = new UnityEvent();
                    // Confirming resets the sub screen and submits via Action. The close event has
                    // no listeners.
                    start.AddListener(() => SingletonMonoBehaviour<BattleManager>.Ins.SubScreenInitialize(false));
                    start.AddListener(() => Action());
                    end.AddListener(() => StartCoroutine(CoInteractable()));
                    end.AddListener(() => SingletonMonoBehaviour<BattleManager>.Ins.SubScreenInitialize(false));
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TIPS_MP_REMAINDER), start, false, close, end);
                }
                else
                {
                    Action();
                }
            }
            else
            {
                Action();
            }
        }
        else
        {
            Action();
        }
    }

    /// <summary>
    /// Keeps the sub canvas non-interactive for 0.5 s, so a tap that closed the dialog cannot fall
    /// through. Then it re-enables the panel, the indicators, the sub canvas and card taps.
    /// </summary>
    private IEnumerator CoInteractable()
    {
        SingletonMonoBehaviour<GameManager>.Ins.GetSubCanvas().GetComponent<CanvasGroup>().interactable = false;
        yield return new WaitForSeconds(0.5f);
        gameObject.GetComponent<CanvasGroup>().interactable = true;
        TutorialEnableAllCommandCustomIndicator(true);
        SingletonMonoBehaviour<GameManager>.Ins.GetSubCanvas().GetComponent<CanvasGroup>().interactable = true;
        LockCancelButton(false);
    }

    /// <summary>
    /// Submits the selection in tap order for this character's SEQ, after clearing SkipFlg and the
    /// planned MP display.
    /// </summary>
    public void Action()
    {
        SingletonMonoBehaviour<GameManager>.Ins.SkipFlg = false;
        SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<BattleActionManager>().BCUIStatus.GetComponent<BDUIStatusManager>().ClearPlannedMp();
        SingletonMonoBehaviour<BattleManager>.Ins.TouchAction(_selectMagics, _charaData.SEQ);
    }

    /// <summary>
    /// Recomputes costs and powers for the current selection without sounds, since AddCommandFlg is
    /// false, and replays power up or down effects. Chain signs are left as they are.
    /// </summary>
    public void UpdateMagicCalcDamage()
    {
        _otherCommands.Clear();
        foreach (var command in _allCommands)
        {
            if (_selectMagics.FindIndex(sm => sm.cOMMANDID == command.cOMMANDID) == -1)
            {
                _otherCommands.Add(command);
            }
        }
        TotalDamageCalc(_charaData, _selectMagics, _otherCommands, false);
        EffectValue();
    }

    /// <summary>
    /// One copy per enemy in BCHARENEMYs order, each with a freshly built list of cloned buffs.
    /// Buffs that SetPreTargetBuffDebuff adds during previews go onto these lists, not onto the
    /// enemies' own.
    /// </summary>
    private List<CharaData> GetTargetCharaDatas()
    {
        List<CharaData> charaDatas = new List<CharaData>();
        foreach (var enemy in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
        {
            CharaData charaData = enemy.GetComponent<AM.BattleActionManager>().charaData.Clone();
            charaData.BuffDEBuffs = new List<COMDATA.BUFFDEBUFF>();
            foreach (var buffDebuf in enemy.GetComponent<AM.BattleActionManager>().charaData.BuffDEBuffs)
            {
                charaData.BuffDEBuffs.Add(buffDebuf.Clone());
            }
            charaDatas.Add(charaData);
        }
        return charaDatas;
    }

    /// <summary>
    /// Indexes the list by CTEnemySEQ, so the list must be in BCHARENEMYs order, which
    /// GetTargetCharaDatas produces. Any target type other than ENEMY yields null.
    /// </summary>
    private CHAR.CharaData GetTargetCharaData(List<CharaData> targetCharaDatas)
    {
        CharaData targetCharaData = null;
        ECHARATYPE eCHARATYPE = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CurrentTarget;
        int CTEnemySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTEnemySEQ;
        int CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
        if (eCHARATYPE == ECHARATYPE.ENEMY)
        {
            targetCharaData = targetCharaDatas[CTEnemySEQ];
            Debug.Log("ターゲット情報: " + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, targetCharaData.enemyData.eENEMYID.ToString()) + "SEQ : " + CTEnemySEQ);
        }
        return targetCharaData;
    }

    /// <summary>
    /// Appends the tapped card to the selection, so tap order becomes play order. Then it saves the
    /// selection, recomputes every card, refreshes chain signs among unselected cards, plays power
    /// effects, updates the battle message and MP display, and toggles the option and action
    /// buttons.
    /// </summary>
    public void SelectMagicCommand(MagicSlotData magicSlotData, bool ResumeFlg = false, SelectMagic resumeselect = null)
    {
        bool selfFlg = true;
        GameObject command = GetCommand(magicSlotData.cOMMANDID);
        SelectMagic selectMagic = new SelectMagic();
        selectMagic.cOMMANDID = magicSlotData.cOMMANDID;
        selectMagic.UID = magicSlotData.UID;
        selectMagic.OriginalUID = magicSlotData.OriginalUID;
        selectMagic.magic = _commandMagics.Find(cm => cm.cOMMANDID == magicSlotData.cOMMANDID).magic;
        selectMagic.magicSlotData = magicSlotData;
        selectMagic.CardObject = command;
        selectMagic.ElapsedTurn = magicSlotData.Turn;
        selectMagic.exMagic = magicSlotData.ExMagic;
        Magic magic = selectMagic.magic;
        // On resume, the target saved with the card is restored as is. Otherwise the battle's
        // current target is used, and the magic's forced target can override it.
        if (ResumeFlg == true)
        {
            selectMagic.currentTarget = resumeselect.currentTarget;
            selectMagic.CTEnemySEQ = resumeselect.CTEnemySEQ;
            selectMagic.CTPartySEQ = resumeselect.CTPartySEQ;
        }
        else
        {
            selectMagic.currentTarget = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CurrentTarget;
            selectMagic.CTEnemySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTEnemySEQ;
            selectMagic.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
            switch (magic.eFORCETARGET)
            {
                case EFORCETARGET.FORCEENEMYTARGET:
                    selectMagic.currentTarget = ECHARATYPE.ENEMY;
                    selectMagic.CTEnemySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTEnemySEQ;
                    selectMagic.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
                    break;
                case EFORCETARGET.FORCEPARTYTARGET:
                    selectMagic.currentTarget = ECHARATYPE.PLAYER;
                    selectMagic.CTEnemySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTEnemySEQ;
                    selectMagic.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
                    break;
                // A self-targeted card points both sequence numbers at this character, so
                // SetPreBuffDebuff treats it as cast on itself even for RANGE magic.
                case EFORCETARGET.FORCESELFTARGET:
                    selectMagic.currentTarget = ECHARATYPE.PLAYER;
                    selectMagic.CTEnemySEQ = _charaData.SEQ;
                    selectMagic.CTPartySEQ = _charaData.SEQ;
                    break;
                default:
                    break;
            }
        }
        _selectMagics.Add(selectMagic);
        // Resumed selections are already in save data, and selfFlg false keeps TotalDamageCalc
        // silent while they replay.
        if (ResumeFlg == true)
        {
            selfFlg = false;
        }
        else
        {
            _saveData.tmpBattleData.resumeCommand.selectMagics.Clear();
            _saveData.tmpBattleData.resumeCommand.selectMagics.AddRange(_selectMagics);
            _saveData.tmpBattleData.resumeCommand.SEQ = _charaData.SEQ;
        }

        _otherCommands.Clear();
        foreach (var command2 in _allCommands)
        {
            if (_selectMagics.FindIndex(sm => sm.cOMMANDID == command2.cOMMANDID) == -1)
            {
                _otherCommands.Add(command2);
            }
        }
        TotalDamageCalc(_charaData, _selectMagics, _otherCommands, selfFlg);
        CheckMagicChain(_otherCommands);

        EffectValue();

        SingletonMonoBehaviour<BattleManager>.Ins.UpdateMessage(true, magicSlotData.cOMMANDID, _selectMagics);

        int cost = 0;
        foreach (var select in _selectMagics)
        {
            cost += select.MpCost;
        }
        // Recomputed from the costs TotalDamageCalc just set, so MP-scaled cards are counted at
        // their adjusted cost.
        _remainingMP = _charaData.currentMp - cost;

        UpdateMagicIcon(true);
        if (!ResumeFlg)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_SELECT,true);
        }
        if (_selectMagics.Count == 0)
        {
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);
            SwitchAction(false);
        }
        else
        {
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
            // The action button switches to its attack look only when the selection goes from
            // empty to one card, so adding more cards does not replay its animation.
            if (_selectMagics.Count == 1)
            {
                SwitchAction(true);
            }
        }
    }

    private void CanselEffect(SelectMagic selectMagic)
    {
        foreach (var command in _allCommands)
        {

        }
    }

    /// <summary>
    /// Copies the character through Clone and rebuilds the buff list from cloned entries, so
    /// preview buffs land on the copy's list and not on the live character's.
    /// </summary>
    private CharaData GetCharaData(CharaData charaData)
    {
        CharaData cpuCharaData = charaData.Clone();
        cpuCharaData.BuffDEBuffs = new List<COMDATA.BUFFDEBUFF>();
        foreach (var buffDebuff in charaData.BuffDEBuffs)
        {
            cpuCharaData.BuffDEBuffs.Add(buffDebuff.Clone());
        }
        return cpuCharaData;
    }

    /// <summary>
    /// Builds a buff from its master entry and adds it to charaData. It returns early if the same
    /// ID is already present and the master forbids duplicates. A TURN or VALUE of -1 in the
    /// individual data means "use the master's". For ATK, DEF or LUC buffs, grade-based adjustments
    /// follow, and the Satan soul case doubles the result.
    /// </summary>
    private void SetBuffDebuff(CharaData charaData, BuffDebuffIndividualData buffDebuffIndividual, SelectMagic selectMagic, bool satan = false)
    {
        BuffDebuff bd = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bf => bf.ID == buffDebuffIndividual.EBUFFDEBUFFID);
        COMDATA.BUFFDEBUFF cOMBUFFDEBUFF = new COMDATA.BUFFDEBUFF();
        cOMBUFFDEBUFF.ID = bd.ID;
        cOMBUFFDEBUFF.CATEGORY = bd.CATEGORY;
        cOMBUFFDEBUFF.ENDTYPE = bd.ENDTYPE;
        cOMBUFFDEBUFF.vALUTYPE = bd.vALUTYPE;
        foreach (var buffdebuff in charaData.BuffDEBuffs)
        {
            if (buffdebuff.ID == cOMBUFFDEBUFF.ID)
            {
                if (bd.NO_DUPLICATION_TURNUPDATE == true)
                {
                    return;
                }
            }
        }

        // Example: master TURN 3 with individual TURN -1 gives 3, and individual TURN 2 gives 2.
        if (buffDebuffIndividual.TURN == -1)
        {
            cOMBUFFDEBUFF.TURN = bd.TURN;
        }
        else
        {
            cOMBUFFDEBUFF.TURN = buffDebuffIndividual.TURN;
        }
        if (buffDebuffIndividual.VALUE == -1)
        {

            if (selectMagic != null)
            {
                // With the BUFF_VALUE singular on an ATK, DEF or LUC buff, the value gains the
                // master singular bonus plus CalcCostSingular, which is passed the card's MP cost.
                // BD_ATTACK_D_S is the exception and keeps the plain value.
                if (selectMagic.exMagic.eSINGULAR == ESINGULAR.BUFF_VALUE && (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.LUC))
                {
                    switch (bd.ID)
                    {
                        case EBUFFDEBUFFID.BD_ATTACK_D_S:
                            cOMBUFFDEBUFF.Value = bd.VALUE;
                            break;
                        default:
                            cOMBUFFDEBUFF.Value = bd.VALUE + SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_VALUE, selectMagic.MpCost);
                            break;
                    }
                }
                else
                {
                    cOMBUFFDEBUFF.Value = bd.VALUE;
                    if (selectMagic.magicSlotData != null)
                    {
                        switch (selectMagic.magicSlotData.EMAGICID)
                        {
                            case EMAGICID.MG_Provok:
                            case EMAGICID.MG_LX_BIG_FIGUAR_EYES:
                            case EMAGICID.MG_GI_GANKO:
                                // These three magics lose 5 per upgrade count. For example, a
                                // master value of 20 with Count 2 becomes 10.
                                cOMBUFFDEBUFF.Value -= (selectMagic.magicSlotData.Count * 5);
                                break;
                            default:
                                break;
                        }
                    }
                }
                // For ATK, DEF or LUC buffs, the listed magics add their upgrade count. For
                // example, MG_Arms with master value 10 and Count 3 gives 13.
                if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.LUC)
                {
                    if (selectMagic.magicSlotData != null)
                    {
                        switch (selectMagic.magicSlotData.EMAGICID)
                        {
                            case EMAGICID.MG_W_EX_01:
                            case EMAGICID.MG_Conviction:
                            case EMAGICID.MG_Watch:
                            case EMAGICID.MG_Gale:
                            case EMAGICID.MG_Concentration:
                            case EMAGICID.MG_NEW_SECONDORIGIN:
                            case EMAGICID.MG_ModeRaienryu_1:
                            case EMAGICID.MG_ModeEnryuou_1:
                            case EMAGICID.MG_FireDash_1:
                            case EMAGICID.MG_Arms:
                            case EMAGICID.MG_armor:
                            case EMAGICID.MG_Irumerer:
                            case EMAGICID.MG_KnightofGod:
                            case EMAGICID.MG_Godscrown:
                            case EMAGICID.MG_KnightofGod_Range:
                            case EMAGICID.MG_Godscrown_Range:
                            case EMAGICID.MG_GodBless:
                            case EMAGICID.MG_ASSULT:
                            case EMAGICID.MG_OUTCROTH:
                            case EMAGICID.MG_IDOLDANCE:
                            case EMAGICID.MG_ORDER:
                            case EMAGICID.MG_MJ_FUNNU:
                            case EMAGICID.MG_MJ_KAIHOU:
                            case EMAGICID.MG_GJ_MODE_TETSURYUEI:
                            case EMAGICID.MG_GJ_KUROGANE:
                            case EMAGICID.MG_JV_SIERA:
                            case EMAGICID.MG_JV_SHITTO:
                            case EMAGICID.MG_JV_AIZOU:
                            case EMAGICID.MG_LX_DOKI:
                            case EMAGICID.MG_GI_IFU:
                            case EMAGICID.MG_GI_CANA_SAIHAI:
                                cOMBUFFDEBUFF.Value += selectMagic.magicSlotData.Count;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                cOMBUFFDEBUFF.Value = bd.VALUE;
            }
        }
        else
        {
            // Mirrors the branch above, but starts from the individual VALUE instead of the master
            // value.
            if (selectMagic != null)
            {
                if (selectMagic.exMagic.eSINGULAR == ESINGULAR.BUFF_VALUE && (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.LUC))
                {
                    switch (bd.ID)
                    {
                        case EBUFFDEBUFFID.BD_ATTACK_D_S:
                            cOMBUFFDEBUFF.Value = buffDebuffIndividual.VALUE;
                            break;
                        default:
                            cOMBUFFDEBUFF.Value = buffDebuffIndividual.VALUE + SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_VALUE, selectMagic.MpCost);
                            break;
                    }
                }
                else
                {
                    cOMBUFFDEBUFF.Value = buffDebuffIndividual.VALUE;
                    if (selectMagic.magicSlotData != null)
                    {
                        switch (selectMagic.magicSlotData.EMAGICID)
                        {
                            case EMAGICID.MG_Provok:
                            case EMAGICID.MG_LX_BIG_FIGUAR_EYES:
                            case EMAGICID.MG_GI_GANKO:
                                cOMBUFFDEBUFF.Value -= (selectMagic.magicSlotData.Count * 5);
                                break;
                            default:
                                break;
                        }
                    }
                }
                if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.LUC)
                {
                    if (selectMagic.magicSlotData != null)
                    {
                        switch (selectMagic.magicSlotData.EMAGICID)
                        {
                            case EMAGICID.MG_W_EX_01:
                            case EMAGICID.MG_Conviction:
                            case EMAGICID.MG_Watch:
                            case EMAGICID.MG_Gale:
                            case EMAGICID.MG_Concentration:
                            case EMAGICID.MG_NEW_SECONDORIGIN:
                            case EMAGICID.MG_ModeRaienryu_1:
                            case EMAGICID.MG_ModeEnryuou_1:
                            case EMAGICID.MG_FireDash_1:
                            case EMAGICID.MG_Arms:
                            case EMAGICID.MG_armor:
                            case EMAGICID.MG_Irumerer:
                            case EMAGICID.MG_KnightofGod:
                            case EMAGICID.MG_Godscrown:
                            case EMAGICID.MG_KnightofGod_Range:
                            case EMAGICID.MG_Godscrown_Range:
                            case EMAGICID.MG_GodBless:
                            case EMAGICID.MG_ASSULT:
                            case EMAGICID.MG_OUTCROTH:
                            case EMAGICID.MG_IDOLDANCE:
                            case EMAGICID.MG_ORDER:
                            case EMAGICID.MG_MJ_FUNNU:
                            case EMAGICID.MG_MJ_KAIHOU:
                            case EMAGICID.MG_GJ_MODE_TETSURYUEI:
                            case EMAGICID.MG_GJ_KUROGANE:
                            case EMAGICID.MG_JV_SIERA:
                            case EMAGICID.MG_JV_SHITTO:
                            case EMAGICID.MG_JV_AIZOU:
                            case EMAGICID.MG_LX_DOKI:
                            case EMAGICID.MG_GI_IFU:
                            case EMAGICID.MG_GI_CANA_SAIHAI:
                                cOMBUFFDEBUFF.Value += selectMagic.magicSlotData.Count;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                cOMBUFFDEBUFF.Value = buffDebuffIndividual.VALUE;
            }
        }

        // サタンソウル系 ステータスアップの効果両倍
        if (satan == true || (charaData.SubAnimatorFlg == true && selectMagic.magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.BUFF_DEBUFF_VALUE_SATAN_SOUL))
        {
            // Runs after every other adjustment. In the MG_Arms example, 13 becomes 26 when Satan
            // soul is selected, or when SubAnimatorFlg is on and the card uses the Satan soul calc
            // kind.
            cOMBUFFDEBUFF.Value = cOMBUFFDEBUFF.Value * 2;
        }
        charaData.BuffDEBuffs.Add(cOMBUFFDEBUFF);
    }

    /// <summary>
    /// Self buffs always go onto the caster's copy. Enemy-debuff and debuff-clear kinds go onto the
    /// caster only when the card targets the player side, and for RANGE magic only when the chosen
    /// party member is this character. The Satan doubling flag is passed only to that second group.
    /// </summary>
    private void SetPreBuffDebuff(CharaData charaData, SelectMagic selectMagic, bool satan = false)
    {
        Magic magic = selectMagic.magic;

        // バフ デバフ(自分はかん係ナシ)
        foreach (var MAGICKIND in magic.MAGICKINDs)
        {
            // Self buffs are applied whatever the target, before the target checks below can
            // return.
            switch (MAGICKIND.eMAGIC_SUB_KIND)
            {
                case EMAGIC_SUB_KIND.SELF_BUFF:
                case EMAGIC_SUB_KIND.SELF_BUFF_ALL:
                    foreach (var buffDebuff in MAGICKIND.BUFFDEBUFFIDs)
                    {
                        SetBuffDebuff(charaData, buffDebuff, selectMagic);
                    }
                    break;
                default:
                    break;
            }
        }

        // 自分自身をにかけるものはターゲットが自分以外では発動しない
        if (selectMagic.currentTarget != ECHARATYPE.PLAYER)
        {
            // Cards aimed at enemies stop here; SetPreTargetBuffDebuff handles their target side.
            return;
        }
        if (selectMagic.CTPartySEQ != charaData.SEQ && magic.RANGE)
        {
            return;
        }


        // バフ デバフ
        foreach (var MAGICKIND in magic.MAGICKINDs)
        {
            switch (MAGICKIND.eMAGIC_SUB_KIND)
            {
                case EMAGIC_SUB_KIND.ENEMY_DEBUFF:
                case EMAGIC_SUB_KIND.ENEMY_DEBUFF_ALL:
                    foreach (var buffDebuffData in MAGICKIND.BUFFDEBUFFIDs)
                    {
                        SetBuffDebuff(charaData, buffDebuffData, selectMagic, satan);
                    }
                    break;
                case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                    SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.DEBUFF, MAGICKIND.EX_VALUE, charaData);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Applies a card's enemy-debuff and debuff-clear kinds to the copy of the enemy whose SEQ
    /// equals CTEnemySEQ. Cards targeting the player side are ignored. For RANGE magic, it proceeds
    /// only when CTPartySEQ equals that enemy's SEQ.
    /// </summary>
    private void SetPreTargetBuffDebuff(List<CharaData> targetcharaData, SelectMagic selectMagic, bool satan = false)
    {
        if (selectMagic.currentTarget == ECHARATYPE.PLAYER)
        {
            return;
        }
        CharaData charaData = targetcharaData.Find(cd => cd.SEQ == selectMagic.CTEnemySEQ);
        Magic magic = selectMagic.magic;

        if (selectMagic.CTPartySEQ != charaData.SEQ && magic.RANGE)
        {
            return;
        }


        // バフ デバフ
        foreach (var MAGICKIND in magic.MAGICKINDs)
        {
            switch (MAGICKIND.eMAGIC_SUB_KIND)
            {
                case EMAGIC_SUB_KIND.ENEMY_DEBUFF:
                case EMAGIC_SUB_KIND.ENEMY_DEBUFF_ALL:
                    foreach (var buffDebuffData in MAGICKIND.BUFFDEBUFFIDs)
                    {
                        SetBuffDebuff(charaData, buffDebuffData, selectMagic, satan);
                    }
                    break;
                case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                    SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.DEBUFF, MAGICKIND.EX_VALUE, charaData);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Previews the whole selection without touching live data. It resets costs and combo state,
    /// passes special effects down the selection, scores combos, then computes the MP cost and
    /// block totals of the selected cards. Unselected cards are priced and powered as if picked
    /// next, and selected cards are powered in order on fresh copies. Finally, unselected MP-scaled
    /// costs are restored.
    /// </summary>
    private void TotalDamageCalc(CharaData charaData, List<SelectMagic> SelectedMagics, List<SelectMagic> OtherMagics, bool AddCommandFlg)
    {
        int mpcost = 0;
        int BlockValue = 0;
        CharaData cpuCharaData = null;
        // Everything recalculated below starts from master MP cost and no combo, no special
        // effects and no combo effects. Without this reset, values from the previous selection
        // would carry over.
        foreach (var other in OtherMagics)
        {
            other.MpCost = other.magic.MPCOST;
            other.ComboValue = 0;
            other.ComboSuccessFlag = false;
            other.specialMagicIces.Clear();
            other.CardObject.GetComponent<MagicCommandManager>().SetComboSuccessEffect(false);
            other.CardObject.GetComponent<MagicCommandManager>().SetComboChanceEffect(false);
            other.CardObject.GetComponent<MagicCommandManager>().UpdateMpCost(other.MpCost);
        }

        foreach (var select in SelectedMagics)
        {
            select.MpCost = select.magic.MPCOST;
            select.ComboValue = 0;
            select.ComboSuccessFlag = false;
            select.specialMagicIces.Clear();
            select.CardObject.GetComponent<MagicCommandManager>().SetComboSuccessEffect(false);
            select.CardObject.GetComponent<MagicCommandManager>().SetComboChanceEffect(false);
            select.CardObject.GetComponent<MagicCommandManager>().UpdateMpCost(select.MpCost);
        }

        int selectIndex = 0;
        List<SpecialMagicEx> specialMagicExes = new List<SpecialMagicEx>();
        // Each selected card receives the special effects of the cards picked before it, as a
        // snapshot taken before its own effect is added. NEXT_CARD_ONLY effects are dropped once
        // handed on. For [X (next-card-only), Y, Z], Y gets X's effect and Z gets none.
        foreach (var select in SelectedMagics)
        {
            List<SpecialMagicEx> tmp = new List<SpecialMagicEx>();
            Magic magic = select.magic;
            tmp.AddRange(specialMagicExes);
            specialMagicExes.RemoveAll(rt => rt.TurnFlg == true);

            // Cards flagged NOT_AFFECTED_BY_SP_EFFECT keep the empty list from the reset, but
            // their own effect is still passed on.
            if (magic.NOT_AFFECTED_BY_SP_EFFECT == false) { select.specialMagicIces = tmp; };
            if (magic.specialMagic.cALCTYPE != ECALCTYPE.None)
            {
                SpecialMagicEx specialMagicEx = new SpecialMagicEx();
                specialMagicEx.cALCTYPE = magic.specialMagic.cALCTYPE;
                specialMagicEx.sPCommandConditions = magic.specialMagic.sPCommandConditions;
                specialMagicEx.CID = select.cOMMANDID;
                specialMagicEx.magic = magic;
                specialMagicEx.exMagic = select.exMagic;
                specialMagicEx.UpGradeCount = select.magicSlotData.Count;
                if (magic.specialMagic.sPCommandConditions.FindIndex(sp => sp.eSPCONDITIONTYPE == ESPCONDITIONTYPE.NEXT_CARD_ONLY) != -1)
                {
                    specialMagicEx.TurnFlg = true;
                }
                else
                {
                    specialMagicEx.TurnFlg = false;
                }


                specialMagicExes.Add(specialMagicEx);
                // The card's sound plays only for the last selected card, and only when
                // AddCommandFlg is set. Sound selection follows the same rule as
                // PlayCommandCreateFx.
                if (selectIndex == SelectedMagics.Count - 1)
                {
                    if (AddCommandFlg)
                    {
                        if (magic.COMMAND_SE_DEFAULT == AUDIO.ESE.NONE)
                        {
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(magic.COMMAND_SE);
                        }
                        else
                        {
                            if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count(c => c.ID == magic.COMMAND_SE_DEFAULT) > 0)
                            {
                                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == magic.COMMAND_SE_DEFAULT).CLIP);
                            }
                        }
                    }
                }
            }
            selectIndex++;
        }

        // Unselected cards share one list holding every effect still active after the whole
        // selection. Each is previewed as if it were the next card.
        foreach (var other in OtherMagics)
        {
            Magic magic = other.magic;
            other.specialMagicIces = specialMagicExes;
        }
        List<Ability> abilities = SingletonMonoBehaviour<UtilityManager>.Ins.GetComboAbility(charaData);
        List<SelectMagic> establishedStacks = new List<SelectMagic>();

        int seq = 0;
        // While CHAIN_INACTIVE is on the character, combos are disabled unless some selected card
        // clears debuffs through its singular or one of its kinds.
        if (_charaData.BuffDEBuffs.FindIndex(bd => bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.CHAIN_INACTIVE) != -1)
        {
            bool SelectDebuffClearFlg = false;
            foreach (var select in SelectedMagics)
            {
                if (select.exMagic.eSINGULAR == ESINGULAR.DEBUFF_CLEAR)
                {
                    SelectDebuffClearFlg = true;
                }
                foreach (var MAGICKIND in select.magic.MAGICKINDs)
                {
                    if (MAGICKIND.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.DEBUFF_CLEAR)
                    {
                        SelectDebuffClearFlg = true;
                    }
                }
            }
            if (SelectDebuffClearFlg == false)
            {
                abilities.Clear();
            }
        }

        // For each selected card that starts a combo, the combo's IDs are matched against
        // consecutive selected cards from that position. Combo [A,B] with selection [A,B]
        // completes on B. With selection [A] alone, it becomes a chance for unselected B cards.
        foreach (var select in SelectedMagics)
        {
            foreach (var ability in abilities)
            {
                if (abilities.Count != 0)
                {
                    if (select.magic.ID == ability.CONBOs[0])
                    {
                        bool abilityEstablished = true;
                        bool OtherAbilityEstablished = false;
                        int seq2 = seq;
                        int seq3 = 0;
                        foreach (var com in ability.CONBOs)
                        {
                            // Matching stops at index 4, the number of slots Init seeds, so a
                            // combo that would run past the last slot fails.
                            if (seq2 == 4)
                            {
                                abilityEstablished = false;
                                break;
                            }
                            // Running out of selected cards after a matching prefix turns the
                            // combo into a chance. seq3 then holds how many IDs matched, so
                            // CONBOs[seq3] is the next ID needed.
                            if (SelectedMagics.Count < seq2 + 1)
                            {
                                OtherAbilityEstablished = true;
                                abilityEstablished = false;
                                break;
                            }
                            if (com != SelectedMagics[seq2].magic.ID)
                            {
                                abilityEstablished = false;
                                break;
                            }
                            else
                            {
                                seq3++;
                                seq2++;
                            }

                        }
                        if (abilityEstablished)
                        {
                            Debug.Log("コンボ成立:" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ID.ToString()));
                            // マジックチェインカウンターを確認して、チェインコンボのダメージモーション追加
                            if (SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.HasOtherCounts(charaData.PlayerData.eCHARAID))
                            {
                                // When other characters have chain counts, the chain value is
                                // scaled by UnisonDamageRate indexed by that count, plus the
                                // amulet bonus when the count is above zero. The table needs an
                                // entry for every count that can occur. A value of 41 at rate 1.5
                                // becomes 61 after the int cast.
                                int chainCount = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.GetCountListSize();
                                float conboRate = _systemVariableMaster.ScreenBattle.BUICommandPrefab.UnisonDamageRate[chainCount];
                                if (chainCount > 0)
                                {
                                    conboRate += SingletonMonoBehaviour<UtilityManager>.Ins.IsUnisonAmulet();
                                }

                                SelectedMagics[seq2 - 1].ComboValue += SingletonMonoBehaviour<UtilityManager>.Ins.GetChainValue(ability.CONBOs[0], ability.CONBOs[1], charaData);
                                SelectedMagics[seq2 - 1].ComboValue = (int)(SelectedMagics[seq2 - 1].ComboValue * conboRate);
                                Debug.Log($"MagicChainCounter Count: {chainCount}");
                                Debug.Log($"Combo Rate for Count {chainCount}: {conboRate} {ability.VALUE}");
                                Debug.Log($"ComboValue after calculation: {SelectedMagics[seq2 - 1].ComboValue}");
                                // チェインコンボチャンスをOFFにしてコンボ成功エフェクトをチェインにする処理
                                SelectedMagics[seq2 - 1].CardObject.GetComponent<MagicCommandManager>().SetComboChanceEffect(false);
                                // The completed combo's value goes to the card at the last matched
                                // position, seq2 - 1, which also gets the success look. It shows
                                // as a chain when others have counts.
                                SelectedMagics[seq2 - 1].CardObject.GetComponent<MagicCommandManager>().SetComboSuccessEffect(true, true);
                            }
                            else
                            {
                                // チェインコンボチャンスをOFFにしてコンボ成功エフェクト処理
                                SelectedMagics[seq2 - 1].ComboValue += SingletonMonoBehaviour<UtilityManager>.Ins.GetChainValue(ability.CONBOs[0], ability.CONBOs[1], charaData);
                                SelectedMagics[seq2 - 1].CardObject.GetComponent<MagicCommandManager>().SetComboChanceEffect(false);
                                SelectedMagics[seq2 - 1].CardObject.GetComponent<MagicCommandManager>().SetComboSuccessEffect(true, false);
                            }
                            SelectedMagics[seq2 - 1].ComboSuccessFlag = true;
                            // The success sound plays only when the combo ends on the card just
                            // added, and only when AddCommandFlg is set.
                            if ((seq2 - 1) == SelectedMagics.Count - 1)
                            {
                                if (AddCommandFlg)
                                {
                                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.COMBO_SUCCESS, false);
                                    if (SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.HasOtherCounts(charaData.PlayerData.eCHARAID))
                                    {
                                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_charge_fire_l, false);
                                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false);
                                    }
                                }

                            }
                        }
                        if (OtherAbilityEstablished)
                        {
                            foreach (var other in OtherMagics)
                            {
                                // Every unselected card holding the next needed ID gets the scaled
                                // chain value and is remembered, so the loop over unselected cards
                                // below shows its chance effect. Here the rate is applied even
                                // when the chain count is zero.
                                if (other.magic.ID == ability.CONBOs[seq3])
                                {
                                    int chainCount = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.GetCountListSize();
                                    float conboRate = _systemVariableMaster.ScreenBattle.BUICommandPrefab.UnisonDamageRate[chainCount];
                                    if (chainCount > 0)
                                    {
                                        conboRate += SingletonMonoBehaviour<UtilityManager>.Ins.IsUnisonAmulet();
                                    }
                                    Debug.Log($"MagicChainCounter Count: {chainCount}");
                                    Debug.Log($"Combo Rate for Count {chainCount}: {conboRate} {ability.VALUE}");
                                    other.ComboValue += SingletonMonoBehaviour<UtilityManager>.Ins.GetChainValue(ability.CONBOs[0], ability.CONBOs[1], charaData);
                                    other.ComboValue = (int)(other.ComboValue * conboRate);
                                    Debug.Log($"ComboValue after calculation: {SelectedMagics[seq2 - 1].ComboValue}");
                                    establishedStacks.Add(other);
                                }
                            }
                        }
                    }
                }
            }
            seq++;
        }
        // Starts pass one on a fresh copy of the character, beginning with its current block
        // value.
        cpuCharaData = GetCharaData(charaData);
        BlockValue = charaData.blockPrm.BlockValue;
        int nextIndex = 0;
        List<CharaData> charaDatas = GetTargetCharaDatas();

        // 悪魔融合
        bool satan = false;
        // Selecting Satan soul doubles every enemy-debuff value applied in these previews.
        if (SelectedMagics.Count(s => s.magic.ID == EMAGICID.MG_MJ_SATAN_SOUL) > 0)
        {
            satan = true;
        }
        // Pass one, in selection order: applies each card's buffs to the copies, applies
        // cost-reducing special effects, zeroes MP-scaled costs, sums the MP cost, and carries
        // block forward. Each card first records the block total built by the cards before it.
        foreach (var select in SelectedMagics)
        {
            Magic magic = select.magic;
            select.BlockValue = BlockValue;
            SetPreBuffDebuff(cpuCharaData, select, satan);
            SetPreTargetBuffDebuff(charaDatas, select, satan);
            foreach (var spMagicEx in select.specialMagicIces)
            {
                if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckSpCondition(magic, spMagicEx.sPCommandConditions) == true)
                {
                    switch (spMagicEx.cALCTYPE)
                    {
                        case ECALCTYPE.MpCostSubtraction:
                            int cost = magic.MPCOST;
                            int basePower = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(spMagicEx.magic);
                            // The reduction is the source card's base power, floored at zero. For
                            // example, cost 5 with base power 3 becomes 2, and cost 2 with base
                            // power 3 becomes 0.
                            if (magic.MPCOST - basePower < 0)
                            {
                                cost = 0;
                            }
                            else
                            {
                                cost -= basePower;
                            }
                            select.MpCost = cost;
                            select.CardObject.GetComponent<MagicCommandManager>().UpdateMpCost(cost);
                            break;
                        default:
                            break;
                    }
                }
            }

            // MP-scaled cards contribute nothing to the summed cost here. Pass two later sets
            // their cost to whatever MP is left.
            switch (magic.EMAGIC_POWER_CALC_KIND)
            {
                case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE:
                    select.MpCost = 0;
                    break;
                default:
                    break;
            }
            mpcost += select.MpCost;

            // Block break zeroes the block total for later cards, and half block break halves it
            // rounding up, so 7 becomes 4. Matching singulars cancel either effect.
            if (magic.MAGICKINDs.FindIndex(mg => mg.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK) != -1)
            {
                if (select.exMagic.eSINGULAR != ESINGULAR.INVALID_BLOCK_BREAK)
                {
                    BlockValue = 0;
                }
            }
            else if (magic.MAGICKINDs.FindIndex(mg => mg.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK_HALF) != -1)
            {
                if (select.exMagic.eSINGULAR != ESINGULAR.INVALID_BLOCK_BREAK_HALF)
                {
                    BlockValue = Mathf.CeilToInt(BlockValue * 0.5f);
                }
            }


            nextIndex++;

            // A block card adds its computed power to the running block total, and it and every
            // later card record the new total.
            if (magic.MAIN_MAGICKIND == EMAGICKIND.BLOCK)
            {
                CalcDamageData calcDamageData = new CalcDamageData();
                calcDamageData.charaData = _charaData;
                calcDamageData.magicdata = magic;
                calcDamageData.exvalue = select.magicSlotData.Value;
                calcDamageData.combovalue = select.ComboValue;
                calcDamageData.specialMagicIces = select.specialMagicIces;
                calcDamageData.Trun = select.ElapsedTurn;
                calcDamageData.MpCost = select.MpCost;
                calcDamageData.exMagic = select.magicSlotData.ExMagic;
                calcDamageData.SelectNum = SelectedMagics.FindIndex(sm => sm.cOMMANDID == select.cOMMANDID);
                calcDamageData.TotalSelectNum = SelectedMagics.Count - 1;
                calcDamageData.TargetCharaData = GetTargetCharaData(charaDatas);
                int blockup = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);
                BlockValue += blockup;
                select.BlockValue = BlockValue;
                // nextIndex was already incremented past this card, so the new block total is
                // copied only to cards selected after it.
                for (int i = nextIndex; i < SelectedMagics.Count; i++)
                {
                    SelectedMagics[i].BlockValue = BlockValue;
                }
            }
        }

        // Unselected cards show a chance effect only if a combo named their magic ID. The chance
        // sound plays when AddCommandFlg is set.
        foreach (var other in OtherMagics)
        {
            Magic magic = other.magic;
            if (establishedStacks.FindIndex(cm => cm.magic.ID == magic.ID) == -1)
            {
                other.CardObject.GetComponent<MagicCommandManager>().SetComboChanceEffect(false);
            }
            else
            {
                bool hasOtherCounts = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.HasOtherCounts(charaData.PlayerData.eCHARAID);
                other.CardObject.GetComponent<MagicCommandManager>().SetComboChanceEffect(true, hasOtherCounts);

                // チェインコンボチャンスがきた時の音をだす処理
                if (AddCommandFlg)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.COMBO_CHANCE, false);
                }
            }
            // Effects whose conditions hold are listed on the card, and cost reductions are
            // applied the same way as in pass one.
            List<CommandEffect> commandEffects = new List<CommandEffect>();
            foreach (var specialMagic in other.specialMagicIces)
            {
                if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckSpCondition(magic, specialMagic.sPCommandConditions) == true)
                {

                    CommandEffect commandEffect = new CommandEffect();
                    commandEffect.magic = specialMagic.magic;
                    commandEffect.CID = specialMagic.CID;
                    commandEffects.Add(commandEffect);
                    switch (specialMagic.cALCTYPE)
                    {
                        case ECALCTYPE.MpCostSubtraction:
                            int cost = magic.MPCOST;
                            int basePower = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(specialMagic.magic);
                            if (magic.MPCOST - basePower < 0)
                            {
                                cost = 0;
                            }
                            else
                            {
                                cost -= basePower;
                            }
                            other.MpCost = cost;
                            other.CardObject.GetComponent<MagicCommandManager>().UpdateMpCost(cost);
                            break;
                        default:
                            break;
                    }
                }
            }
            other.CardObject.GetComponent<MagicCommandManager>().SetCommandEffect(commandEffects);


            // Unselected power is computed on the copy carrying every selected card's buffs,
            // against the final block total and the buffed enemy copies.
            CalcDamageData calcDamageData = new CalcDamageData();
            calcDamageData.charaData = cpuCharaData;
            calcDamageData.magicdata = magic;
            calcDamageData.exvalue = other.magicSlotData.Value;
            calcDamageData.combovalue = other.ComboValue;
            calcDamageData.specialMagicIces = other.specialMagicIces;
            calcDamageData.Trun = other.ElapsedTurn;
            calcDamageData.exMagic = other.magicSlotData.ExMagic;
            // MP here is what remains after the selected cards. For example, 10 MP with selected
            // costs 3 and 4 leaves 3 for CalcPower and for MP-scaled costs.
            calcDamageData.MpCost = charaData.currentMp - mpcost;
            calcDamageData.TotalBlockValue = BlockValue;
            // Both indices equal the selection count, so with two cards selected an unselected
            // card is evaluated at position 2, as if picked next.
            calcDamageData.SelectNum = SelectedMagics.Count;
            calcDamageData.TotalSelectNum = SelectedMagics.Count;
            calcDamageData.TargetCharaData = GetTargetCharaData(charaDatas);
            calcDamageData.CmdFieldMagicDatas = other.cmdFieldMagicDatas;
            int battleValue = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);

            other.BattleValue = battleValue;
            other.CardObject.GetComponent<MagicCommandManager>().UpdateValue(battleValue);

            // コマンドの作成時のFX
            PlayCommandCreateFx(other, other.CardObject, ECARD_FX_PLAY_TYPE.CARD_SELECTTED);
            // An unselected MP-scaled card previews its cost as all remaining MP, when at least 1
            // remains.
            MpCostUpdate(other, magic, charaData.currentMp - mpcost);
        }

        // Pass two starts from fresh copies again, so each selected card sees only the buffs of
        // cards picked before it.
        cpuCharaData = GetCharaData(charaData);
        charaDatas = GetTargetCharaDatas();

        if (SelectedMagics.Count(s => s.magic.ID == EMAGICID.MG_MJ_SATAN_SOUL) > 0)
        {
            satan = true;
        }
        // For each selected card, power is computed first and its own buffs are applied after. In
        // [ATK buff, attack], the attack is powered with the buff already applied.
        foreach (var select in SelectedMagics)
        {
            Magic magic = select.magic;
            List<CommandEffect> commandEffects = new List<CommandEffect>();

            foreach (var specialMagic in select.specialMagicIces)
            {
                if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckSpCondition(magic, specialMagic.sPCommandConditions) == true)
                {

                    CommandEffect commandEffect = new CommandEffect();
                    commandEffect.magic = specialMagic.magic;
                    commandEffect.CID = specialMagic.CID;
                }
                PlayCommandCreateFx(select, select.CardObject, ECARD_FX_PLAY_TYPE.CARD_SELECTTED);
            }

            // Position in the selection, found by slot, together with the last index, for example
            // 1 of 0..2 for the middle of three cards.
            select.SelectNum = SelectedMagics.FindIndex(sm => sm.cOMMANDID == select.cOMMANDID);
            select.TotalSelectNum = SelectedMagics.Count - 1;
            select.CardObject.GetComponent<MagicCommandManager>().SetCommandEffect(commandEffects);
            CalcDamageData calcDamageData = new CalcDamageData();
            calcDamageData.charaData = cpuCharaData;
            calcDamageData.magicdata = magic;
            calcDamageData.exvalue = select.magicSlotData.Value;
            calcDamageData.combovalue = select.ComboValue;
            calcDamageData.specialMagicIces = select.specialMagicIces;
            calcDamageData.Trun = select.ElapsedTurn;
            calcDamageData.MpCost = charaData.currentMp - mpcost;
            calcDamageData.TotalBlockValue = select.BlockValue;
            calcDamageData.SelectNum = select.SelectNum;
            calcDamageData.exMagic = select.magicSlotData.ExMagic;
            calcDamageData.TotalSelectNum = select.TotalSelectNum;
            calcDamageData.TargetCharaData = GetTargetCharaData(charaDatas);
            calcDamageData.CmdFieldMagicDatas = select.cmdFieldMagicDatas;
            int battleValue = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);
            select.BattleValue = battleValue;
            select.CardObject.GetComponent<MagicCommandManager>().UpdateValue(battleValue);
            // A selected MP-scaled card takes all remaining MP. With 10 MP and another card
            // costing 4, its cost becomes 6, so the caller's sum is 10 and nothing remains.
            MpCostUpdate(select, magic, charaData.currentMp - mpcost);

            SetPreBuffDebuff(cpuCharaData, select, satan);
            SetPreTargetBuffDebuff(charaDatas, select, satan);
        }

        // An unselected MP-scaled card whose preview cost fell below its master cost, and which
        // has no cost-reducing effect, is reset to the master cost. For example, 1 remaining MP
        // against a master cost of 3 shows 3 again, and UpdateMagicIcon then greys it.
        foreach (var other in OtherMagics)
        {
            // 魔法定義
            Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(mg => mg.ID == other.magic.ID);
            // 魔法強化状況を確認して、Magicのパワーは0にしない
            if (other.specialMagicIces.FindIndex(sm => sm.cALCTYPE == ECALCTYPE.MpCostSubtraction) == -1 && magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE && other.MpCost < magic.MPCOST)
            {
                MpCostUpdate(other, magic, magic.MPCOST);
            }
        }
    }

    /// <summary>
    /// Applies only to MP-scaled cards. The cost becomes MpValue when that is at least 1; zero or
    /// negative values leave the previous cost in place.
    /// </summary>
    private void MpCostUpdate(SelectMagic selectMagic, Magic magic, int MpValue)
    {
        if (magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
        {
            if (1 <= MpValue)
            {
                selectMagic.MpCost = MpValue;
                selectMagic.CardObject.GetComponent<MagicCommandManager>().UpdateMpCost(selectMagic.MpCost);
            }
        }


    }
    /// <summary>
    /// True only when index seq exists in the list and holds the given magic ID. An index past the
    /// end gives false instead of throwing.
    /// </summary>
    public bool CheckCombo(List<SelectMagic> selectMagics, int seq, EMAGICID eMAGICID)
    {
        bool ret = false;
        if (selectMagics.Count > seq)
        {
            if (selectMagics[seq].magic.ID == eMAGICID)
            {
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// When the cancelled card carries an MP cost reduction, BattleManager rebuilds the whole
    /// command panel and this method stops. Otherwise the battle message is updated while the card
    /// is still in the list, the card is removed and saved, and every card is recomputed the same
    /// way selection does. The slot must be selected, or the first Find returns null.
    /// </summary>
    public void CancelMagic(COMMANDID cOMMANDID)
    {
        GameObject gameObject = GetCommand(cOMMANDID);
        if (_selectMagics.Find(sm => sm.cOMMANDID == cOMMANDID).magic.specialMagic.cALCTYPE == ECALCTYPE.MpCostSubtraction)
        {
            SingletonMonoBehaviour<BattleManager>.Ins.UpdateCommand(FastFxFlg: false, ResumeFlg: false);
            return;
        }
        else
        {
            SingletonMonoBehaviour<BattleManager>.Ins.UpdateMessage(false, cOMMANDID, _selectMagics);
            _selectMagics.RemoveAt(_selectMagics.FindIndex(sm => sm.cOMMANDID == cOMMANDID));
            _saveData.tmpBattleData.resumeCommand.selectMagics.Clear();
            _saveData.tmpBattleData.resumeCommand.selectMagics.AddRange(_selectMagics);
        }

        _otherCommands.Clear();
        foreach (var command in _allCommands)
        {
            if (_selectMagics.FindIndex(sm => sm.cOMMANDID == command.cOMMANDID) == -1)
            {
                _otherCommands.Add(command);
            }
        }

        TotalDamageCalc(_charaData, _selectMagics, _otherCommands, false);
        CheckMagicChain(_otherCommands);
        EffectValue();

        SingletonMonoBehaviour<BattleManager>.Ins.MessageUpdateMpCost(_selectMagics);
        int cost = 0;
        foreach (var select in _selectMagics)
        {
            cost += select.MpCost;
        }
        _remainingMP = _charaData.currentMp - cost;
        // The planned MP display is cleared and then redrawn by UpdateMagicIcon, which also
        // recomputes _remainingMP from the new costs.
        SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<BattleActionManager>().BCUIStatus.GetComponent<BDUIStatusManager>().ClearPlannedMp();
        UpdateMagicIcon();
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_CANCEL,true);
        if (_selectMagics.Count == 0)
        {
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);
            SwitchAction(false);
        }
        else
        {
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
        }
    }

    public void SwitchAction(bool actionflg = true)
    {
        // Selected state: the character's action effect is on, the focus particles play, the
        // attack icon slides in and fades up, the guard icon slides out and fades, the label reads
        // action, and the skip-skill panel hides. The other branch reverses each step.
        if (actionflg)
        {
            SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<AM.BattleActionManager>().PlayActionFX(true);
            _uiActionButton_Change_Attack_Focus_FX.GetComponent<ParticleSystem>().Play();
            _imageAction_icon_Attack.transform.localPosition = new Vector3(0, 15, 0);
            _imageAction_icon_Attack.transform.DOLocalMoveX(-40, 0.05f).SetEase(Ease.OutCirc);
            _imageAction_icon_Attack.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
            _imageAction_icon_Guard.transform.localPosition = new Vector3(15, 15, 0);
            _imageAction_icon_Guard.transform.DOLocalMoveX(-40, 0.05f).SetEase(Ease.InCirc);
            _imageAction_icon_Guard.GetComponent<CanvasGroup>().DOFade(0, 0.1f);
            _textAction.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_ACTION);
            _skipSkillPanel.SetActive(false);
        }
        else
        {
            SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<AM.BattleActionManager>().PlayActionFX(false);
            _uiActionButton_Change_Attack_Focus_FX.GetComponent<ParticleSystem>().Stop();
            _imageAction_icon_Attack.transform.localPosition = new Vector3(-40, 15, 0);
            _imageAction_icon_Attack.transform.DOLocalMoveX(0, 0.05f).SetEase(Ease.InCirc);
            _imageAction_icon_Attack.GetComponent<CanvasGroup>().DOFade(0, 0.1f);
            _imageAction_icon_Guard.transform.localPosition = new Vector3(-40, 15, 0);
            _imageAction_icon_Guard.transform.DOLocalMoveX(15, 0.05f).SetEase(Ease.OutCirc);
            _imageAction_icon_Guard.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
            _textAction.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_SKIP);
            _skipSkillPanel.SetActive(true);
        }
    }
    public void UpdateSkipSkillIcon()
    {
        // With a skip already used this turn, the panel hides unless SubAnimatorFlg is on. The
        // same applies when the character's lacryma has no skip-skill ability.
        if (_charaData.currentSkip != 0)
        {
            if (!_charaData.SubAnimatorFlg)
            {
                _skipSkillPanel.GetComponent<CanvasGroup>().alpha = 0;
                _skipSkillPanel.GetComponent<CanvasGroup>().interactable = false;
                _skipSkillPanel.SetActive(false);
                return;
            }
        }

        IEnumerable<Ability> abilities = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Where(ab => _charaData.PlayerData.currentLacryma.AbilityIds.Contains(ab.ID) && ab.SKIPSKILL);
        if (abilities.Count() == 0)
        {
            if (!_charaData.SubAnimatorFlg)
            {
                _skipSkillPanel.GetComponent<CanvasGroup>().alpha = 0;
                _skipSkillPanel.GetComponent<CanvasGroup>().interactable = false;
                _skipSkillPanel.SetActive(false);

                return;
            }
        }

        // Destroy takes effect at the end of the frame, so removing children while enumerating the
        // transform does not disturb the loop.
        foreach (var skipskillicon in _skipSkillPanelRayout.transform)
        {
            Destroy(((Transform)skipskillicon).gameObject);
        }
        // While SubAnimatorFlg is on, a release icon with zero cost is added first, and its hover
        // shows the Satan soul release text.
        if (_charaData.SubAnimatorFlg)
        {
            SkipSkillIconManager.SkipSkillIconViewdata skipSkillIconViewdata = new SkipSkillIconManager.SkipSkillIconViewdata();
            skipSkillIconViewdata.sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageMiraFace;
            skipSkillIconViewdata.cost = 0;
            GameObject skipskillicon = Instantiate(_skipSkillIconPrefab);
            skipskillicon.GetComponent<SkipSkillIconManager>().Init(skipSkillIconViewdata);
            skipskillicon.transform.SetParent(_skipSkillPanelRayout.transform);
            skipskillicon.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f);


            string title = "";
            string effect = "";
            title = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL_MESSAGE.ToString());
            effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL_DESC.ToString());


            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDescription(skipskillicon, (_) => CreateSkipSkillDescription(title, effect, null), (_) => SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard());
        }
        if (_charaData.currentSkip == 0)
        {

            foreach (var ability in abilities)
            {
                GameObject skipskillicon = Instantiate(_skipSkillIconPrefab);
                SkipSkillIconManager.SkipSkillIconViewdata skipSkillIconViewdata = new SkipSkillIconManager.SkipSkillIconViewdata();
                skipSkillIconViewdata.sprite = ability.ICON_MAIN;
                skipSkillIconViewdata.cost = 0;
                switch (ability.eVALUTYPE)
                {
                    case EABILITYTYPE.SKIP_MY_PLAYER_CHARA:
                    case EABILITYTYPE.SKIP_MY_PLAYER_CHARA_STACK:
                    case EABILITYTYPE.SKIP_MY_PLAYER_CHARA_CHAIN:
                        // The cost shown is the character's Hp times the ability value as a
                        // percent. Hp 250 at 10 gives 25. RoundToInt rounds halves to even, so
                        // 12.5 gives 12.
                        skipSkillIconViewdata.cost = Mathf.RoundToInt((float)_charaData.Hp * (float)ability.VALUE / 100f);
                        break;
                }
                skipskillicon.GetComponent<SkipSkillIconManager>().Init(skipSkillIconViewdata);
                skipskillicon.transform.SetParent(_skipSkillPanelRayout.transform);
                skipskillicon.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f);


                string title = "";
                string effect = "";
                title = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ENHANCE_MAGICID.ToString());
                effect += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SKIP_MAGIC.ToString());
                MagicSlotData magicSlotData = new MagicSlotData();
                magicSlotData.EMAGICID = ability.ENHANCE_MAGICID;
                // The hover text is the skip message, a blank line, then the enhanced magic's
                // description. A bare slot carrying only the ID is used for it, and no target is
                // given.
                effect += Environment.NewLine + Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(ability.ENHANCE_MAGICID, magicSlotData, false, _charaData, null, true);


                SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDescription(skipskillicon, (_) => CreateSkipSkillDescription(title, effect, ability), (_) => SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard());
            }
        }
        _skipSkillPanel.SetActive(true);
    }


    /// <summary>
    /// Toggles a card. Taps are ignored while the cancel lock is on or when the card lacks MP. A
    /// locked slot or locked type shows its warning. A card already pushed is cancelled, and any
    /// other card is selected. The select effect plays after either change.
    /// </summary>
    public void TouchMagicCommand(MagicSlotData magicSlotData, bool ResumeFlg = false, SelectMagic selectMagic = null)
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips(0.75f);
        if (_flgCancelLock)
        {
            return;
        }
        GameObject gameObject = GetCommand(magicSlotData.cOMMANDID);
        if (gameObject.GetComponent<MagicCommandManager>().MpLack)
        {
            return;
        }
        // A type lock takes precedence: when both flags are set, the type lock message is shown.
        if (gameObject.GetComponent<MagicCommandManager>().DisableCmdFlg && !gameObject.GetComponent<MagicCommandManager>().DisableCmdTypeFlg)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CARD_LOCK_MSG), ETEXTTYPE.WARNING);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR);
            return;
        }
        else if (gameObject.GetComponent<MagicCommandManager>().DisableCmdTypeFlg)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CARD_TYPE_LOCK_MSG), ETEXTTYPE.WARNING);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR);
            return;
        }
        if (gameObject.GetComponent<MagicCommandManager>().ButtonPush == true)
        {
            CancelMagic(magicSlotData.cOMMANDID);
            gameObject.GetComponent<MagicCommandManager>().ButtonPush = false;
        }
        else
        {
            SelectMagicCommand(magicSlotData, ResumeFlg, selectMagic);
            gameObject.GetComponent<MagicCommandManager>().ButtonPush = true;
        }
        gameObject.GetComponent<MagicCommandManager>().SelectFX();
    }

    private void CharaChange(E_S_DIRECTION eDIRECTION, bool Description = false)
    {
        SingletonMonoBehaviour<BattleManager>.Ins.ActionCharaChange(eDIRECTION);
    }

    void OnDestroy()
    {
        // Disposes every hold-progress subscription made in SetButton and the reload setup, so the
        // streams stop calling into this destroyed panel.
        foreach (IDisposable sc in _subscriptions)
        {
            sc.Dispose();
        }
    }
    void OnDisable()
    {
        // Turns the character's action effect off whenever the panel is disabled, so it does not
        // stay on after the panel goes away. It requires _charaData to have been set by Init or
        // InitRash.
        SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_charaData.SEQ].GetComponent<AM.BattleActionManager>().PlayActionFX(false);
    }

    /// <summary>
    /// Sets up the Rash variant. It needs the same cached singletons as Init, but hides the action,
    /// reload and character change buttons and clears the deck count. BattleManager.RashDeckReload
    /// fills RashCards, which SetRashMagic turns into cards. A single tap then submits at once
    /// through RashSelectMagicCommand.
    /// </summary>
    public void InitRash(CharaData charadata, ABILITY.Ability ability)
    {
        _gameManager = SingletonMonoBehaviour<GameManager>.Ins;
        _magicMaster = SingletonMonoBehaviour<GameManager>.Ins.magicMaster;
        _charaData = charadata;
        _battleManager = SingletonMonoBehaviour<BattleManager>.Ins;
        _systemVariableMaster = _gameManager.systemVariableMaster;
        _screenBDUI = _gameManager.GetScreenBDUI();
        _commandVariable = _systemVariableMaster.ScreenBattle.BUICommandPrefab;
        _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        _uiActionButton.SetActive(false);
        _uiReloadButton.SetActive(false);
        _buttonCharaChange_R.gameObject.SetActive(false);
        _buttonCharaChange_L.gameObject.SetActive(false);
        _uiDeckCount.GetComponent<TextMeshProUGUI>().text = "";
        InitSPCommandButton();
        SetButton();
        InitPreMagic(COMMANDID.TOP);
        InitPreMagic(COMMANDID.RIGHT);
        InitPreMagic(COMMANDID.LEFT);
        InitPreMagic(COMMANDID.BOTTOM);
        SingletonMonoBehaviour<BattleManager>.Ins.RashDeckReload(RashCards, _charaData, ability.BURST_SKILL_PRM.RASH_ELEMENT);
        SetRashMagic(RashCards);
    }

    private void SetRashMagic(List<MagicSlotData> RashCards)
    {
        // cardseq is not advanced here, so every drawn Rash card starts its animation with no
        // stagger delay.
        int cardseq = 0;

        foreach (var magicSlotData in RashCards)
        {
            RashIconCreate(magicSlotData, cardseq);
        }
        UpdateMagicIcon();
    }
    /// <summary>
    /// Builds a card the same way as IconCreate, with these differences: no OriginalUID is copied,
    /// there is no empty-slot placeholder and no hover description, and the turn-start effect check
    /// always runs with turnfirst set.
    /// </summary>
    private void RashIconCreate(MagicSlotData magicSlotData, int cardseq = 0)
    {
        List<CharaData> charaDatas = GetTargetCharaDatas();

        CommandMagic commandMagic = new CommandMagic();
        commandMagic.CmdObj = Instantiate(MagicIconPrefab);
        Magic magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicSlotData.EMAGICID).CloneMagic(magicSlotData.ExMagic, magicSlotData.ex);
        commandMagic.CmdObj.transform.SetParent(gameObject.transform);
        commandMagic.cOMMANDID = magicSlotData.cOMMANDID;
        commandMagic.magic = magic;
        commandMagic.magicSlot = magicSlotData;
        _commandMagics.Add(commandMagic);
        _allcommandMagics.Add(commandMagic);

        SelectMagic commandCreate = new SelectMagic();
        commandCreate.cOMMANDID = magicSlotData.cOMMANDID;
        commandCreate.UID = magicSlotData.UID;
        commandCreate.magic = magic;
        commandCreate.magicSlotData = magicSlotData;
        commandCreate.CardObject = commandMagic.CmdObj;
        commandCreate.ElapsedTurn = magicSlotData.Turn;
        commandCreate.MpCost = magic.MPCOST;
        commandCreate.exMagic = magicSlotData.ExMagic;

        MagicCommandManager.MagicViewData magicViewData = new MagicCommandManager.MagicViewData();
        magicViewData.MagicPosition = magicSlotData.cOMMANDID;
        magicViewData.Cost = magic.MPCOST;
        magicViewData.Magic = magic; ;
        magicViewData.CurrentMaxMp = _charaData.currentMp;
        magicViewData.magicSlotData = magicSlotData;
        CalcDamageData calcDamageData = new CalcDamageData();
        calcDamageData.charaData = _charaData;
        calcDamageData.magicdata = magic;
        calcDamageData.exvalue = magicSlotData.Value;
        calcDamageData.Trun = commandCreate.ElapsedTurn;
        calcDamageData.MpCost = _charaData.currentMp;
        calcDamageData.exMagic = magicSlotData.ExMagic;
        calcDamageData.SelectNum = 0;
        calcDamageData.TotalSelectNum = 0;
        calcDamageData.TotalBlockValue = _charaData.blockPrm.BlockValue;
        calcDamageData.CmdFieldMagicDatas = commandCreate.cmdFieldMagicDatas;
        calcDamageData.TargetCharaData = GetTargetCharaData(charaDatas);
        magicViewData.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);
        magicViewData.SEQ = 0;
        _preMagicLiset.Find(pm => pm.cOMMANDID == magicSlotData.cOMMANDID).BattleValue = magicViewData.Value;


        commandMagic.CmdObj.GetComponent<MagicCommandManager>().Init(magicViewData);
        _uiMagicButton.Add(commandMagic);
        commandMagic.CmdObj.GetComponent<MagicCommandManager>().ChangeBattleView(false);
        StartCoroutine(CoAjustCommandPosMove(commandMagic.CmdObj, commandMagic.cOMMANDID, magicSlotData.AnimationFlg, cardseq));

        commandMagic.CmdObj.GetComponent<MagicCommandManager>().RegisterHoldAction(() => CreateMagicDescription(commandMagic));
        // Release goes to the Rash handler, which submits immediately instead of toggling.
        commandMagic.CmdObj.GetComponent<MagicCommandManager>().RegisterReleaseActionn(() => OnRashMagicCommand(magicSlotData));
        commandMagic.CmdObj.GetComponent<MagicCommandManager>().HoldSetting();

        // コマンドの作成時のFX
        PlayCommandCreateFx(commandCreate, commandCreate.CardObject, ECARD_FX_PLAY_TYPE.TURNSTART, true);
        _allCommands.Add(commandCreate);

        MpCostUpdate(commandCreate, magic, _charaData.currentMp);
    }

    private void OnRashMagicCommand(MagicSlotData magicSlot)
    {
        _screenBDUI.GetComponent<BDUIManager>().onCallCommonEventCall();
        Debug.Log("==> Call OnRashMagicCommand" + magicSlot.cOMMANDID);
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        TouchRashMagicCommand(magicSlot);
    }

    /// <summary>
    /// No lock, MP or disable checks run here. The card is selected and its select effect plays.
    /// </summary>
    private void TouchRashMagicCommand(MagicSlotData magicSlotData)
    {
        Debug.Log("==> Call TouchRashMagicCommand");

        GameObject command = GetCommand(magicSlotData.cOMMANDID);
        RashSelectMagicCommand(magicSlotData);
        command.GetComponent<MagicCommandManager>().SelectFX();
    }

    /// <summary>
    /// Builds the selection entry with the current or forced target, saves it, recomputes and
    /// submits through BursRashTouchAction in one step. _otherCommands is not rebuilt here, so
    /// after InitRash only the selected cards are recalculated.
    /// </summary>
    public void RashSelectMagicCommand(MagicSlotData magicSlotData)
    {
        Debug.Log("==> Call RashSelectMagicCommand");
        bool selfFlg = true;
        GameObject command = GetCommand(magicSlotData.cOMMANDID);
        SelectMagic selectMagic = new SelectMagic();
        selectMagic.cOMMANDID = magicSlotData.cOMMANDID;
        selectMagic.UID = magicSlotData.UID;
        selectMagic.magic = _commandMagics.Find(cm => cm.cOMMANDID == magicSlotData.cOMMANDID).magic;
        selectMagic.magicSlotData = magicSlotData;
        selectMagic.CardObject = command;
        selectMagic.ElapsedTurn = magicSlotData.Turn;
        selectMagic.exMagic = magicSlotData.ExMagic;
        Magic magic = selectMagic.magic;
        selectMagic.currentTarget = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CurrentTarget;
        selectMagic.CTEnemySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTEnemySEQ;
        selectMagic.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
        switch (magic.eFORCETARGET)
        {
            case EFORCETARGET.FORCEENEMYTARGET:
                selectMagic.currentTarget = ECHARATYPE.ENEMY;
                selectMagic.CTEnemySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTEnemySEQ;
                selectMagic.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
                break;
            case EFORCETARGET.FORCEPARTYTARGET:
                selectMagic.currentTarget = ECHARATYPE.PLAYER;
                selectMagic.CTEnemySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTEnemySEQ;
                selectMagic.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
                break;
            case EFORCETARGET.FORCESELFTARGET:
                selectMagic.currentTarget = ECHARATYPE.PLAYER;
                selectMagic.CTEnemySEQ = _charaData.SEQ;
                selectMagic.CTPartySEQ = _charaData.SEQ;
                break;
            default:
                break;
        }
        _selectMagics.Add(selectMagic);
        _saveData.tmpBattleData.resumeCommand.selectMagics.Clear();
        _saveData.tmpBattleData.resumeCommand.selectMagics.AddRange(_selectMagics);
        _saveData.tmpBattleData.resumeCommand.SEQ = _charaData.SEQ;
        TotalDamageCalc(_charaData, _selectMagics, _otherCommands, selfFlg);
        SingletonMonoBehaviour<BattleManager>.Ins.UpdateMessage(true, magicSlotData.cOMMANDID, _selectMagics);
        UpdateMagicIcon(true);
        SingletonMonoBehaviour<BattleManager>.Ins.BursRashTouchAction(_selectMagics, _charaData.SEQ);
    }

    private BurstSkillData GetBurstSkillData(CharaData charaData)
    {
        // Returns this character's saved burst entry, or null when the skill has never been used.
        return _saveData.tmpBattleData.BurstSkillDatas.Find(bs => bs.cHARAID == charaData.PlayerData.eCHARAID);
    }

    // チュートリアル用
    private CanvasGroup GetCanvasGroup(GameObject obj)
    {
        // Returns null when obj is null. Callers below set properties on the result directly, so
        // the objects they pass must exist.
        return obj?.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Sets interactable and raycast blocking together on the reload button, the action button and
    /// every real card, so a disabled control neither reacts nor catches taps.
    /// </summary>
    public void TutorialEnableAllCommand(bool Flg = false)
    {
        GetCanvasGroup(_uiReloadButton).interactable = Flg;
        GetCanvasGroup(_uiReloadButton).blocksRaycasts = Flg;
        GetCanvasGroup(_uiActionButton).interactable = Flg;
        GetCanvasGroup(_uiActionButton).blocksRaycasts = Flg;
        foreach (var command in _allCommands)
        {
            GetCanvasGroup(command.CardObject).interactable = Flg;
            GetCanvasGroup(command.CardObject).blocksRaycasts = Flg;
        }
    }

    public void TutorialEnableAllCommandCustomIndicator(bool Flg = false)
    {
        foreach (var command in _allCommands)
        {
            // Every real card must carry ButtonIndicatorControllerCustom, because GetComponent
            // returning null here would throw.
            command.CardObject.GetComponent<ButtonIndicatorControllerCustom>().enabled = Flg;
        }
    }

    public void LockCancelButton(bool flg)
    {
        // While set, TouchMagicCommand ignores every card tap. TouchAction sets it while the MP
        // confirmation dialog is open, and CoInteractable clears it.
        _flgCancelLock = flg;
    }

    /// <summary>
    /// Rebinds one card for a tutorial step. Hold does nothing, and release selects the card
    /// normally, locks every control, then runs the step's callback.
    /// </summary>
    public void SetTutorialCommand(COMMANDID cOMMANDID, Action action)
    {
        var commandMagic = _allcommandMagics.Find(cm => cm.cOMMANDID == cOMMANDID);
        commandMagic.CmdObj.GetComponent<MagicCommandManager>().enabled = true;
        commandMagic.CmdObj.GetComponent<MagicCommandManager>().RegisterHoldAction(() => DummyTouch());
        commandMagic.CmdObj.GetComponent<MagicCommandManager>().RegisterReleaseActionn(() => TouchMagicCommandTutoria(commandMagic.magicSlot, action));
        GetCanvasGroup(commandMagic.CmdObj).interactable = true;
        GetCanvasGroup(commandMagic.CmdObj).blocksRaycasts = true;
    }

    /// <summary>
    /// The reverse of SetTutorialCommand: holding shows the description, locks every control and
    /// runs the callback, while release does nothing.
    /// </summary>
    public void SetTutorialCommandHold(COMMANDID cOMMANDID, Action action)
    {
        var commandMagic = _allcommandMagics.Find(cm => cm.cOMMANDID == cOMMANDID);
        commandMagic.CmdObj.GetComponent<MagicCommandManager>().RegisterHoldAction(() => TouchMagicCommandHoldTutoria(commandMagic, action),TutorialSp:true);
        commandMagic.CmdObj.GetComponent<MagicCommandManager>().RegisterReleaseActionn(() => DummyTouch());
        GetCanvasGroup(commandMagic.CmdObj).interactable = true;
        GetCanvasGroup(commandMagic.CmdObj).blocksRaycasts = true;
    }

    private void DummyTouch()
    {
        Debug.Log("==> Call DummyTouch");
    }

    private void TouchMagicCommandHoldTutoria(CommandMagic commandMagic, Action action)
    {
        Debug.Log("==> Call TutorialTouchMagicCommand");
        CreateMagicDescription(commandMagic);
        TutorialEnableAllCommand(false);
        action();
    }

    private void TouchMagicCommandTutoria(MagicSlotData magicSlot, Action action)
    {
        Debug.Log("==> Call TutorialTouchMagicCommand");
        OnMagicCommand(magicSlot);
        TutorialEnableAllCommand(false);
        action();
    }

    /// <summary>
    /// Leaves only the action button usable and routes its tap through the tutorial callback before
    /// the normal TouchAction.
    /// </summary>
    public void SetTutorialAction(Action action)
    {
        Debug.Log("==> Call SetTutorialAction");
        TutorialEnableAllCommand(false);
        GetCanvasGroup(_uiActionButton).interactable = true;
        GetCanvasGroup(_uiActionButton).blocksRaycasts = true;
        _uiActionButton.GetComponent<Button>().RemoveAllAndAddListener(() => TouchActionTutoria(action));
    }

    public void TouchActionTutoria(Action action)
    {
        Debug.Log("==> Call TouchActionTutoria");
        // The callback runs before the turn is submitted, so the tutorial can react first.
        action();
        TouchAction();
    }

    /// <summary>
    /// Leaves only the reload button usable. A tap runs the callback and then the normal reload
    /// checks, which may still refuse.
    /// </summary>
    public void SetTutorialReload(Action action)
    {
        Debug.Log("==> Call SetTutorialAction");
        TutorialEnableAllCommand(false);
        GetCanvasGroup(_uiReloadButton).interactable = true;
        GetCanvasGroup(_uiReloadButton).blocksRaycasts = true;
        _uiReloadButton.GetComponent<Button>().RemoveAllAndAddListener(() => TouchReloadTurorial(action));
    }

    public void TouchReloadTurorial(Action action)
    {
        Debug.Log("==> Call TouchActionTurorial");
        action();
        TouchReload();
    }

    /// <summary>
    /// Chooses which creation effect PlayCommandCreateFx plays: TURNSTART when cards are built,
    /// CARD_SELECTTED after a selection change.
    /// </summary>
    private enum ECARD_FX_PLAY_TYPE
    {
        TURNSTART,
        CARD_SELECTTED,
    }
}
