/*
 * Tests drive the title screen and the screens reached from it by submitting buttons found by
 * their hierarchy path and running frames. They then check GameManager's screen stack
 * CURRENT_SCREENs and which screen managers exist. The constructor builds the main scene with its
 * masters emptied and runs frames until the title is up. Press waits after each button, so a check
 * made after it sees the finished transition. NewGame fills the few entries a new game in slot 1
 * needs. Step drives one option row at a time. BetaBuildTest builds the scene as a beta build and
 * tests the debug entry its options gain.
 */
using System.Collections.Generic;
using System.Linq;
using COMDATA;
using SAVELOAD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

// The title's entries and the screens GameManager opens from the title, through GameManager's own Open*/Close*.
public class ScreenFlowTest : SceneTest
{
    /// <summary>
    /// Built again for each test, as xUnit makes a new instance per test.
    /// </summary>
    readonly GameManager _game;

    public ScreenFlowTest()
    {
        _game = OwnEntries(MainScene.Build());
        // Ninety frames bring the title up before any button is looked for.
        FrameLoop.Run(90);
    }

    /// <summary>
    /// GameObject.Find takes a path such as "_closeButton/_button" to pick a child by its parent's
    /// name, and it finds only active objects.
    /// </summary>
    static void Press(string entry)
    {
        // OnSubmit(null) acts as a submit on the button without any pointer event.
        GameObject.Find(entry).GetComponent<Button>().OnSubmit(null);
        // Every press waits the same ninety frames the constructor uses for the title.
        FrameLoop.Run(90);
    }

