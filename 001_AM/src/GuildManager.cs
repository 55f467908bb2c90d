/*
 * Runs the guild hub menu: it decides whether a pending guild story scene must play first, and
 * otherwise builds and shows the menu. Init first adds any characters unlocked by clear flags. It
 * then scans the story list and plays at most one qualifying cut scene, closing the guild screen.
 * If none qualifies, GuildOpen shows the unlocked buttons, wires them, posts notices, updates save
 * data and autosaves. Each menu entry opens a sub-screen through a SubScreenInitialize(true) /
 * SubScreenInitialize(false) pair: the first call hides and locks the menu, and the sub-screen's
 * EndEvent makes the second call, which restores the menu and the previous selection.
 */
using AUDIO;
using CUT;
using COMDATA;
using CHAR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using MAGIC;
using GUILD;
using QUEST;
using AMULET;
using SSEQ;
using ACH;
using INFO;
using TUT;
using CALBETEC.UI;
using System.Linq;
using CALBETEC;
using TMPro;
using UniRx;
using Com.LuisPedroFonseca.ProCamera2D;

public class GuildManager : MonoBehaviour
{
    /// <summary>
    /// Starts false and is set by Update once the solo button becomes interactable; nothing shown
    /// sets it back to false. The UniRx stream at the end of GuildOpen reads it to choose the first
    /// selection.
    /// </summary>
    bool _canvasInteractable;

    [SerializeField] GameObject _rankTextName = default;
    [SerializeField] GameObject _guildNameBoardTextName = default;
    [SerializeField] GameObject _guildNameBoard = default;
    [SerializeField] GameObject _menuPanel = default;

    [SerializeField] GameObject _dungeon = default;
    [SerializeField] GameObject _dungeonTextName = default;
    [SerializeField] GameObject _dungeonEn = default;
    [SerializeField] GameObject _dungeonEnTextName = default;
    [SerializeField] GameObject _bookshelf = default;
    [SerializeField] GameObject _bookshelfTextName = default;
    [SerializeField] GameObject _Log = default;
    [SerializeField] GameObject _LogTextName = default;

    [SerializeField] GameObject _rankReward = default;
    [SerializeField] GameObject _rankRewardTextName = default;
    [SerializeField] GameObject _guildSelect = default;
    [SerializeField] GameObject _textGuildSelect = default;

    [SerializeField] GameObject _achivement = default;
    [SerializeField] GameObject _achivementTextName = default;
    [SerializeField] GameObject _amulet = default;    
    [SerializeField] GameObject _amuletTextName = default;
    [SerializeField] GameObject _character = default;
    [SerializeField] GameObject _characterTextName = default;

    [SerializeField] GameObject _buttonSave = default;
    [SerializeField] GameObject _textSave = default;
    [SerializeField] GameObject _buttonLoad = default;
    [SerializeField] GameObject _textLoad = default;

    [SerializeField] GameObject _buttonSolo = default;
    [SerializeField] GameObject _buttonMulti = default;
    [SerializeField] GameObject _buttonSoloEn = default;

    [SerializeField] GameObject _buttonLibrary = default;
    [SerializeField] GameObject _textGuildLibrary = default;

    [SerializeField] GameObject _buttonTutorial = default;
    [SerializeField] GameObject _textTutorial = default;
    [SerializeField] GameObject _buttonHelp = default;
    [SerializeField] GameObject _textHelp = default;

    [SerializeField] GameObject _debug = default;

    [SerializeField] GameObject _DummyButtonShoutCutHelp = default;

    [SerializeField] GameObject _menuContent = default;

    private TimerManager _timerManager;
    private SaveData _saveData;
    private Guild _guild;
    private GameObject _mainCameraObject;
    private GameObject _uiCameraObject;
    private GameManager _gameManager;
    private UtilityManager _utilityManager;
    private SYS.SystemVariableMaster _systemVariableMaster;
    private GuildMaster _guildMaster;
    private Button _prevSelectedMenu;
    /// <summary>
    /// The object that was selected when a sub-screen opened, restored when it closes; when null,
    /// the solo button is selected instead.
    /// </summary>
    private GameObject _prevSelectedObj;

    /// <summary>
    /// Polls only until the flag turns true; after that, each frame skips the IsInteractable call.
    /// </summary>
    private void Update()
    {
        if (!_canvasInteractable)
        {
            _canvasInteractable = UtilityManager.Ins.IsInteractable(_buttonSolo.transform);
        }
    }

    /// <summary>
    /// Caches shared references from the GameManager singleton; Init and GuildOpen read these
    /// fields, so Awake must have run before Init is called.
    /// </summary>
    private void Awake()
    {
        _guildMaster = GameManager.Ins.guildMaster;
        _saveData = GameManager.Ins.GetSaveData();
        _systemVariableMaster = GameManager.Ins.systemVariableMaster;
        _mainCameraObject = GameManager.Ins.mainCameraObject;
        _uiCameraObject = GameManager.Ins.uiCameraObject;
    }

