using System.Collections.Generic;
using COMDATA;
using SAVELOAD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The title's entries and the screens GameManager opens from the title, through GameManager's own Open*/Close*.
public class ScreenFlowTest : SceneTest
{
    readonly GameManager _game;

    public ScreenFlowTest()
    {
        _game = OwnEntries(MainScene.Build());
        FrameLoop.Run(90);
    }

    static void Press(string entry)
    {
        GameObject.Find(entry).GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(90);
    }

    [Fact]
    public void NewGameOpensTheSaveLoadScreenAndItsReturnBringsTheTitleBack()
    {
        Press("_buttonNewGame");
        Assert.Equal(new[] { ESCREEN.SAVELOAD }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<TitleManager>());
        Assert.Equal(3, Object.FindObjectsOfType<SaveLoadSlotManager>().Length);

        Press("_buttonReturnTitle_C/_button");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<SaveLoadManager>());
        Assert.NotNull(Object.FindObjectOfType<TitleManager>());
    }

    [Fact]
    public void ASavedSlotBringsTheContinueEntryWhichShowsThatSlotSaved()
    {
        NewGame();
        _game.Save(1);
        Assert.False(GameObject.Find("_buttonContinue"));
        Press("_buttonNewGame");
        Press("_buttonReturnTitle_C/_button");

        Press("_buttonContinue");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.SAVELOAD }, _game.CURRENT_SCREENs);
        var slots = Object.FindObjectsOfType<SaveLoadSlotManager>();
        Assert.Equal(new[] { false, true, true }, System.Array.ConvertAll(slots, slot => slot.GetNewGameFlg()));
    }

    [Fact]
    public void OptionsOpenOverTheTitleAndCloseBackToIt()
    {
        Press("_buttonOption");
        Assert.Equal(new[] { ESCREEN.TITLE, ESCREEN.OPTION }, _game.CURRENT_SCREENs);
        Assert.False(Object.FindObjectOfType<TitleManager>().GetComponent<CanvasGroup>().interactable);

        Press("_closeButton/_button");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<CALBETEC.OptionSceneController>());
        Assert.True(Object.FindObjectOfType<TitleManager>().GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void ASecondOptionRequestWhileTheOptionsAreOpenPushesNothing()
    {
        Press("_buttonOption");

        _game.OpenOptionScreen();
        FrameLoop.Run(90);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE, ESCREEN.OPTION }, _game.CURRENT_SCREENs);
        Assert.Single(Object.FindObjectsOfType<CALBETEC.OptionSceneController>());
    }

    // The title in the default language's strings, then in the language chosen from the title's language entry.
    [Fact]
    public void LanguageChosenFromTheTitleWritesTheTitleInThatLanguage()
    {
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
        Assert.Equal("ENGLISH", CALBETEC.SystemSaveDataManager.Ins.systemData.LangSetting);
        Assert.Equal(new[] { ESCREEN.TITLE }, _game.CURRENT_SCREENs);
        Assert.True(Object.FindObjectOfType<TitleManager>().GetComponent<CanvasGroup>().interactable);
        Assert.Equal("Language", entry.text);
    }

    // A new game's save data in slot 1: the masters as empty asset files, with the starting character and guild and
    // the tutorial that the options in play look up.
    void NewGame()
    {
        _game.charaMaster.Charas.Add(MainScene.Filled(new CHAR.Chara { ID = CHAR.ECHARAID.CH_Natsu }));
        _game.guildMaster.Guilds.Add(MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL }));
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_QUEST_040 });
        _game.NewGame(1);
    }

    [Fact]
    public void TutorialHelpOpensOnTheAskedPageAndPagesAndClosesBack()
    {
        NewGame();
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
        Assert.True(_game.GetSaveData().tutorials.Find(t => t.ID == TUT.TUTORIALID.TR_BATTLE_001).Read);

        Press("_button_Right");
        Assert.Equal("1/2", GameObject.Find("_textPage").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(_game.GetSaveData().tutorials.Find(t => t.ID == TUT.TUTORIALID.TR_BATTLE_002).Read);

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
        Assert.True(FrameLoop.QuitRequested);
    }

    // Return to title from the options in play, confirmed in the dialog: the main scene loads again.
    [Fact]
    public void ReturnToTitleBringsAFreshTitleWhoseContinueListsTheSavedSlot()
    {
        NewGame();
        _game.Save(1);
        Press("_buttonNewGame");
        _game.OpenOptionScreen();
        FrameLoop.Run(90);

        Press("_buttonReturnTitle/_button");
        Press("DialogContainerManager/_button_OK");

        Assert.Null(FrameLoop.LastException);
        Assert.False(_game);
        Assert.Equal(new[] { ESCREEN.TITLE }, GameManager.Ins.CURRENT_SCREENs);
        Press("_buttonContinue");
        var slots = Object.FindObjectsOfType<SaveLoadSlotManager>();
        Assert.Equal(new[] { false, true, true }, System.Array.ConvertAll(slots, slot => slot.GetNewGameFlg()));
    }

    // A button prompt's icon from the keyboard's icon set, then from the pad's after a pad press.
    [Fact]
    public void ButtonPromptsShowTheKeyboardsIconsThenAPadsAfterAPadPress()
    {
        var key = new Sprite();
        var pad = new Sprite();
        Icon("Icons_Keyboard", key);
        Icon("Icons_PS4", pad);
        Press("_buttonNewGame");
        var icon = ScenePrefabs.Part(GameObject.Find("_buttonReturnTitle_C").GetComponent<CALBETEC.UI.ButtonIndicatorController>(), "_iconImage").GetComponent<Image>();
        Assert.Same(key, icon.sprite);

        var actions = (UnityEngine.InputSystem.InputActionAsset)typeof(GameControllerIconsManager).GetField("_inputActionAsset", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(GameControllerIconsManager.Ins);
        actions.actionMaps[0].actions[1].Trigger("/DualShockGamepad/buttonSouth");
        FrameLoop.Run(2);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(GameControllerIconsManager.dualShockGamepadName, GameControllerIconsManager.Ins.DeviceLayoutName);
        Assert.Same(pad, icon.sprite);
    }

    // An icon set's entry for the prompts' action (the placeholder prompt's action is named for its field).
    static void Icon(string set, Sprite sprite)
    {
        var entry = new Controller.ControllerObjectBase.IconData { path = "_inputActionRef", sprite = sprite };
        var icons = typeof(Controller.ControllerObjectBase).GetField("_icons", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        ((List<Controller.ControllerObjectBase.IconData>)icons.GetValue(AssetRegistry.Get<Controller.ControllerObjectBase>(set))).Add(entry);
    }
}