    [Fact]
    public void NewGameOpensTheSaveLoadScreenAndItsReturnBringsTheTitleBack()
    {
        // New game replaces the title rather than stacking over it: the stack holds SAVELOAD alone
        // and no TitleManager is left.
        Press("_buttonNewGame");
        Assert.Equal(new[] { ESCREEN.SAVELOAD }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<TitleManager>());
        // The save/load screen shows three slots.
        Assert.Equal(3, Object.FindObjectsOfType<SaveLoadSlotManager>().Length);

        // The return button is the _button child of _buttonReturnTitle_C.
        Press("_buttonReturnTitle_C/_button");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<SaveLoadManager>());
        // The return builds the title again and removes the save/load screen.
        Assert.NotNull(Object.FindObjectOfType<TitleManager>());
    }

    [Fact]
    public void ASavedSlotBringsTheContinueEntryWhichShowsThatSlotSaved()
    {
        // Slot 1 is saved, but the title on screen was built before the save.
        NewGame();
        _game.Save(1);
        // A missing object converts to false, so this title has no continue entry yet.
        Assert.False(GameObject.Find("_buttonContinue"));
        // A round trip through the save/load screen builds a new title, which now shows continue.
        Press("_buttonNewGame");
        Press("_buttonReturnTitle_C/_button");

        Press("_buttonContinue");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.SAVELOAD }, _game.CURRENT_SCREENs);
        var slots = Object.FindObjectsOfType<SaveLoadSlotManager>();
        // Slot 1 is saved and so is not a new game; the other two slots are.
        Assert.Equal(new[] { false, true, true }, System.Array.ConvertAll(slots, slot => slot.GetNewGameFlg()));
    }

    [Fact]
    public void OptionsOpenOverTheTitleAndCloseBackToIt()
    {
        Press("_buttonOption");
        // Options stack over the title, and the title's CanvasGroup stops taking input while they
        // are open.
        Assert.Equal(new[] { ESCREEN.TITLE, ESCREEN.OPTION }, _game.CURRENT_SCREENs);
        Assert.False(Object.FindObjectOfType<TitleManager>().GetComponent<CanvasGroup>().interactable);

        Press("_closeButton/_button");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<CALBETEC.OptionSceneController>());
        // Closing pops OPTION, destroys the options controller and makes the title interactable
        // again.
        Assert.True(Object.FindObjectOfType<TitleManager>().GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void ASecondOptionRequestWhileTheOptionsAreOpenPushesNothing()
    {
        Press("_buttonOption");

        // A direct request while the options are open leaves the stack as it was and adds no
        // second controller.
        _game.OpenOptionScreen();
        FrameLoop.Run(90);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE, ESCREEN.OPTION }, _game.CURRENT_SCREENs);
        Assert.Single(Object.FindObjectsOfType<CALBETEC.OptionSceneController>());
    }

    // A language chosen from the title's options: the options' close button then brings the title back by loading the
    // main scene again.
    [Fact]
    public void ALanguageChosenFromTheOptionsReturnsToTheTitleOnClose()
    {
        Press("_buttonOption");
        Press("_languageButton/_button");
        // The second child of the language list's button parent is English, as the LANG check at
        // the end shows.
        var english = ScenePrefabs.Part(Object.FindObjectOfType<CALBETEC.LanguageUIController>(), "_buttonParent").transform.GetChild(1);
        // The button is selected before it is submitted.
        english.GetComponent<Button>().Select();
        english.GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(90);
        // Choosing a language from the options leaves the options open until their close button.
        Assert.Equal(new[] { ESCREEN.TITLE, ESCREEN.OPTION }, _game.CURRENT_SCREENs);

        Press("_closeButton/_button");

        Assert.Null(FrameLoop.LastException);
        // The reload makes a new GameManager, so GameManager.Ins is no longer _game.
        Assert.NotSame(_game, GameManager.Ins);
        Assert.Equal(new[] { ESCREEN.TITLE }, GameManager.Ins.CURRENT_SCREENs);
        Assert.Equal(ELANG.ENGLISH, GameManager.Ins.LANG);
    }

    // The title in the default language's strings, then in the language chosen from the title's language entry.
    [Fact]
    public void LanguageChosenFromTheTitleWritesTheTitleInThatLanguage()
    {
        // true includes inactive children when the text is searched for.
        var entry = GameObject.Find("_buttonLanguage").GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
        Assert.Equal("言語", entry.text);

        Press("_buttonLanguage");
        Assert.Equal(new[] { ESCREEN.TITLE, ESCREEN.SELECT_LANG }, _game.CURRENT_SCREENs);
        var english = ScenePrefabs.Part(Object.FindObjectOfType<CALBETEC.LanguageUIController>(), "_buttonParent").transform.GetChild(1);
        english.GetComponent<Button>().Select();
        english.GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(90);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ELANG.ENGLISH, _game.LANG);
        // The system save stores the language as its enum name.
        Assert.Equal("ENGLISH", CALBETEC.SystemSaveDataManager.Ins.systemData.LangSetting);
        Assert.Equal(new[] { ESCREEN.TITLE }, _game.CURRENT_SCREENs);
        Assert.True(Object.FindObjectOfType<TitleManager>().GetComponent<CanvasGroup>().interactable);
        // The same text object, kept from before, now reads in English.
        Assert.Equal("Language", entry.text);
    }

    // A new game's save data in slot 1: the masters as empty asset files, with the starting character and guild and
    // the tutorial that the options in play look up.
    void NewGame()
    {
        _game.charaMaster.Charas.Add(MainScene.Filled(new CHAR.Chara { ID = CHAR.ECHARAID.CH_Natsu }));
        _game.guildMaster.Guilds.Add(MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL }));
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_QUEST_040 });
        // The game starts in slot 1 using the character and guild added above.
        _game.NewGame(1);
    }

    [Fact]
    public void TutorialHelpOpensOnTheAskedPageAndPagesAndClosesBack()
    {
        NewGame();
        // SortKey puts TR_BATTLE_002 (key 1) before TR_BATTLE_001 (key 2), so 001 is page 2 of 2.
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_BATTLE_001, SortKey = 2 });
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_BATTLE_002, SortKey = 1 });
        UtilityManager.Ins.AddTutorial(new List<TUT.TUTORIALID> { TUT.TUTORIALID.TR_BATTLE_001, TUT.TUTORIALID.TR_BATTLE_002 });
        bool ended = false;
        var end = new UnityEngine.Events.UnityEvent();
        end.AddListener(() => ended = true);

        UtilityManager.Ins.OpenTutorial(TUT.TUTORIALID.TR_BATTLE_001, end);
        FrameLoop.Run(90);
        Assert.Equal(new[] { ESCREEN.TITLE, ESCREEN.TUTORIAL }, _game.CURRENT_SCREENs);
        Assert.Equal("2/2", GameObject.Find("_textPage").GetComponent<TMPro.TextMeshProUGUI>().text);
        // Opening on a page marks that page read.
        Assert.True(_game.GetSaveData().tutorials.Find(t => t.ID == TUT.TUTORIALID.TR_BATTLE_001).Read);

        // Right from page 2 of 2 wraps to page 1, and that page is marked read too.
        Press("_button_Right");
        Assert.Equal("1/2", GameObject.Find("_textPage").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(_game.GetSaveData().tutorials.Find(t => t.ID == TUT.TUTORIALID.TR_BATTLE_002).Read);

        // The cancel button under ScreenTutorial closes the tutorial and fires the end event.
        Press("ScreenTutorial/_button_Cancel");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<TUT.TutorialManager>());
        Assert.True(ended);
    }

    [Fact]
    public void QuitAsksTheApplicationToQuit()
    {
        Press("_buttonQuit");

        Assert.Null(FrameLoop.LastException);
        // FrameLoop records the quit request in QuitRequested.
        Assert.True(FrameLoop.QuitRequested);
    }

    // Return to title from the options in play, confirmed in the dialog: the main scene loads again.
    [Fact]
    public void ReturnToTitleBringsAFreshTitleWhoseContinueListsTheSavedSlot()
    {
        NewGame();
        _game.Save(1);
        // The options are opened over the save/load screen of a saved game.
        Press("_buttonNewGame");
        _game.OpenOptionScreen();
        FrameLoop.Run(90);

        Press("_buttonReturnTitle/_button");
        // The return is confirmed in the dialog, and the main scene loads again.
        Press("DialogContainerManager/_button_OK");

        Assert.Null(FrameLoop.LastException);
        // The old GameManager is destroyed, so it converts to false.
        Assert.False(_game);
        Assert.Equal(new[] { ESCREEN.TITLE }, GameManager.Ins.CURRENT_SCREENs);
        Press("_buttonContinue");
        var slots = Object.FindObjectsOfType<SaveLoadSlotManager>();
        // The new title's continue entry shows slot 1 saved.
        Assert.Equal(new[] { false, true, true }, System.Array.ConvertAll(slots, slot => slot.GetNewGameFlg()));
    }

    // After a pad press, a button prompt's icon turns from the keyboard's set to the pad's, and a sound's vibration
    // runs the pad's motors at that vibration's speed for its time.
    [Fact]
    public void APadPressTurnsThePromptsToThePadsIconsAndItsSoundsVibrateThePad()
    {
        // The pad is added under the DualShock name the icons manager looks for.
        var pad = InputSystem.AddDevice(new Gamepad(GameControllerIconsManager.dualShockGamepadName));
        Press("_buttonNewGame");
        var icon = ScenePrefabs.Part(GameObject.Find("_buttonReturnTitle_C").GetComponent<CALBETEC.UI.ButtonIndicatorController>(), "_iconImage").GetComponent<Image>();
        Assert.NotNull(icon.sprite);
        // Before any pad input the prompt uses the keyboard icon set.
        Assert.Same(Icon("Icons_Keyboard"), icon.sprite);

        // The icons manager's private input action asset is read through reflection.
        var actions = (InputActionAsset)typeof(GameControllerIconsManager).GetField("_inputActionAsset", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(GameControllerIconsManager.Ins);
        // The second action of the first map is fired from the pad's south button, so the pad
        // becomes the last device used.
        actions.actionMaps[0].actions[1].Trigger("/DualShockGamepad/buttonSouth");
        FrameLoop.Run(2);
        Assert.Same(Icon("Icons_PS4"), icon.sprite);
        // The return's cancel sound vibrates lightly (SUPER_LOW: 0.1 for 0.1 s).
        GameObject.Find("_buttonReturnTitle_C/_button").GetComponent<Button>().OnSubmit(null);
        // The pad's private low-frequency motor speed is read through reflection.
        var motor = typeof(Gamepad).GetField("m_LowFrequencyMotorSpeed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // The speed is read right after the submit, before any frame runs.
        Assert.Equal(0.1f, motor.GetValue(pad));
        // Thirty frames run past the vibration's time, and the motor then reads 0.
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(0f, motor.GetValue(pad));
    }

    // An icon set's sprite for the prompts' action (the placeholder prompt's action is named for its field).
    static Sprite Icon(string set) => AssetRegistry.Get<Controller.ControllerObjectBase>(set).GetSprite("_inputActionRef");

    // An option row stepped right, the pointer on the row and its right button pressed.
    static void Step(string row)
    {
        GameObject.Find(row).GetComponent<EventTrigger>().OnPointerEnter(new PointerEventData(EventSystem.current));
        GameObject.Find(row + "/_rightButton/_button").GetComponent<Button>().OnSubmit(null);
        // Two frames let the new choice apply.
        FrameLoop.Run(2);
    }

    // Each switch row steps through its choices, wrapping back to the first, and applies them.
    [Fact]
    public void TheOptionsSwitchRowsStepThroughTheirChoicesAndApplyThem()
    {
        Press("_buttonOption");
        var option = CALBETEC.SystemSaveDataManager.Ins.optionData;
        var rates = new List<int>();
        var screens = new List<(bool, int, string)>();

        // All three switches start on; one step turns each off and a second wraps each back on.
        foreach (var row in new[] { "_vibrationSwitch", "_battleCameraSwitch", "_tipsSwitch" }) Step(row);
        Assert.Equal((false, false, false), (option.vibration, option.BattleCamera, option.Tips));
        foreach (var row in new[] { "_vibrationSwitch", "_battleCameraSwitch", "_tipsSwitch" }) Step(row);
        Assert.Equal((true, true, true), (option.vibration, option.BattleCamera, option.Tips));
        // Window size, stepped twice: first windowed, then fullscreen, with a width of 1920 both
        // times; the row's label is recorded too.
        for (int i = 0; i < 2; i++)
        {
            Step("_windowSizeSwitch");
            screens.Add((Screen.fullScreen, Screen.width, ScenePrefabs.Part(GameObject.Find("_windowSizeSwitch").GetComponent<CALBETEC.Option.Element.OptionSwitchController>(), "_textValue").GetComponent<TMPro.TMP_Text>().text));
        }
        // Three steps of the frame-rate row set the target frame rate to 120, then 30, then 60.
        for (int i = 0; i < 3; i++)
        {
            Step("_fpsSwitch");
            rates.Add(Application.targetFrameRate);
        }
        var syncs = new List<(int, bool)>();
        // The first vsync step sets vSyncCount 1 and disables the frame-rate row; the second sets
        // 0 and enables it again.
        for (int i = 0; i < 2; i++)
        {
            Step("_vsyncSwitch");
            syncs.Add((QualitySettings.vSyncCount, GameObject.Find("_fpsSwitch").GetComponent<CALBETEC.Option.Element.OptionSwitchController>().interactable));
        }

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { (false, 1920, "ウィンドウ"), (true, 1920, "フルスクリーン") }, screens);
        Assert.Equal(new[] { 120, 30, 60 }, rates);
        Assert.Equal(new[] { (1, false), (0, true) }, syncs);
    }

    // In play, the options' restore defaults, confirmed, puts the defaults back and gives the list back; the return to
    // title, cancelled, leaves the options open and usable.
    [Fact]
    public void RestoreDefaultsPutsTheDefaultsBackAndAReturnToTitleCanBeCancelled()
    {
        NewGame();
        // Adding SAVELOAD to SHOWOPTIONs lets the option button open the options on the save/load
        // screen.
        _game.systemVariableMaster.OptionButtonPrm.SHOWOPTIONs.Add(ESCREEN.SAVELOAD);
        Press("_buttonNewGame");
        // The option button is clicked through a pointer event rather than a submit.
        OptionButtonManager.Ins.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        FrameLoop.Run(90);
        // Tips is turned off so the restore has a change to undo.
        Step("_tipsSwitch");
        var options = Object.FindObjectOfType<CALBETEC.OptionSceneController>().GetComponent<CanvasGroup>();

        Press("_restoreDefaultButton/_button");
        // While the confirm dialog is up, the options stop taking input.
        Assert.False(options.interactable);
        Press("DialogContainerManager/_button_OK");
        // Confirming puts Tips back on and makes the options interactable again.
        Assert.True(CALBETEC.SystemSaveDataManager.Ins.optionData.Tips);
        Assert.True(options.interactable);
        Press("_buttonReturnTitle/_button");
        // The return to title is cancelled, so no reload happens.
        Press("DialogContainerManager/_button_Cancel");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.SAVELOAD, ESCREEN.OPTION }, _game.CURRENT_SCREENs);
        Assert.True(options.interactable);
        // The stack is unchanged, the options still take input and the dialog is hidden.
        Assert.False(GameManager.Ins.DialogContainer.activeSelf);
    }
}