    /// <summary>
    /// Entry point for showing the guild. It adds unlocked characters, then walks the story master
    /// in list order looking for the first guild story whose conditions hold; that story is played
    /// and the method returns early, so GuildOpen runs only when no story qualifies.
    /// </summary>
    public void Init()
    {
        AddChara();

        GameManager.Ins.ClearPoolScreen();

        foreach (StorySeq ss in GameManager.Ins.storySeqMaster.STORYSEQS)
        {
            if (ss.eADDRES == EADDRES.Guild)
            {
                // A story is a candidate when its cut has not been cleared yet; TUTORIAL_END_02
                // stays a candidate even after it has been cleared, so its conditions are
                // re-checked on every visit.
                if (ss.eCUTID == ECUTID.TUTORIAL_END_02 || _saveData.archiverecord.eCLREARCUTIDs.FindIndex(ec => ec == ss.eCUTID) == -1)
                {
                    // Starts true; any failed condition sets it false, and later conditions cannot
                    // set it back. A story with a null condition list qualifies with no checks.
                    bool flg = true;

                    if (ss.CONDITIONs != null)
                    {
                        foreach (StoryCondition condition in ss.CONDITIONs)
                        {
                            switch (condition.eCONDITION)
                            {
                                // Passes only if the referenced cut appears in the cleared list at
                                // least once.
                                case ECONDITION_TYPE.CUTID:
                                    if (_saveData.archiverecord.eCLREARCUTIDs.Count(ec => ec == condition.eCUTID) == 0)
                                    {
                                        flg = false;
                                    }
                                    break;
                                // Every playable character needs at least one memory lacryma; with
                                // no playable characters the loop never runs and the condition
                                // passes.
                                case ECONDITION_TYPE.ALLBOOK:
                                    foreach (CharaData cd in _saveData.PlayableCharacters)
                                    {
                                        if (cd.PlayerData.memoryLacrymas.Count == 0)
                                        {
                                            flg = false;
                                        }
                                    }
                                    break;
                                // With CH_None any clear record of the quest counts; otherwise the
                                // record must be for that quest and that character together.
                                case ECONDITION_TYPE.QUEST:
                                    //QUESTID
                                    if (condition.eCHARAID == CHAR.ECHARAID.CH_None)
                                    {
                                        if (_saveData.archiverecord.clearInfoDatas.Count(cq => cq.eQUESTID == condition.eQUEST) == 0)
                                        {
                                            flg = false;
                                        }
                                    }
                                    else
                                    {
                                        if (_saveData.archiverecord.clearInfoDatas.Count(cq => cq.eQUESTID == condition.eQUEST && cq.eCHARAID == condition.eCHARAID) == 0)
                                        {
                                            flg = false;
                                        }
                                    }
                                    break;
                            }
                        }
                    }

                    if (flg)
                    {
                        CutSceneManager_in cutSceneManager_In = new CutSceneManager_in();
                        cutSceneManager_In.eCUTID1 = ss.eCUTID;
                        cutSceneManager_In.eADDRES = EADDRES.Guild;

                        UnityEvent ev = new UnityEvent();

                        // Only stories with OpenGuildScreenFlg reopen the guild when the scene
                        // ends; for the rest, EndEvent is an empty event.
                        if (ss.OpenGuildScreenFlg)
                        {
                            ev.AddListener(() =>
                            {
                                GameManager.Ins.OpenGuildScrean();
                            });
                        }

                        cutSceneManager_In.EndEvent = ev;

                        GameManager.Ins.OpenCutScene(cutSceneManager_In);
                        // Every qualifying story except TUTORIAL_LOSE is written to the archive as
                        // a STORY_RECODE entry.
                        if (ss.ID != ESTORYID.TUTORIAL_LOSE)
                        {
                            UpdateArchiveRecordData_in updateArchiveRecordData_In = new UpdateArchiveRecordData_in();
                            updateArchiveRecordData_In.eCONDITION = ECONDITION.STORY_RECODE;
                            updateArchiveRecordData_In.sTORYID = ss.ID;
                            _saveData.archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_In);
                        }
                        // The guild screen closes right after the cut scene opens, and the return
                        // skips GuildOpen, so the menu is not built on this call.
                        GameManager.Ins.CloseGuildScreen();

                        return;
                    }
                }
            }
        }

