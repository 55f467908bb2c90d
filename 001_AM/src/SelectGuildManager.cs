/*
 * Runs the guild selection screen. Awake caches the masters and save data from the object named
 * GameManager and sets the title text. Initialized then creates one button for each unlocked guild
 * and wires the back button, and SetShortCut registers the back shortcut. Picking a guild writes
 * its ID to the save data and swaps the screens; the back button clears the shortcuts, fires the
 * caller's EndEvent and closes this screen.
 */
using COMDATA;
using CUT;
using AUDIO;
using DUNRANK;
using GUILD;
using BU;
using MAGIC;
using SYS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CHAR;
using System.Collections.Generic;


public class SelectGuildManager : SingletonMonoBehaviour<SelectGuildManager>
{
    [SerializeField]
    private GameObject _textTitle;
    [SerializeField]
    private GameObject _guildPanel;
    [SerializeField]
    private GameObject _buttonBack;
    [SerializeField]
    private GameObject _guildButtonPrefab;

    private GameManager _gameManager;
    private UtilityManager _utilityManager;
    private SystemVariableMaster _systemVariableMaster;
    private DungeonRankTableMaster _dungeonRankTableMaster;
    private TextMassage _textMassage;
    private SaveData _saveData;
    private BuffDebuffMaster _buffDebuffMaster;
    private MagicMaster _magicMaster;
    private CharaData _charaData;
    private GuildMaster _guildMaster;
    private SelectGuildManager_In _selectGuildManager_In;

    /// <summary>
    /// Holds each created button with its guild; entries are only ever added.
    /// </summary>
    private List<GiludButtanObject> giludButtans = new List<GiludButtanObject>();

    public class GiludButtanObject
    {
        public GameObject Obj;
        public Guild Guild;
    }

    void Awake()
    {
        // Expects a scene object named exactly GameManager that carries both GameManager and
        // UtilityManager.
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _utilityManager = GameObject.Find("GameManager").GetComponent<UtilityManager>();
        _saveData = _gameManager.GetSaveData();
        _systemVariableMaster = _gameManager.systemVariableMaster;
        _textMassage = _gameManager.systemVariableMaster.TextMassage;
        _buffDebuffMaster = _gameManager.buffDebuffMaster;
        _magicMaster = _gameManager.magicMaster;
        _guildMaster = _gameManager.guildMaster;
        _dungeonRankTableMaster = _gameManager.dungeonRankTableMaster;

        setText();
    }

    private void setText()
    {
        _textTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_GS_GUILDSELECT);

    }

    /// <summary>
    /// Must run after Awake, since it reads the guild master and save data cached there. Each call
    /// adds another set of buttons and listeners without clearing earlier ones.
    /// </summary>
    public void Initialized(SelectGuildManager_In selectGuildManager_In)
    {
        _selectGuildManager_In = selectGuildManager_In;
        foreach (var guild in _guildMaster.Guilds)
        {
            //解放条件なし、もしくはクリア済みのカットに含まれていたら
            if (guild.RELEASE_CONDITION == CUT.ECUTID.NONE || _saveData.archiverecord.eCLREARCUTIDs.FindIndex(ec => ec == guild.RELEASE_CONDITION) != -1)
            {
                var obj = new GiludButtanObject();
                obj.Obj = GameObject.Instantiate(_guildButtonPrefab);
                obj.Obj.transform.SetParent(_guildPanel.transform);
                obj.Guild = guild;
                GUILDBUTTAN.GiludButtanManager_In giludButtanManager_In = new GUILDBUTTAN.GiludButtanManager_In();
                giludButtanManager_In.IconSprite = guild.ICON;
                giludButtanManager_In.Name = guild.NAME;
                obj.Obj.GetComponent<GUILDBUTTAN.GiludButtanManager>().Initialized(giludButtanManager_In);
                giludButtans.Add(obj);
                // The lambda captures this loop's obj, so each button reports its own guild.
                _utilityManager.AddEventListenerOnButton(obj.Obj, (_) => Touch(obj));
            }
        }

        _utilityManager.AddEventListenerOnButton(_buttonBack, (_) => TouchBack());
        // A click and the button indicator callback both lead to TouchBack.
        _buttonBack.GetComponent<CALBETEC.UI.ButtonIndicatorController>().SetCallback(() => TouchBack());
        SetShortCut();
    }

    public void SetShortCut()
    {
        // Clears first so that only this screen's back shortcut remains, at the bottom right.
        CALBETEC.UI.ShortCutUIManager.Ins.ClearShortCut();
        CALBETEC.UI.ShortCutUIManager.Ins.SetConsole(_buttonBack, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()));
        CALBETEC.UI.ShortCutUIManager.Ins.SetScreen(ESCREEN.SELECTGUILD);
    }

    /// <summary>
    /// Closes the guild and cut screens, records the chosen guild ID in the save data, opens the
    /// guild screen and then closes this one.
    /// </summary>
    private void Touch(GiludButtanObject obj)
    {
        AudioManager.Ins.PlaySE(ESE.OK);
        _gameManager.CloseGuildScreen();
        _gameManager.CloseCutScreen();
        _saveData.EGUILDADDR = obj.Guild.ID;
        _gameManager.OpenGuildScrean();
        _gameManager.CloseSelectGuildScreen();
    }

    private void TouchBack()
    {
        CALBETEC.UI.ShortCutUIManager.Ins.ClearShortCut();
        AudioManager.Ins.PlaySE(ESE.CANCEL);
        // EndEvent starts non-null from the input class, but a caller may set it to null.
        if (_selectGuildManager_In.EndEvent != null)
        {
            _selectGuildManager_In.EndEvent.Invoke();
        }
        _gameManager.CloseSelectGuildScreen();
    }

}
