/*
 * Shows one character's spells as a sorted list of reusable command buttons and drives the detail
 * view for the spell the player touches. Init fills a fixed pool of command objects from view
 * data, and each button's select listener routes to TouchMagic. TouchMagic fills the name, the MP
 * cost icons and a description board, then records the selection in the Selected properties. The
 * star, filter and glow methods act on that selection or on the active buttons. SetStarEvent,
 * TouchSetStar and TouchRemoveStar write the starred spell into the current book cover of the
 * player data, so TouchMagic must run first to set SelectedMagicCommand.
 */
using System;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using CHAR;
using MAGIC;
using DIFF;
using CALBETEC.UI;

public class MagicListManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _cehck_fude_Right = null;
    [SerializeField]
    private GameObject _textTitleRight = null;
    [SerializeField]
    private GameObject _cehck_fude_left = null;
    [SerializeField]
    private GameObject _textTitleLeft = null;
    [SerializeField]
    private GameObject _magicCommandPrefab;
    [SerializeField]
    private GameObject _magicListPanel;
    [SerializeField]
    private GameObject _textName;
    [SerializeField]
    private GameObject _textDescription;
    [SerializeField]
    private GameObject _currentMPLayout;
    [SerializeField]
    private GameObject _magicIconPrefab;
    [SerializeField] private Image _progressImage;
    [SerializeField] private ButtonIndicatorHoldController _buttonLanternAbility_C;

    private List<GameObject> _currentMpIcons = new List<GameObject>();
    [SerializeField]
    private List<GameObject> _currentMagicCommand = new List<GameObject>();
    private CharaData _charaData;
    private GameManager _gameManager;
    private MagicMaster _magicMaster;
    private UtilityManager _utilityManager;
    private GameObject _parentOBJ = null;
    private COMDATA.EBOOKPOS _magicLitsPos = COMDATA.EBOOKPOS.NONE;
    private bool _charaSelect = false;
    private COMDATA.ESCREEN _parentEscreen;
    private GameObject _parentScreenObj = null;



    /// <summary>
    /// Removes any EventTrigger already on the object before adding a new one with the click
    /// listener, so that one trigger carries the handler.
    /// </summary>
    private void AddEventListenerOnButton(GameObject game, Action<PointerEventData> action)
    {
        if (game.GetComponent<EventTrigger>() != null)
        {
            Destroy(game.GetComponent<EventTrigger>());
        }
        game.AddComponent<EventTrigger>().AddPointerClickListener(action);
    }
    /// <summary>
    /// Public entry that Init and ResetFlexReturn wire to each button's select event; it only logs
    /// and forwards to TouchMagic.
    /// </summary>
    public void onTouchMagic(GameObject obj, MagicCommandManager.MagicViewData mv)
    {
        Debug.Log("==> Call onTouchMagic");
        this.TouchMagic(obj, mv);
    }

    /// <summary>
    /// Set only by TouchMagic. Null or -1 until the first touch, and the star methods return early
    /// while SelectedMagicCommand is null.
    /// </summary>
    public GameObject SelectedMagicCommand { get; private set; }
    public MagicSlotData SelectMagicSlotData { get; private set; }
    public Magic SelectedMagic { get; private set; }
    /// <summary>
    /// -1 means no spell has been touched yet.
    /// </summary>
    public int SelectMagicUID { get; private set; } = -1;
    /// <summary>
    /// Needs a scene object named "GameManager" with both GameManager and UtilityManager
    /// components, or these lookups throw. The book position is reset to NONE before any list is
    /// shown.
    /// </summary>
    private void Awake()
    {
        this._gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        this._utilityManager = GameObject.Find("GameManager").GetComponent<UtilityManager>();
        this._utilityManager.BookPos = COMDATA.EBOOKPOS.NONE;
        this._magicMaster = this._gameManager.magicMaster;
    }

    /// <summary>
    /// Shows the title on one page side and hides the other side. If both flags are true, the left
    /// branch runs last and wins. If neither is true, nothing changes.
    /// </summary>
    public void InitTextLabel(string text, bool LeftLable = false, bool RightLable = false)
    {
        if (RightLable)
        {
            this._cehck_fude_left.SetActive(false);
            this._textTitleLeft.SetActive(false);
            this._cehck_fude_Right.SetActive(true);
            this._textTitleRight.SetActive(true);
            this._textTitleRight.GetComponent<TextMeshProUGUI>().text = text;
        }
        if (LeftLable)
        {
            this._cehck_fude_Right.SetActive(false);
            this._textTitleRight.SetActive(false);
            this._cehck_fude_left.SetActive(true);
            this._textTitleLeft.SetActive(true);
            this._textTitleLeft.GetComponent<TextMeshProUGUI>().text = text;
        }
    }

    /// <summary>
    /// Returns only the pool entries that are currently active, in pool order. After Init, that is
    /// the sorted display order.
    /// </summary>
    public List<GameObject> GetIcons()
    {
        var res = new List<GameObject>();
        foreach (var v in this._currentMagicCommand)
        {
            if (v.activeSelf)
            {
                res.Add(v);
            }
        }
        return res;
    }

    /// <summary>
    /// Clears the book position and stores the context that TouchMagic, SetStarEvent and
    /// GlowCommand read later. It then binds the sorted view data onto the existing pool one item
    /// per slot. Slots beyond the data count stay hidden. Data items beyond the pool size get no
    /// button, because only pooled objects are reused and none are created.
    /// </summary>
    public void Init(List<MagicCommandManager.MagicViewData> viewDatas, CharaData charaData, GameObject parentobj = null, COMDATA.EBOOKPOS eBOOKPOS = COMDATA.EBOOKPOS.NONE, bool charaselect = false, COMDATA.ESCREEN parentEscreen = COMDATA.ESCREEN.TITLE, GameObject parentScreenObj = null,bool noRaritySort = false)
    {
        

        this._utilityManager.BookPos = COMDATA.EBOOKPOS.NONE;

        this._charaData = charaData;
        this._parentOBJ = parentobj;
        this._magicLitsPos = eBOOKPOS;
        this._charaSelect = charaselect;

        this._parentEscreen = parentEscreen;
        this._parentScreenObj = parentScreenObj;

        var viewDatas2 = viewDatas
                        .OrderBy(v => v.Magic.TYPE)    // まずはタイプで分けて
                        .ThenBy(v => v.Magic.SEQ)       // 次にSEQごとに
                        .ThenBy(v => v.Magic.RARITY);   // 次にレアリティ順に
        // With noRaritySort, the order is by TYPE and then SEQ only, and ties keep their input
        // order because OrderBy is stable. For example, two cards with the same TYPE and SEQ but
        // rarities RARE and COMMON appear in the order they arrived.
        if (noRaritySort)
        {
            viewDatas2 = viewDatas
                        .OrderBy(v => v.Magic.TYPE)    // まずはタイプで分けて
                        .ThenBy(v => v.Magic.SEQ);       // 次にSEQごとに
        }


        // カレントのアイコンを全部OFFにする
        foreach (var v in this._currentMagicCommand)
        {
            v.SetActive(false);
        }

        // i tracks the slot index alongside the sorted sequence, so the third view data item goes
        // to pool entry 2.
        var i = 0;
        viewDatas2.ForEach(vd =>
        {

            GameObject mc;
            if (this._currentMagicCommand.Count > i)
            {
                mc = this._currentMagicCommand[i];

                mc.SetActive(true);

                // Resets the reused command before loading the new data, so state from an earlier
                // Init does not carry over.
                mc.GetComponent<MagicCommandManager>().Reset();
                mc.GetComponent<MagicCommandManager>().Init(vd);
                // A pointer click selects the Button, and that selection fires the CustomButton
                // select listener below. Touch and keyboard or pad navigation therefore reach
                // onTouchMagic by the same route.
                UtilityManager.Ins.AddEventListenerOnPointer(mc, (PointerEventData pd) => {
                    mc.GetComponent<Button>().Select();
                });
                mc.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => {
                    onTouchMagic(mc, vd);
                });

                // On the bookshelf, only the command whose UID matches the current book cover UID
                // gets a star. On every other screen, stars are turned off.
                if (parentEscreen == COMDATA.ESCREEN.BOOKSHELF)
                {
                    if (vd.UID == charaData.PlayerData.currentLacryma.bookCover.UID)
                    {
                        mc.GetComponent<MagicCommandManager>().InitStar(true);
                    }
                }
                else
                {
                    mc.GetComponent<MagicCommandManager>().InitStar(false);
                }

            }

            i++;
        });
    }

    /// <summary>
    /// Same result as GetIcons: the active subset of the pool.
    /// </summary>
    public List<GameObject> GetMagicComandList()
    {
        var res = new List<GameObject>();
        foreach (var v in _currentMagicCommand)
        {
            if (v.activeSelf)
            {
                res.Add(v);
            }
        }
        return res;
    }

    /// <summary>
    /// Rewires every pool entry, inactive ones included. Each entry's select listener is rebuilt
    /// from the view data already stored on its MagicCommandManager, and the icon is re-enabled.
    /// This undoes the disabling done by UpdateEnhance and UpdateSingulaIcon.
    /// </summary>
    public void ResetFlexReturn()
    {
        foreach (var mc in this._currentMagicCommand)
        {
            mc.GetComponent<Button>().RemoveListener();
            mc.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => {
                onTouchMagic(mc, mc.GetComponent<MagicCommandManager>().ViewData);
            });
            mc.GetComponent<MagicCommandManager>().SetMagicIconEnable();
        }
    }

    private Button GetButton(GameObject obj)
    {
        return obj.GetComponent<Button>();
    }

    /// <summary>
    /// Does nothing for a list on the right page. SELECTMAGIC also does nothing. REST with
    /// character select only updates the rest screen shortcuts. The other REST case and the default
    /// case hand the current book cover IDs and the two star callbacks to the selected command.
    /// Those cases need SelectedMagicCommand to be non-null.
    /// </summary>
    public void SetStarEvent()
    {
        if (this._magicLitsPos == COMDATA.EBOOKPOS.RIGHT)
        {
            return;
        }
        switch (this._parentEscreen)
        {
            case COMDATA.ESCREEN.SELECTMAGIC:
                break;
            case COMDATA.ESCREEN.REST:
                if (_charaSelect)
                {
                    this._parentScreenObj.GetComponent<RestManager>().SetShortCut(false, false);
                }
                else
                {
                    this._parentScreenObj.GetComponent<RestManager>().SetShortCut(false, true);
                    this.SelectedMagicCommand.GetComponent<MagicCommandManager>().SetStarChange(this._charaData.PlayerData.currentLacryma.bookCover.eMAGICIDs, this.TouchSetStar, this.TouchRemoveStar);
                }

                break;
            default:
                this.SelectedMagicCommand.GetComponent<MagicCommandManager>().SetStarChange(this._charaData.PlayerData.currentLacryma.bookCover.eMAGICIDs, this.TouchSetStar, this.TouchRemoveStar);
                break;
        }
    }
    /// <summary>
    /// Turns the star off on every pool entry, including hidden ones, except when the list is on
    /// the right page.
    /// </summary>
    public void ClearStar()
    {
        if (this._magicLitsPos == COMDATA.EBOOKPOS.RIGHT)
        {
            return;
        }
        _currentMagicCommand.ForEach(mc =>
        {
            mc.GetComponent<MagicCommandManager>().SetStar(false);
        });
    }
    /// <summary>
    /// Makes the selected command the only starred one: all stars are cleared first, then this one
    /// is set. The book cover takes this command's UID, its ID list is emptied, the command's
    /// MagicCommandManager component is disabled, and the commit sound plays.
    /// </summary>
    public void TouchSetStar()
    {
        if (this.SelectedMagicCommand == null)
        {
            return;
        }
        this.ClearStar();
        this.SelectedMagicCommand.GetComponent<MagicCommandManager>().SetStar(true);
        this._charaData.PlayerData.currentLacryma.bookCover.eMAGICIDs.Clear();
        this._charaData.PlayerData.currentLacryma.bookCover.eMAGICIDs = new List<EMAGICID>();
        this._charaData.PlayerData.currentLacryma.bookCover.UID = this.SelectedMagicCommand.GetComponent<MagicCommandManager>().ViewData.UID;
        this.SelectedMagicCommand.GetComponent<MagicCommandManager>().enabled = false;
        AudioManager.Ins.PlaySE(AUDIO.ESE.ABILITY_COMMIT_STAR);
    }

    /// <summary>
    /// Unstars the selected command and sets the book cover UID to -1, the same no-selection value
    /// SelectMagicUID starts with. SetStarEvent then runs again so the star callbacks are rebound
    /// for the next choice.
    /// </summary>
    public void TouchRemoveStar()
    {
        if (this.SelectedMagicCommand == null)
        {
            return;
        }
        this.SelectedMagicCommand.GetComponent<MagicCommandManager>().SetStar(false);
        this._charaData.PlayerData.currentLacryma.bookCover.eMAGICIDs.Clear();
        this._charaData.PlayerData.currentLacryma.bookCover.UID = -1;
        this.SelectedMagicCommand.GetComponent<MagicCommandManager>().enabled = false;
        AudioManager.Ins.PlaySE(AUDIO.ESE.ABILITY_COMMIT_STAR);
        this.SetStarEvent();
    }
    /// <summary>
    /// Shows the level-up view on an active command only when its next level ID is non-zero and
    /// that ID exists in the magic master. A next ID that is not in the master shows nothing.
    /// </summary>
    public void UpdateFx()
    {
        _currentMagicCommand.ForEach(mi =>
        {
            if (mi.activeSelf)
            {
                var NEXTID = mi.GetComponent<MagicCommandManager>().CurrentMagic.eNEXTLVID;
                if (NEXTID != 0 && _magicMaster.MAGICs.Find(mg => mg.ID == NEXTID) != null)
                {
                    mi.GetComponent<MagicCommandManager>().SetLvUpView();
                }
            }
        });
    }

    /// <summary>
    /// Disables every active command whose spell ID differs from the given one, so only matching
    /// cards stay usable. It never re-enables anything; ResetFlexReturn does that.
    /// </summary>
    public void UpdateEnhance(EMAGICID eMAGICID)
    {
        _currentMagicCommand.ForEach(mi =>
        {

            if (mi.activeSelf)
            {
                if (mi.GetComponent<MagicCommandManager>().ViewData.Magic.ID != eMAGICID)
                {
                    mi.GetComponent<MagicCommandManager>().SetMagicIconDisable();
                }
            }
        });
    }

    /// <summary>
    /// Runs up to three filters on each active command, and any filter that fails disables the
    /// icon. The filters are: the spell is marked NOT_ENHANCE, the singular check fails, or the sub
    /// mode's rarity or card type does not match. For example, in RARITY mode with RARE, a COMMON
    /// card is disabled even if the singular check passes. No filter re-enables an icon.
    /// </summary>
    public void UpdateSingulaIcon(List<Singular> singulars, MAGICSELECT.ESELECTMAGICMODE_SUB eSELECTMAGICMODE_SUB = MAGICSELECT.ESELECTMAGICMODE_SUB.NONE, ERARITY eRARITY = ERARITY.COMMON, EMAGICTYPE eMAGICTYPE = EMAGICTYPE.NONE)
    {
        foreach (var cm in this._currentMagicCommand)
        {
            if (cm.activeSelf)
            {
                if (cm.GetComponent<MagicCommandManager>().ViewData.Magic.NOT_ENHANCE)
                {
                    cm.GetComponent<MagicCommandManager>().SetMagicIconDisable();
                }
                if (!UtilityManager.Ins.CheckSelectSingular(singulars, cm.GetComponent<MagicCommandManager>().CurrentMagic))
                {
                    cm.GetComponent<MagicCommandManager>().SetMagicIconDisable();
                }
                switch (eSELECTMAGICMODE_SUB)
                {
                    case MAGICSELECT.ESELECTMAGICMODE_SUB.RARITY:
                        if (cm.GetComponent<MagicCommandManager>().CurrentMagic.RARITY != eRARITY)
                        {
                            cm.GetComponent<MagicCommandManager>().SetMagicIconDisable();
                        }
                        break;
                    case MAGICSELECT.ESELECTMAGICMODE_SUB.CARDTYPE:
                        if (cm.GetComponent<MagicCommandManager>().CurrentMagic.TYPE != eMAGICTYPE)
                        {
                            cm.GetComponent<MagicCommandManager>().SetMagicIconDisable();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Strips every click listener from each command's star button, hidden ones included.
    /// SetStarEvent binds them again.
    /// </summary>
    public void ClearShortCutEvent()
    {
        this._currentMagicCommand.ForEach(mb =>
        {
            mb.GetComponent<MagicCommandManager>().GetSetStarButton().onClick.RemoveAllListeners();
        });
    }

    /// <summary>
    /// Flips the book to the side opposite this list's position; NONE does not move it. Then fills
    /// the name and MP cost icons and builds the description board. The selection properties are
    /// recorded before the view data's own TouchEvent runs, so that callback sees the new
    /// selection.
    /// </summary>
    private void TouchMagic(GameObject obj, MagicCommandManager.MagicViewData vd)
    {
        switch (this._magicLitsPos)
        {
            case COMDATA.EBOOKPOS.LEFT:
                UtilityManager.Ins.MoveBookPosition(this._parentOBJ, COMDATA.EBOOKPOS.RIGHT);
                break;
            case COMDATA.EBOOKPOS.RIGHT:
                UtilityManager.Ins.MoveBookPosition(this._parentOBJ, COMDATA.EBOOKPOS.LEFT);
                break;
            default:
                break;
        }

        this._textName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, vd.Magic.ID.ToString());
        this.CreMPCoStIcon(ref this._currentMpIcons, this._currentMPLayout, vd.Magic);

        var dboardViewdata = new DBOARD.DescriptionBoardViewData();
        dboardViewdata.Type = COMDATA.EBOARD.MAGIC;
        // The grade shown is the slot's Count. The maximum grade depends on the spell, the
        // character and whether the slot is an EX card.
        dboardViewdata.grade = vd.magicSlotData.Count;


        dboardViewdata.maxGrade = UtilityManager.Ins.MaxGrade(vd.Magic.ID, this._charaData, vd.magicSlotData.ex);
        if (vd.magicSlotData.ExMagic.eSINGULAR != ESINGULAR.NONE)
        {
            dboardViewdata.en = true;
        }
        // EX slots wrap the localized spell name in the EX card format string; other slots use the
        // plain name.
        if (vd.magicSlotData != null && vd.magicSlotData.ex)
        {
            var sc = new StringConv();
            sc.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
            sc.VALUE = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, vd.Magic.ID.ToString());
            dboardViewdata.Name = UtilityManager.Ins.StringFormattingConv(sc,false);
        }
        else
        {
            dboardViewdata.Name = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, vd.Magic.ID.ToString());
        }
        dboardViewdata.Desc = "";
        string descTmp = "";
        // && binds tighter than ||, so this test is (a character other than 0 or CH_Other) OR (a
        // non-zero element). Inside it, a non-element attack card whose main kind is ATTACK gets
        // the character-only text, and any element card gets the element description. A character
        // card that fits neither case keeps an empty description.
        if (vd.Magic.eCHARAID != 0 && vd.Magic.eCHARAID != ECHARAID.CH_Other || vd.Magic.ELEMENT != 0)
        {
            if (vd.Magic.ELEMENT == 0 && vd.Magic.TYPE == EMAGICTYPE.ATTACK && vd.Magic.MAIN_MAGICKIND == EMAGICKIND.ATTACK)
            {
                var sc = new StringConv();
                sc.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_CHARACTER_ONLY_NONE.ToString());
                sc.CHARA_NAME = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, vd.Magic.eCHARAID.ToString());
                descTmp = UtilityManager.Ins.StringFormattingConv(sc, false);
            }
            else if (vd.Magic.ELEMENT != 0)
            {
                descTmp = UtilityManager.Ins.ElementDiscription(vd.Magic);
            }
        }

        // These two spells always use the element description, replacing whatever the checks above
        // produced.
        switch (vd.Magic.ID)
        {
            case EMAGICID.MG_FEINT:
            case EMAGICID.MG_OFFENSIVE:
                descTmp = UtilityManager.Ins.ElementDiscription(vd.Magic);
                break;
            default:
                break;
        }

        dboardViewdata.Desc = descTmp;

        // The localized effect text is split in two. The part matched by GetStringRegex, with each
        // * turned into a line break, feeds the sub effect. The part from GetStringRegexMain
        // becomes the main effect.
        var effectName = UtilityManager.Ins.GetMagicDiscription(vd.Magic.ID, vd.magicSlotData, charaData: this._charaData);
        var task = UtilityManager.Ins.GetStringRegex(effectName).Replace("*", Environment.NewLine);
        effectName = UtilityManager.Ins.GetStringRegexMain(effectName);
        dboardViewdata.Effect = effectName;
        dboardViewdata.Effect_sub =  UtilityManager.Ins.MakeDescriptionSub(task, vd.Magic.MAGICKINDs, vd.magicSlotData.ExMagic.eSINGULAR, vd.Magic );
        // The auto drop note is appended on its own line, with a line break added only when sub
        // text already exists, so an empty sub effect gets no leading blank line.
        if (vd.Magic.AUTO_DROP)
        {
            if (dboardViewdata.Effect_sub != "")
            {
                dboardViewdata.Effect_sub += Environment.NewLine;
            }
            dboardViewdata.Effect_sub += UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AUTO_DROP_DESC_DESC.ToString());
        }
        dboardViewdata.EffectColor = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;

        dboardViewdata.Episode = "";

        // The board goes to the left or right slot to match this list's side. A list at NONE shows
        // no board.
        switch (this._magicLitsPos)
        {
            case COMDATA.EBOOKPOS.LEFT:
                this._utilityManager.SetDescriptionBoard(dboardViewdata, this.gameObject, GameManager.Ins.systemVariableMaster.Utility.BOARD_LEFT);
                break;
            case COMDATA.EBOOKPOS.RIGHT:
                this._utilityManager.SetDescriptionBoard(dboardViewdata, this.gameObject, GameManager.Ins.systemVariableMaster.Utility.BOARD_RIGHT);
                break;
            default:
                break;
        }

        this.SelectedMagicCommand = obj;
        this.SelectedMagic = vd.Magic;
        this.SelectMagicSlotData= vd.magicSlotData;
        this.SelectMagicUID = vd.UID;
        Debug.Log("SelectMagicUID" + this.SelectMagicUID.ToString());


        if (vd.TouchEvent != null)
        {
            vd.TouchEvent.Invoke();
        }
    }



    /// <summary>
    /// Destroys the previous cost icons and creates one icon per MP cost under the layout object.
    /// For example, a cost of 3 gives three icons; a cost of 0 or less leaves the layout empty.
    /// Unity destroys the objects at the end of the frame, but the list is cleared at once.
    /// </summary>
    private void CreMPCoStIcon(ref List<GameObject> icons, GameObject pearent, Magic magic)
    {
        icons.ForEach(rm =>
        {
            Destroy(rm);
        });
        icons.Clear();
        for (var i = 0; i < magic.MPCOST; i++)
        {
            var icon = Instantiate(this._magicIconPrefab);
            icon.transform.SetParent(pearent.transform);
            icons.Add(icon);
        }
        
    }

    /// <summary>
    /// Refreshes the rest screen's magic list first, so _parentScreenObj must carry a RestManager.
    /// Then it lights each active command that the ability affects. The grow sound plays at most
    /// once per call, however many cards glow.
    /// </summary>
    public void GlowCommand(ABILITY.Ability abi)
    {
        var se = false;
        this._parentScreenObj.GetComponent<RestManager>().SetMagicList();
        this._currentMagicCommand.ForEach(cm =>
        {
            if (cm.activeSelf)
            {
                var glow = false;
                Magic mg = cm.GetComponent<MagicCommandManager>().CurrentMagic;
                switch (abi.eVALUTYPE)
                {
                    case ABILITY.EABILITYTYPE.ATTACK:
                        // Attack abilities light attack-type cards with main kind ATTACK that
                        // commit at least one ATK status.
                        if (mg.MAIN_MAGICKIND == EMAGICKIND.ATTACK && mg.TYPE == EMAGICTYPE.ATTACK)
                        {
                            if (mg.STATUSCOMMITs.Count(sc => sc.STATUS == ESPSTATUS.ATK) > 0)
                            {
                                glow = true;
                            }
                        }
                        break;
                    case ABILITY.EABILITYTYPE.DEFENSE:
                        // Defense abilities light defense-type BLOCK cards that commit at least
                        // one DEF status.
                        if (mg.MAIN_MAGICKIND == EMAGICKIND.BLOCK && mg.TYPE == EMAGICTYPE.DEFFENSE)
                        {
                            if (mg.STATUSCOMMITs.Count(sc => sc.STATUS == ESPSTATUS.DEF) > 0)
                            {
                                glow = true;
                            }
                        }
                        break;
                    case ABILITY.EABILITYTYPE.HEAL:
                        // Heal abilities light support cards that commit at least one LUC status.
                        if (mg.TYPE == EMAGICTYPE.SUPPORT)
                        {
                            if (mg.STATUSCOMMITs.Count(sc => sc.STATUS == ESPSTATUS.LUC) > 0)
                            {
                                glow = true;
                            }
                        }
                        break;
                    case ABILITY.EABILITYTYPE.MP:
                        // MP abilities light only cards whose power is calculated from the MP
                        // value.
                        if (mg.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
                        {
                            glow = true;
                        }
                        break;
                    case ABILITY.EABILITYTYPE.MAGIC_ENHANCE:
                        if (mg.ID == abi.ENHANCE_MAGICID)
                        {
                            glow = true;
                        }
                        break;
                    case ABILITY.EABILITYTYPE.MAGIC_ENHANCE_COST:
                        // Cost abilities light ATTACK, DAMAGE or BLOCK cards that cost more than 0
                        // MP, so free cards are not lit.
                        switch (mg.MAIN_MAGICKIND)
                        {
                            case EMAGICKIND.ATTACK:
                            case EMAGICKIND.DAMAGE:
                            case EMAGICKIND.BLOCK:
                                if (mg.MPCOST > 0)
                                {
                                    glow = true;
                                }
                                break;
                        }
                        break;
                    case ABILITY.EABILITYTYPE.ATTACK_NO_ELEMENT:
                        if (mg.ELEMENT == 0 && mg.MAIN_MAGICKIND == EMAGICKIND.ATTACK && mg.TYPE == EMAGICTYPE.ATTACK)
                        {
                            glow = true;
                        }
                        break;
                    case ABILITY.EABILITYTYPE.BUFF_TURN:
                        // Buff turn abilities light cards that have any BUFF, SELF_BUFF or
                        // SELF_BUFF_ALL sub kind. Debuff turn abilities, below, need a DEBUFF sub
                        // kind.
                        if (mg.MAGICKINDs.Count(mk => mk.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BUFF || mk.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.SELF_BUFF || mk.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.SELF_BUFF_ALL) > 0)
                        {
                            glow = true;
                        }
                        break;
                    case ABILITY.EABILITYTYPE.DEBUFF_TURN:
                        if (mg.MAGICKINDs.Count(mk => mk.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.DEBUFF ) > 0)
                        {
                            glow = true;
                        }
                        break;
                    // HP abilities and any type not listed leave every card unlit.
                    case ABILITY.EABILITYTYPE.HP:
                    default:
                        break;
                }

                if (glow)
                {
                    cm.GetComponent<MagicCommandManager>().ShowGlow();
                    if (!se)
                    {
                        AudioManager.Ins.PlaySE(AUDIO.ESE.MAGIC_GROW, false, 0);
                        se = true;
                    }
                }

            }
        });
    }
}