        //ギルド画面オープン
        GuildOpen();
    }
    void GuildOpen()
    {
        // The solo dungeon button is always shown and is always the first navigation entry.
        _buttons.Add(_buttonSolo.GetComponent<Button>());

        // Each optional button is gated on a clear cut ID taken from the system variable master:
        // if the cut is not cleared, the button is hidden and left out of navigation. Hiding the
        // EN dungeon button also sets the grid cells to 215x40.
        if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(at => at == _systemVariableMaster.ScreenGuild.DUNGEON_EN) == -1)
        {
            _buttonSoloEn.SetActive(false);
            _menuContent.GetComponent<GridLayoutGroup>().cellSize = new Vector2(215, 40);
        }
        else
        {
            _buttons.Add(_buttonSoloEn.GetComponent<Button>());
        }

        if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(at => at == _systemVariableMaster.ScreenGuild.GUILD_MULTI) == -1)
        {
            _buttonMulti.SetActive(false);
        }
        else
        {
            _buttons.Add(_buttonMulti.GetComponent<Button>());
        }

        if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(at => at == _systemVariableMaster.ScreenGuild.CHARA_INFO) == -1)
        {
            _character.SetActive(false);
        }
        else
        {
            _buttons.Add(_character.GetComponent<Button>());
        }

        if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(at => at == _systemVariableMaster.ScreenGuild.AMULET_INFO) == -1)
        {
            _amulet.SetActive(false);
        }
        else
        {
            _buttons.Add(_amulet.GetComponent<Button>());
        }

        // Rank reward, achievement and library are always shown and always in navigation, in this
        // order.
        _buttons.Add(_rankReward.GetComponent<Button>());
        _buttons.Add(_achivement.GetComponent<Button>());
        _buttons.Add(_buttonLibrary.GetComponent<Button>());

        // The log button is gated on the fixed CLEAR_FLG_M00 cut rather than on a master value.
        if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(at => at == ECUTID.CLEAR_FLG_M00) == -1)
        {
            _Log.SetActive(false);
        }
        else
        {
            _buttons.Add(_Log.GetComponent<Button>());
        }

        _buttons.Add(_buttonHelp.GetComponent<Button>());
        _buttons.Add(_buttonTutorial.GetComponent<Button>());

        if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(at => at == _systemVariableMaster.ScreenGuild.GUILD_SELECT) == -1)
        {
            _guildSelect.SetActive(false);
        }
        else
        {
            _buttons.Add(_guildSelect.GetComponent<Button>());
        }

        // The current guild is chosen by the save's EGUILDADDR; the lines below read
        // _guild.GUILDCUTs and _guild.ID without a null check.
        _guild = _guildMaster.Guilds.Find(gu => gu.ID == _saveData.EGUILDADDR);
        _guildNameBoardTextName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_GUILD_UNDER);

        TextInit();
        CameraInit();
        CutSceneManager_in cutSceneManager_In = new CutSceneManager_in();

        // Picks the backdrop scene: the GUILDCUT with the largest CLEARCUT not above the highest
        // cleared cut. The comparison uses the numeric enum values. Max throws if the cleared list
        // is empty.
        var maxCUT = _saveData.archiverecord.eCLREARCUTIDs.Max();
        // Example: CLEARCUTs 10, 20, 30 with maxCUT 25 gives i = 2 when the loop breaks at 30. The
        // decrement makes i = 1, so the scene of the entry with CLEARCUT 20 plays.
        var guild_cut = new List<GuildCut>(_guild.GUILDCUTs.OrderBy(a => (int)a.CLEARCUT));
        int i = 0;
        foreach (var art in guild_cut)
        {
            if (art.CLEARCUT > maxCUT)
            {
                break;
            }
            i++;
        }

        // When not even the first entry is reached, i stays 0 and the first entry is used, so
        // GUILDCUTs needs at least one item.
        if (i != 0)
        {
            i--;
        }
        cutSceneManager_In.eCUTID1 = guild_cut[i].PLAYCUT;


        cutSceneManager_In.eADDRES = EADDRES.Guild;
        cutSceneManager_In.GUILDCUT_FLG = true;

        GameManager.Ins.OpenGuildCutScene(cutSceneManager_In);

        ///////////////////////////////
        ///ボタン追加
        ///////////////////////////////

        _rankReward.GetComponent<Button>().RemoveAllAndAddListener(OpenRankBonus);
        _guildSelect.GetComponent<Button>().RemoveAllAndAddListener(OpenGuildSelect);
        _character.GetComponent<Button>().RemoveAllAndAddListener(OpenCharaInfo);
        _amulet.GetComponent<Button>().RemoveAllAndAddListener(OpenAmuletInfo);
        _achivement.GetComponent<Button>().RemoveAllAndAddListener(OpenArchive);
        
        CharaSelectManager_in charaSelectManager_In = new CharaSelectManager_in();
        charaSelectManager_In.eQUESTTYPE = EQUESTTYPE.SOLO;
        charaSelectManager_In.eGUILDID = _guild.ID;

        // Both dungeon buttons open character select as a solo quest for this guild. The EN
        // button's input differs only by Spflg = true. Each input object is created once here and
        // captured, so every click reuses the same instance.
        _buttonSolo.GetComponent<Button>().RemoveAllAndAddListener(() => OpenCharaSelect(charaSelectManager_In));

        CharaSelectManager_in charaSelectManager_In_m = new CharaSelectManager_in();
        charaSelectManager_In_m.eQUESTTYPE = EQUESTTYPE.SOLO;
        charaSelectManager_In_m.eGUILDID = _guild.ID;
        charaSelectManager_In_m.Spflg = true;

        _buttonSoloEn.GetComponent<Button>().RemoveAllAndAddListener(() => OpenCharaSelect(charaSelectManager_In_m));

        _Log.GetComponent<Button>().RemoveAllAndAddListener(OpenLogScreen);
        _buttonLibrary.GetComponent<Button>().RemoveAllAndAddListener(OpenLibraryScreen);
        _buttonHelp.GetComponent<Button>().RemoveAllAndAddListener(() => OpenHelp(TUTORIALID.TR_NONE));
        _buttonTutorial.GetComponent<Button>().RemoveAllAndAddListener(() => OpenTutorial());

        // Pointer events on each button call TouchEnter, which selects that button. This keeps
        // pointer hover and pad/keyboard selection on the same button.
        UtilityManager.Ins.AddEventListenerOnPointer(_rankReward, _ => { TouchEnter(_rankReward.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_guildSelect, _ => { TouchEnter(_guildSelect.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_character, _ => { TouchEnter(_character.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_amulet, _ => { TouchEnter(_amulet.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_achivement, _ => { TouchEnter(_achivement.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_Log, _ => { TouchEnter(_Log.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_buttonSolo, _ => { TouchEnter(_buttonSolo.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_buttonSoloEn, _ => { TouchEnter(_buttonSoloEn.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_buttonMulti, _ => { TouchEnter(_buttonMulti.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_buttonLibrary, _ => { TouchEnter(_buttonLibrary.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_buttonHelp, _ => { TouchEnter(_buttonHelp.GetComponent<Button>()); });
        UtilityManager.Ins.AddEventListenerOnPointer(_buttonTutorial, _ => { TouchEnter(_buttonTutorial.GetComponent<Button>()); });

        SetText();
        
        // Built after all visibility checks, so hidden buttons are never navigation targets.
        CALBETEC.SelectableUtility.SetVerticalNavigation(_buttons);

        // Resets global state for the guild: auto-save is no longer stopped, tutorial skip is
        // cleared, the shortcut UI switches to the guild set, and the option button is forced on.
        GameManager.Ins.SwitchAutoSaveStop(false);
        GameManager.Ins.TutorialSkipFlg = false;
        ShortCutUIManager.Ins.SetScreen(ESCREEN.GUILD);
        OptionButtonManager.Ins.ForceSwitchOptionButton(true);
        GameManager.Ins.SwithcDepth(false);
        GameManager.Ins.GetSaveData().archiverecord.CheckAchieve();


        // May open the information sub-screen, which locks the menu until it is closed.
        CheckInfomation();


        SaveData saveData = GameManager.Ins.GetSaveData();
        // Amulet slots grow with rank: 2 becomes 3 at rank 30, and 3 becomes 4 at rank 65. Both
        // checks run in sequence, so a rank 70 save with 2 slots reaches 4 in one call. Other slot
        // counts are left as they are.
        if (saveData.Rank >= 30 && saveData.AmuletSlot == 2)
        {
            saveData.AmuletSlot = 3;
        }
        if (saveData.Rank >= 65 && saveData.AmuletSlot == 3)
        {
            saveData.AmuletSlot = 4;
        }

        // Marks the player as back in the guild before the autosave below, so the saved file
        // resumes here and not in a dungeon.
        saveData.DungeonFlg = false;

        saveData.eRESUME_TYPE = ERESUME_TYPE.GUILD;

        // Removes the lost amulet from the acquired list and clears LostID, so the removal happens
        // only once per loss.
        if (saveData.LostID != AMULET.EAMULETID.AM_NONE)
        {
            //再入手回避
            saveData.AcquiredAmulets.RemoveAll(a => a == saveData.LostID);
            saveData.LostID = AMULET.EAMULETID.AM_NONE;
        }

        // Autosaves after all save-data changes above, including notices and quest lists added by
        // CheckInfomation.
        GameManager.Ins.AutoSave(true, false, false, false);

        // Samples the flag every frame. DistinctUntilChanged, Where and Take(1) let the subscriber
        // run once, on the first true value, and then complete. AddTo(this) ties the subscription
        // to this component's lifetime.
        Observable.EveryUpdate()
            .Select(_ =>
            {
                return _canvasInteractable;
            })
            .DistinctUntilChanged()
            .Where(isInteractable =>
            {
                return isInteractable;
            })
            .Take(1)
            .Subscribe(_ =>
            {
                AudioManager.Ins.SetCancelSE(ESE.SELECT);

                // The initial selection waits for the canvas to become interactable, because
                // selecting before then would happen while the menu is still locked.
                TouchEnter(GetButton(_buttonSolo));

                return;
            })
            .AddTo(this);
    }

    /// <summary>
    /// Each of three clear flags unlocks one character together with its starting amulet.
    /// CreateChara skips characters already owned, so these checks can run on every Init.
    /// </summary>
    private void AddChara()
    {
        if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_DEN00))
        {
            CreateChara(ECHARAID.CH_Mirajane, AMULET.EAMULETID.AM_MJ_00);
        }

        if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_GEN00))
        {
            CreateChara(ECHARAID.CH_Laxus, AMULET.EAMULETID.AM_LX_00);
        }

        if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_MEN00))
        {
            CreateChara(ECHARAID.CH_Gildarts, AMULET.EAMULETID.AM_GI_00);
        }
    }

    /// <summary>
    /// Adds the character from the chara master only if no playable character has that ID yet. It
    /// places the character at DF_CENTER with sequence 0 and queues an ADD_CHARA notice. It also
    /// grants the amulet and queues an ADD_AMULET notice unless the amulet is AM_NONE. Those
    /// notices are shown later by CheckInfomation.
    /// </summary>
    private void CreateChara(ECHARAID id, EAMULETID eAMULETID)
    {
        CharaData charaData = new CharaData();

        Chara chara = GameManager.Ins.charaMaster.Charas.Find(ch => ch.ID == id);

        if (_saveData.PlayableCharacters.FindIndex(pc => pc.PlayerData.eCHARAID == id) == -1)
        {
            PlayerData playerData = new PlayerData();
            playerData.PlayerDataInit(chara);

            charaData.InitPlayerStatus(playerData, EPOS.DF_CENTER, 0);
            _saveData.PlayableCharacters.Add(charaData);
            _saveData.AddInfomation(EINFO_TYPE.ADD_CHARA, chara.ID);

            if (eAMULETID != AMULET.EAMULETID.AM_NONE)
            {
                _saveData.SetAmulet(eAMULETID);
                _saveData.AddInfomation(EINFO_TYPE.ADD_AMULET, ECHARAID.CH_None, eAMULETID);
            }
        }
    }

    /// <summary>
    /// Returns null when obj is null; otherwise returns the Button component.
    /// </summary>
    private Button GetButton(GameObject obj)
    {
        return obj?.GetComponent<Button>();
    }

    /// <summary>
    /// Fills the button labels from the localized INPUT table. The character button uses the
    /// SYSTEM_BOOKSHELF key and the achievement button uses the SYSTEM_QUEST key.
    /// </summary>
    private void SetText()
    {
        _dungeonTextName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DUNGEON);
        _dungeonEnTextName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON);
        _LogTextName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MENU_LOG);
        _characterTextName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOKSHELF);
        _amuletTextName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET);
        _rankRewardTextName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RANKBONUS);
        _achivementTextName.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_QUEST);
        _textGuildLibrary.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LIBRARY);
        _textTutorial.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TUTORIAL);
        _textHelp.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_HELP);
    }

    private TextMeshProUGUI GetTextMeshProUGUI(GameObject obj)
    {
        return obj?.GetComponent<TextMeshProUGUI>();
    }

    /// <summary>情報チェック</summary>
    private void CheckInfomation()
    {
        //クエスト情報
        CheckQuestInfomation();

        //難易度情報
        CheckDifficultyInfomation();

        //情報
        if (0 < _saveData.infomationDatas.Count)
        {
            // Quest and difficulty checks run first because they may queue more notices. Notices
            // queued earlier by CreateChara are also shown here in the same screen.
            OpenInfomation();
        }
    }

    /// <summary>難易度情報チェック</summary>
    private void CheckDifficultyInfomation()
    {
        //解禁済み
        if (_saveData.releasFeature.DifficultyFlg)
        {
            Debug.Log($"難易度機能解放済み");
            return;
        }

        //解禁場面
        ECUTID eCUTID = GameManager.Ins.systemVariableMaster.ScreenCharaSelect.DifficultyReleasID;
        // Once the release cut is cleared, one ADD_DIFFICULTY notice is queued and DifficultyFlg
        // is set, so later calls leave at the early return and the notice appears only once.
        if (UtilityManager.Ins.IsCLEARCUT(eCUTID))
        {
            //解禁の性
            _saveData.AddInfomation(EINFO_TYPE.ADD_DIFFICULTY, ECHARAID.CH_None, EAMULETID.AM_NONE, EQUESTID.QS_NONE, EGUILDID.GL_NONE, EMAGICID.NONE);
            _saveData.releasFeature.DifficultyFlg = true;
        }
    }

    /// <summary>
    /// Finds _guild again by its own ID, then gathers its solo and multi quests and asks
    /// UtilityManager which are currently selected.
    /// </summary>
    private void CheckQuestInfomation()
    {
        _guild = _guildMaster.Guilds.Find(gi => gi.ID == _guild.ID);
        List<EQUESTID> EQUESTIDs = new List<EQUESTID>();
        _guild.SOLOQUEST.ForEach(sq => EQUESTIDs.Add(sq));
        _guild.MULTIQUEST.ForEach(mq => EQUESTIDs.Add(mq));

        List<EQUESTID> SelectedQuest = UtilityManager.Ins.GetSelectedQuest(EQUESTIDs, _saveData);

        // Compares only the counts. Example: saved [A, B] and selected [A, B, C] give NewQuest
        // [C]. A same-size list with different contents is treated as unchanged and is not saved.
        if (SelectedQuest.Count != _saveData.eQUESTIDs.Count)
        {
            List<EQUESTID> NewQuest = new List<EQUESTID>();
            foreach (EQUESTID q in SelectedQuest)
            {
                if (_saveData.eQUESTIDs.FindIndex(qd => qd == q) == -1)
                {
                    NewQuest.Add(q);
                }
            }

            foreach (var q in NewQuest)
            {
                // NOINFOID never produces a notice. Each listed quest needs its own unlock cut to
                // be cleared, and quests not in the switch never produce one.
                if (q != GameManager.Ins.systemVariableMaster.ScreenGuild.NOINFOID)
                {
                    switch (q)
                    {
                        case QUEST.EQUESTID.QS_GATE:
                            if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_G00))
                            {
                                _saveData.AddInfomation(EINFO_TYPE.ADD_QUEST, ECHARAID.CH_None, EAMULETID.AM_NONE, q, EGUILDID.GL_NONE, EMAGICID.NONE);
                            }
                            break;

                        case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
                            if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CHAPTER_4_1))
                            {
                                _saveData.AddInfomation(EINFO_TYPE.ADD_QUEST, ECHARAID.CH_None, EAMULETID.AM_NONE, q, EGUILDID.GL_NONE, EMAGICID.NONE);
                            }
                            break;
                        case QUEST.EQUESTID.QS_ABYSS:
                            if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_A00))
                            {
                                _saveData.AddInfomation(EINFO_TYPE.ADD_QUEST, ECHARAID.CH_None, EAMULETID.AM_NONE, q, EGUILDID.GL_NONE, EMAGICID.NONE);
                            }
                            break;

                        case QUEST.EQUESTID.QS_BOSSRUSH:
                            if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_B00))
                            {
                                _saveData.AddInfomation(EINFO_TYPE.ADD_QUEST, ECHARAID.CH_None, EAMULETID.AM_NONE, q, EGUILDID.GL_NONE, EMAGICID.NONE);
                            }
                            break;

                        case QUEST.EQUESTID.QS_GATE_EN:
                            if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_GEN00))
                            {
                                _saveData.AddInfomation(EINFO_TYPE.ADD_QUEST, ECHARAID.CH_None, EAMULETID.AM_NONE, q, EGUILDID.GL_NONE, EMAGICID.NONE);
                            }
                            break;

                        case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                            if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_MEN00))
                            {
                                _saveData.AddInfomation(EINFO_TYPE.ADD_QUEST, ECHARAID.CH_None, EAMULETID.AM_NONE, q, EGUILDID.GL_NONE, EMAGICID.NONE);
                            }
                            break;
                    }
                }
            }

            // The saved list is replaced even when some new quest got no notice because its cut
            // was not cleared. That quest is then no longer new, so it is not reported on a later
            // visit.
            _saveData.eQUESTIDs = SelectedQuest;
        }
    }

    /// <summary>
    /// Selects the given button in the event system; used both for pointer hover and for the
    /// initial selection.
    /// </summary>
    public void TouchEnter(Button button)
    {
        button.Select();
    }

    void TextInit()
    {
    }

    /// <summary>
    /// All sub-screen openers follow the same order: lock the menu, build the input, register an
    /// EndEvent that unlocks it, play OK, then open the screen.
    /// </summary>
    void OpenLibraryScreen()
    {
        SubScreenInitialize(true);
        LIB.LibraryManager_in libraryManager_In = new LIB.LibraryManager_in();
        libraryManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenLibraryScreen(libraryManager_In);
    }

    void OpenLogScreen()
    {
        SubScreenInitialize(true);
        LOG.LogManager_in logManager_In = new LOG.LogManager_in();
        logManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenLogfScreen(logManager_In);
    }

    /// <summary>
    /// Opens the save screen in SAVE mode without locking the menu and without registering an
    /// EndEvent.
    /// </summary>
    void OpenSaveScreen()
    {
        SAVELOAD.SaveLoadManager_in saveLoadManager_In = new SAVELOAD.SaveLoadManager_in();
        saveLoadManager_In.eSAVELOAD = ESAVELOAD.SAVE;

        AudioManager.Ins.PlaySE(ESE.SELECT);

        GameManager.Ins.OpenSaveLoadScreen(saveLoadManager_In);
    }

    /// <summary>
    /// Unlike the other screens, this one tears down the cut scene and guild screens. Its EndEvent
    /// reopens the guild through GameManager, which leads back through a full Init.
    /// </summary>
    void OpenLoadScreen()
    {
        SAVELOAD.SaveLoadManager_in saveLoadManager_In = new SAVELOAD.SaveLoadManager_in();
        saveLoadManager_In.eSAVELOAD = ESAVELOAD.LOAD;

        UnityEvent ev = new UnityEvent();
        ev.AddListener(() =>
        {
            GameManager.Ins.OpenGuildScrean();
        });

        saveLoadManager_In.EndEvent = ev;

        AudioManager.Ins.PlaySE(ESE.SELECT);

        GameManager.Ins.OpenSaveLoadScreen(saveLoadManager_In);
        GameManager.Ins.CloseCutScreen();
        GameManager.Ins.CloseGuildScreen();
    }

    /// <summary>
    /// The visible menu buttons in display order. SubScreenInitialize clears and rebuilds their
    /// navigation from this list.
    /// </summary>
    private List<Button> _buttons = new List<Button>();

    /// <summary>
    /// Passing true moves the pointer away and clears shortcuts. It also turns off input and
    /// raycasts on this canvas and the menu panel, hides the panel, saves the current selection and
    /// clears button navigation so pad input cannot reach the hidden menu. Passing false reverses
    /// each step and restores the selection. Calls are expected to alternate true and false.
    /// </summary>
    public void SubScreenInitialize(bool flg)
    {
        if (flg)
        {
            UtilityManager.Ins.AwayPointer();
            ShortCutUIManager.Ins.ClearShortCut();
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
            gameObject.GetComponent<CanvasGroup>().interactable = false;
            _menuPanel.GetComponent<CanvasGroup>().interactable = false;
            _menuPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
            _menuPanel.GetComponent<CanvasGroup>().alpha = 0;
            // Captured before navigation is cleared, so closing the sub-screen returns focus to
            // the button that opened it.
            _prevSelectedObj = EventSystem.current.currentSelectedGameObject;
            SelectableUtility.SetCleanNavigation(_buttons);

            _guildNameBoard.SetActive(false);
        }
        else
        {
            ShortCutUIManager.Ins.ClearShortCut();
            SelectableUtility.SetVerticalNavigation(_buttons);

            _guildNameBoard.SetActive(true);
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
            gameObject.GetComponent<CanvasGroup>().interactable = true;
            _menuPanel.GetComponent<CanvasGroup>().interactable = true;
            _menuPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
            _menuPanel.GetComponent<CanvasGroup>().alpha = 1;

            if (_prevSelectedObj != null)
            {
                _prevSelectedObj.GetComponent<Button>().Select();
            }
            else
            {
                _buttonSolo.GetComponent<Button>().Select();
            }
        }
    }

    /// <summary>
    /// Opens the rank bonus screen; its EndEvent unlocks the menu again.
    /// </summary>
    void OpenRankBonus()
    {
        SubScreenInitialize(true);
        RankBonusManager_In rankBonusManager_In = new RankBonusManager_In();
        rankBonusManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenRankBonusScreen(rankBonusManager_In);
    }

    void OpenGuildSelect()
    {
        SubScreenInitialize(true);
        SelectGuildManager_In selectGuildManager_In = new SelectGuildManager_In();
        selectGuildManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenSelectGuildScreen(selectGuildManager_In);
    }

    void OpenCharaInfo()
    {
        SubScreenInitialize(true);
        CHARAINFO.CharaInfoManager_in charaInfoManager_In = new CHARAINFO.CharaInfoManager_in();
        charaInfoManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenCharaInfoScreen(charaInfoManager_In);
    }

    void OpenAmuletInfo()
    {
        SubScreenInitialize(true);
        AMULET.AmuletInfoManager_In amuletInfoManager_In = new AMULET.AmuletInfoManager_In();
        amuletInfoManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenAmuletInfoScreen(amuletInfoManager_In);
    }

    void OpenArchive()
    {
        SubScreenInitialize(true);
        ACH.AchieveManager_in achieveManager_In = new AchieveManager_in();
        achieveManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenAchieveScreen(achieveManager_In);
    }

    /// <summary>
    /// The input passed here is the object captured at button wiring, so each click adds one more
    /// listener to the same EndEvent before the screen opens.
    /// </summary>
    void OpenCharaSelect(CharaSelectManager_in charaSelectManager_In)
    {
        SubScreenInitialize(true);
        charaSelectManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenCharaSelectScreen(charaSelectManager_In);
    }

    /// <summary>
    /// Opens the pending notices. EndEvent is created here, and its first listener unlocks the
    /// menu.
    /// </summary>
    void OpenInfomation()
    {
        SubScreenInitialize(true);

        InfomationManager_In infomationManager_In = new InfomationManager_In();
        infomationManager_In.EndEvent = new UnityEvent();
        infomationManager_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        //チュートリアル追加
        if (UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_M00) && !UtilityManager.Ins.IsGotTutorial(TUTORIALID.TR_QUEST_030))
        {
            infomationManager_In.EndEvent.AddListener(() =>
            {
                CheckTutorial(TUTORIALID.TR_QUEST_030);
            });
        }

        AudioManager.Ins.PlaySE(ESE.OK);

        GameManager.Ins.OpenInfomationScreen(infomationManager_In);
    }

    /// <summary>
    /// Hides the whole guild object instead of using SubScreenInitialize, then opens the clear data
    /// screen.
    /// </summary>
    public void TouchGuildNaviClearData()
    {
        gameObject.SetActive(false);

        GameManager.Ins.OpenClearDataScreen();
    }

    /// <summary>
    /// Restores each entry of charaDatas to the stats of its current lacryma (HP, MP, Atk, Def,
    /// Spd, Luc) and clears its death flag.
    /// </summary>
    public void DungeonBack()
    {

        //戻す
        _saveData.charaDatas.ForEach(cd =>
        {
            cd.currentHp = cd.PlayerData.currentLacryma.Hp;
            cd.currentMp = cd.PlayerData.currentLacryma.Mp;
            cd.Atk = cd.PlayerData.currentLacryma.Atk;
            cd.Def = cd.PlayerData.currentLacryma.Def;
            cd.Spd = cd.PlayerData.currentLacryma.Spd;
            cd.Luc = cd.PlayerData.currentLacryma.Luc;
            cd.DeathFlg = false;
        });
    }

    public void TouchGuildNaviCharaData()
    {
    }

    /// <summary>
    /// Disables the ProCamera2D zoom-to-fit and ProCamera2D components on both cameras. It sets
    /// each camera's orthographic size from its guild value in the system variable master.
    /// </summary>
    public void CameraInit()
    {
        //カメラオブジェクト設定
        _mainCameraObject.GetComponent<ProCamera2DZoomToFitTargets>().enabled = false;
        //OrthographicSize初期設定
        _mainCameraObject.GetComponent<Camera>().orthographicSize = _systemVariableMaster.MainCameraPrm.GuildCameraSize;
        _mainCameraObject.GetComponent<ProCamera2D>().enabled = false;

        _uiCameraObject.GetComponent<ProCamera2DZoomToFitTargets>().enabled = false;
        //OrthographicSize初期設定                                  
        _uiCameraObject.GetComponent<Camera>().orthographicSize = _systemVariableMaster.UICameraPrm.GuildCameraSize;
        _uiCameraObject.GetComponent<ProCamera2D>().enabled = false;
    }

    /// <summary>
    /// Records the tutorial as obtained before showing it and then autosaves. Any later call for
    /// the same ID returns at the first check.
    /// </summary>
    private void CheckTutorial(TUTORIALID tUTORIALID)
    {
        if (UtilityManager.Ins.IsGotTutorial(tUTORIALID))
        {
            return;
        }
        else
        {
            List<TUTORIALID> tUTORIALIDs = new List<TUTORIALID>();
            tUTORIALIDs.Add(tUTORIALID);
            UtilityManager.Ins.AddTutorial(tUTORIALIDs);
            OpenHelp(tUTORIALID);
            GameManager.Ins.AutoSave(true, false, false, false);
        }
    }

    /// <summary>
    /// Registers TR_QUEST_009, 010 and 011 together but opens only the 009 page; unlike
    /// CheckTutorial it does not autosave.
    /// </summary>
    private void CheckTutorial_Difficulty()
    {
        if (UtilityManager.Ins.IsGotTutorial(TUTORIALID.TR_QUEST_009))
        {
            return;
        }
        else
        {
            List<TUTORIALID> tUTORIALIDs = new List<TUTORIALID>();
            tUTORIALIDs.Add(TUTORIALID.TR_QUEST_009);
            tUTORIALIDs.Add(TUTORIALID.TR_QUEST_010);
            tUTORIALIDs.Add(TUTORIALID.TR_QUEST_011);
            UtilityManager.Ins.AddTutorial(tUTORIALIDs);
            OpenHelp(TUTORIALID.TR_QUEST_009);
        }
    }

    /// <summary>
    /// Asks for confirmation with a two-part localized message. The menu is locked before the
    /// dialog opens. "No" unlocks it, and "yes" starts the tutorial, which closes the guild screen
    /// instead of unlocking it.
    /// </summary>
    private void OpenTutorial()
    {
        AudioManager.Ins.PlaySE(ESE.OK, false);

        UnityEvent yes = new UnityEvent();
        UnityEvent no = new UnityEvent();

        yes.AddListener(() =>
        {
            PlayTutorial();
        });

        no.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        SubScreenInitialize(true);

        string m = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TUTORIAL_PLAY);
        m += Environment.NewLine;
        m += UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TUTORIAL_DONTBACK);

        UtilityManager.Ins.AddEventListenerOnDialog(m, yes, false, null, no);
    }

    /// <summary>
    /// Starts the tutorial scene TUTORIAL_OK with an empty EndEvent. It resets the CH_Natsu
    /// character's lacryma to its starting state, then closes the guild screen.
    /// </summary>
    private void PlayTutorial()
    {
        GameManager.Ins.CloseCutScreen();
        AudioManager.Ins.PlaySE(ESE.OK, false);

        CutSceneManager_in cutSceneManager_In = new CutSceneManager_in();
        cutSceneManager_In.eCUTID1 = ECUTID.TUTORIAL_OK;
        cutSceneManager_In.eADDRES = EADDRES.Guild;

        UnityEvent ev = new UnityEvent();

        cutSceneManager_In.EndEvent = ev;

        InitCurrentLacrima(_saveData.PlayableCharacters.Find(p => p.PlayerData.eCHARAID == ECHARAID.CH_Natsu));

        GameManager.Ins.OpenCutScene(cutSceneManager_In);
        GameManager.Ins.CloseGuildScreen();
    }

    /// <summary>
    /// Replaces the current lacryma with a new one and re-initializes player data from the chara
    /// master. It also sets the amulets to AM_000_01 only and rebuilds the ability matrix.
    /// </summary>
    private void InitCurrentLacrima(CharaData charaData)
    {
        List<AMULET.EAMULETID> eAMULETIDs = new List<AMULET.EAMULETID>();
        eAMULETIDs.Add(AMULET.EAMULETID.AM_000_01);

        var charaID = charaData.PlayerData.eCHARAID;
        charaData.PlayerData.currentLacryma = new MemoryLacryma();
        charaData.PlayerData.PlayerDataInit(GameManager.Ins.charaMaster.Charas.Find(ch => ch.ID == charaID));
        charaData.PlayerData.EAMULETIDs.Clear();
        charaData.PlayerData.EAMULETIDs.AddRange(eAMULETIDs);
        charaData.PlayerData.MakeAbilityMatrix(GameManager.Ins.charaMaster.Charas.Find(c => c.ID == charaData.PlayerData.eCHARAID));

        // Takes the first ability in the master's list for this character whose LV is 0. If none
        // has LV 0, aid stays AB_NONE and no ability is set.
        ABILITY.EABILITID aid = ABILITY.EABILITID.AB_NONE;
        foreach (ABILITY.EABILITID id in GameManager.Ins.charaMaster.Charas.Find(ch => ch.ID == charaData.PlayerData.eCHARAID).eABILITIEs)
        {
            if (GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == id).LV == 0)
            {
                aid = id;
                break;
            }
        }

        if (aid != ABILITY.EABILITID.AB_NONE)
        {
            GameManager.Ins.GetSaveData().SetAbility(charaData.PlayerData.currentLacryma, aid);
        }

        // Recomputes status while keeping the character's current position and sequence.
        charaData.InitPlayerStatus(charaData.PlayerData, charaData.ePOS, charaData.SEQ);
    }

    /// <summary>
    /// Locks the menu and opens the tutorial page. Confirming it calls CloseHelp, which unlocks the
    /// menu, so the two methods always run as a pair.
    /// </summary>
    private void OpenHelp(TUTORIALID tUTORIALID)
    {
        AudioManager.Ins.PlaySE(ESE.BOOK_OPEN, false);
        SubScreenInitialize(true);
        UnityEvent yes = new UnityEvent();
        yes.AddListener(() =>
        {
            CloseHelp();
        });

        UtilityManager.Ins.OpenTutorial(tUTORIALID, yes);
    }

    private void CloseHelp()
    {
        AudioManager.Ins.PlaySE(ESE.BOOK_CLOSE, false);

        SubScreenInitialize(false);
    }
}