// The main scene as a beta build holds it (GameManager.SwitchBeta set): its options hold the debug entry.
public class BetaBuildTest : SceneTest
{
    [Fact]
    public void TheDebugEntryOpensTheDebugScreenWhoseEntriesWorkAndTheOptionsCloseWithIt()
    {
        // switchBeta builds the scene as a beta build, whose options hold the debug entry.
        var game = MainScene.Build(switchBeta: true);
        FrameLoop.Run(90);
        GameObject.Find("_buttonOption").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(90);

        GameObject.Find("_debugEnableButton").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(30);
        // Opening the debug screen selects its _buttonMuteki entry.
        Assert.Same(GameObject.Find("_debugCanvas/_buttonMuteki"), EventSystem.current.currentSelectedGameObject);
        GameObject.Find("_debugCanvas/_buttonShortCutHideen").GetComponent<Button>().OnSubmit(null);
        // The _buttonShortCutHideen entry sets ShortCutHidden without any frames being run.
        Assert.True(game.ShortCutHidden);
        GameObject.Find("_closeButton/_button").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(90);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE }, game.CURRENT_SCREENs);
        // Closing the options also removes the debug screen.
        Assert.Null(Object.FindObjectOfType<DbugOptopnScreenManager>());
    }

    // In a new game, the debug screen's item entry puts the system master's debug items (shipped ones) in the bag.
    [Fact]
    public void TheDebugItemEntryPutsTheListedItemsInTheBag()
    {
        var game = MainScene.Build(switchBeta: true);
        FrameLoop.Run(90);
        game.NewGame(1);
        var bag = game.GetSaveData().itemDatas;
        // The bag's count before, so the check looks only at what was added.
        var before = bag.Count;
        GameObject.Find("_buttonOption").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(90);
        GameObject.Find("_debugEnableButton").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(30);

        GameObject.Find("_debugCanvas/_buttonItemGet").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        var listed = game.systemVariableMaster.DBGPrm.itemDatas.ConvertAll(i => i.eITEMID);
        // The system master's debug item list is not empty, and every listed item exists in the
        // item master.
        Assert.NotEmpty(listed);
        Assert.All(listed, id => Assert.Contains(game.itemMaster.Items, i => i.ID == id));
        // The listed items are appended at the bag's end, in list order.
        Assert.Equal(listed, bag.Skip(before).Select(i => i.eITEMID));
    }
}
