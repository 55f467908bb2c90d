/*
 * Tests that build the main scene, add entries to its masters, run frames with FrameLoop.Run and
 * press buttons or fire pointer events, then check the screen stack in CURRENT_SCREENs, the
 * objects found in the scene and the save data. The constructor sets up the shared state: _game,
 * already past the title with a new game, and _text, the string table that cut scenes and screens
 * read their text from. Step and Cut build cut scenes out of behaviors. GuildScreens must add its
 * cuts before OpenGuild or OpenGuildScrean runs, and Dungeon opens a one-floor dungeon under the
 * reward screen.
 */
using System.Collections.Generic;
using CHAR;
using COMDATA;
using CUT;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;
using Xunit;

// The story side as the program joins it: a cut scene played by GameManager, the guild a new game
// opens and the screen its bookshelf entry opens, and a reward screen taken into the save data.
public class StoryFlowTest : SceneTest
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so every test starts from its own scene, save and
    /// string table.
    /// </summary>
    readonly GameManager _game;
    /// <summary>
    /// Starts empty; each test adds the keys it needs before opening a screen, then compares the
    /// shown text with the entry it added.
    /// </summary>
    readonly StringTable _text = ScriptableObject.CreateInstance<StringTable>();

    public StoryFlowTest()
    {
        _game = OwnEntries(MainScene.Build());
        // Registered under this name so the program's text lookups land in the table the tests
        // fill.
        AssetRegistry.Register("INPUT_JAPANESE", _text);
        // Every master as its file holds it when it lists nothing, then the starting character and guild.
        _game.charaMaster.Charas.Add(MainScene.Filled(new Chara { ID = ECHARAID.CH_Natsu, HP = 40, MP = 5 }));
        _game.guildMaster.Guilds.Add(MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL }));
        // The 60 frames let the built scene start before the title is closed and the new game is
        // made, whose PlayableCharacters later tests read.
        FrameLoop.Run(60);
        // A new game, the title gone as the save/load screen leaves it.
        _game.CloseTitleScreen();
        _game.NewGame(1);
    }

    /// <summary>
    /// Passes each behavior through MainScene.Filled and sets the same three fields to -1; callers
    /// then set only the fields their behavior type reads.
    /// </summary>
    static Behavior Step(EBHAVIORTYPE type) => MainScene.Filled(new Behavior { TYPE = type, TALK_CHANGE_BSEQ_VALUE_NAME = -1, VOLUME = -1, PITCH = -1 });

    /// <summary>
    /// Names the cut after its enum value and keeps the steps in the order given, which is the
    /// order they play in. A cut with no steps, as OPENING_02 in GuildScreens, is allowed.
    /// </summary>
    void Cut(ECUTID id, params Behavior[] steps) =>
        _game.cutSceneMaster.CSs.Add(new CutScene { ID = id, NAME = id.ToString(), BEHAVIORs = new List<Behavior>(steps) });

    /// <summary>
    /// GameObject.Find only returns active objects, so a path to a hidden or missing entry fails
    /// here with a null reference. The button is submitted without being selected. Callers check
    /// FrameLoop.LastException themselves.
    /// </summary>
    static void Press(string entry)
    {
        GameObject.Find(entry).GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(90);
    }

    [Fact]
    public void ACutSceneShowsItsTalkAndClosesIntoItsEndEvent()
    {
        var banner = Step(EBHAVIORTYPE.CUTIN_TEXT);
        // The banner's key enum SYSTEM_FLOOR_TITLE is matched by the table entry of the same name
        // added next.
        banner.CUTINTEXT.CUTINTEXT = ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLOOR_TITLE;
        _text.AddEntry("SYSTEM_FLOOR_TITLE", "Chapter 1");
        var background = Step(EBHAVIORTYPE.BACKGROUND);
        background.BG = new Sprite();
        // Natsu steps on stage, then says a line.
        var natsu = new ID_DATA { OBJIDTYPE = EOBJIDTYPE.PLAYER, CHARAID = ECHARAID.CH_Natsu };
        var enter = Step(EBHAVIORTYPE.INSTANTIATE_PLAYER);
        enter.INSTANTIATE_ID = natsu;
        var talk = Step(EBHAVIORTYPE.TALK);
        talk.TALK_ID = natsu;
        talk.eCUTTALK = ECUTTALK.CUTTALK_AUTO_SAVE_001;
        // The talk's key is the talk enum's name joined by an underscore to the speaking
        // character's id.
        _text.AddEntry("CUTTALK_AUTO_SAVE_001_CH_Natsu", "Let's go!");
        // Background, banner, entry and talk play before TERMINATE; after 30 frames all four are
        // expected on screen while the cut waits on the talk.
        Cut(ECUTID.OPENING_01, background, banner, enter, talk, Step(EBHAVIORTYPE.TERMINATE));
        // Counts how often EndEvent runs: 0 while the talk waits, exactly 1 once the cut is
        // closed.
        var ended = 0;
        var end = new UnityEvent();
        end.AddListener(() => ended++);

        _game.OpenCutScene(new CutSceneManager_in { eCUTID1 = ECUTID.OPENING_01, EndEvent = end });
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.CUT }, _game.CURRENT_SCREENs);
        Assert.Equal("Let's go!", ScenePrefabs.Part(CINEMA.CinematicUiManager.Ins, "_textTalk").GetComponent<TextMeshProUGUI>().text);
        Assert.NotNull(GameObject.Find("BChar(Clone)CUT_PLAYER_CH_Natsu"));
        Assert.Equal("Chapter 1", GameObject.Find("CutInText(Clone)/_Text").GetComponent<TextMeshProUGUI>().text);
        Assert.Same(background.BG, GameObject.Find("ScreenCutScene0/_scrollBackPanel/Layer").GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(0, ended);

        Press("_buttonEvent");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(1, ended);
        // Empty because the title was closed in the constructor and no other screen was opened
        // under the cut.
        Assert.Empty(_game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<CutSceneManager>());
        // A cut that plays through is recorded in the archive record's cleared cuts.
        Assert.Contains(ECUTID.OPENING_01, _game.GetSaveData().archiverecord.eCLREARCUTIDs);
    }

    // A character that entered with a shadow sprite of its own fades out of the cut, which plays on to its talk.
    [Fact]
    public void ACharacterWithAShadowSpriteFadesOutAndTheCutPlaysOn()
    {
        var natsu = new ID_DATA { OBJIDTYPE = EOBJIDTYPE.PLAYER, CHARAID = ECHARAID.CH_Natsu };
        var enter = Step(EBHAVIORTYPE.INSTANTIATE_PLAYER);
        enter.INSTANTIATE_ID = natsu;
        // The shadow sprite is what this test adds over a plain entry.
        enter.SHADOW_SPRITE = new Sprite();
        var fade = Step(EBHAVIORTYPE.CHARAFADE);
        fade.CHARAFADE_ID = natsu;
        var talk = Step(EBHAVIORTYPE.TALK);
        talk.TALK_ID = natsu;
        talk.eCUTTALK = ECUTTALK.CUTTALK_AUTO_SAVE_001;
        _text.AddEntry("CUTTALK_AUTO_SAVE_001_CH_Natsu", "Let's go!");
        Cut(ECUTID.OPENING_01, enter, fade, talk, Step(EBHAVIORTYPE.TERMINATE));

        _game.OpenCutScene(new CutSceneManager_in { eCUTID1 = ECUTID.OPENING_01 });
        // 300 frames, far more than the first test's 30, so the fade can finish and the cut reach
        // its talk.
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal("Let's go!", ScenePrefabs.Part(CINEMA.CinematicUiManager.Ins, "_textTalk").GetComponent<TextMeshProUGUI>().text);
        // Null because the faded figure has been removed from the scene.
        Assert.Null(GameObject.Find("BChar(Clone)CUT_PLAYER_CH_Natsu"));

        Press("_buttonEvent");

        Assert.Null(FrameLoop.LastException);
        Assert.Null(Object.FindObjectOfType<CutSceneManager>());
    }

    // The guild's story cut, its background cut, and the cut that shows its bookshelf entry.
    void GuildScreens()
    {
        // OPENING_01 is the guild's story cut, one TERMINATE step long; OPENING_02 is its
        // background cut, with no steps.
        Cut(ECUTID.OPENING_01, Step(EBHAVIORTYPE.TERMINATE));
        Cut(ECUTID.OPENING_02);
        // A story step at the guild address that plays OPENING_01 and opens the guild screen.
        _game.storySeqMaster.STORYSEQS.Add(MainScene.Filled(new SSEQ.StorySeq { eCUTID = ECUTID.OPENING_01, eADDRES = EADDRES.Guild, OpenGuildScreenFlg = true }));
        // Once OPENING_01 is cleared, the guild plays OPENING_02 as its background.
        _game.guildMaster.Guilds[0].GUILDCUTs.Add(new GUILD.GuildCut { CLEARCUT = ECUTID.OPENING_01, PLAYCUT = ECUTID.OPENING_02 });
        // The character entry is tied to OPENING_01, the cut that opening the guild clears.
        _game.systemVariableMaster.ScreenGuild.CHARA_INFO = ECUTID.OPENING_01;
    }

    [Fact]
    public void ANewGamesGuildPlaysItsStoryAndItsBookshelfOpensTheCharacters()
    {
        GuildScreens();

        _game.OpenGuildScrean();
        FrameLoop.Run(90);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.GUILD }, _game.CURRENT_SCREENs);
        // Opening the guild played its story cut and recorded it as cleared.
        Assert.Contains(ECUTID.OPENING_01, _game.GetSaveData().archiverecord.eCLREARCUTIDs);
        // The cut manager left is the background one, ScreenCutScene0.
        Assert.Equal("ScreenCutScene0", Object.FindObjectOfType<CutSceneManager>().name);

        Press("_character");
        Assert.Equal(new[] { ESCREEN.GUILD, ESCREEN.CHARAINFO }, _game.CURRENT_SCREENs);
        Assert.NotNull(GameObject.Find("ScreenCharaInfo/_content/CharaButton(Clone)"));
        // The guild's menu panel is hidden (alpha 0) while the character screen covers it, and
        // shown again once that screen closes.
        Assert.Equal(0, ScenePrefabs.Part(Object.FindObjectOfType<GuildManager>(), "_menuPanel").GetComponent<CanvasGroup>().alpha);

        Press("ScreenCharaInfo/_button_Cancel");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.GUILD }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<CHARAINFO.CharaInfoManager>());
        Assert.Equal(1, ScenePrefabs.Part(Object.FindObjectOfType<GuildManager>(), "_menuPanel").GetComponent<CanvasGroup>().alpha);
    }

    // The guild opened, its story played, and the guild back.
    void OpenGuild()
    {
        _game.OpenGuildScrean();
        FrameLoop.Run(90);
    }

    /// <summary>
    /// Presses a close entry and checks that the guild's menu panel is visible again.
    /// </summary>
    static void Back(string entry)
    {
        Press(entry);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(1, ScenePrefabs.Part(Object.FindObjectOfType<GuildManager>(), "_menuPanel").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ACharactersBookshelfShowsItsBooksAndClosesBackToTheCharacters()
    {
        GuildScreens();
        // Natsu keeps one book in the first of two places; the shelf's tutorial was read.
        var natsu = _game.GetSaveData().PlayableCharacters[0].PlayerData;
        // Two places on the shelf, checked as two BookShelfMemoryManager objects below.
        natsu.StorageLacryma = 2;
        natsu.memoryLacrymas.Add(new MemoryLacryma { slotNo = 0, Hp = 40, Mp = 5 });
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_QUEST_001 });
        UtilityManager.Ins.AddTutorial(new List<TUT.TUTORIALID> { TUT.TUTORIALID.TR_QUEST_001 });
        OpenGuild();
        Press("_character");

        Press("ScreenCharaInfo/_content/CharaButton(Clone)");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.GUILD, ESCREEN.CHARAINFO, ESCREEN.BOOKSHELF }, _game.CURRENT_SCREENs);
        Assert.Equal(2, Object.FindObjectsOfType<BookShelfMemoryManager>().Length);
        // The shown HP is the Hp 40 of the book in slot 0.
        Assert.Equal("40", GameObject.Find("ScreenBookShelf/_textHP").GetComponent<TextMeshProUGUI>().text);

        Press("ScreenBookShelf/_button_Cancel");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.GUILD, ESCREEN.CHARAINFO }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<BookShelfManager>());
    }

    // A book's cover: in the cover view, the card pressed on the book becomes its cover, and the view is left back to the shelf.
    [Fact]
    public void ABooksCoverIsTheCardPressedInItsCoverView()
    {
        GuildScreens();
        var natsu = _game.GetSaveData().PlayableCharacters[0].PlayerData;
        // One place, so the MemorySlot(Clone) path used below finds only one slot.
        natsu.StorageLacryma = 1;
        var magic = MainScene.Filled(new MAGIC.Magic { ID = MAGIC.EMAGICID.MG_SummonAquarius_1, SPRITE_ICONA = new Sprite() });
        _game.magicMaster.MAGICs.Add(magic);
        // UID 7 is the value the book's cover is expected to take from its first card.
        var book = new MemoryLacryma { MagicList = { new MAGIC.MagicSlotData { EMAGICID = magic.ID, UID = 7 } } };
        natsu.memoryLacrymas.Add(book);
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_QUEST_001 });
        UtilityManager.Ins.AddTutorial(new List<TUT.TUTORIALID> { TUT.TUTORIALID.TR_QUEST_001 });
        OpenGuild();
        Press("_character");
        Press("ScreenCharaInfo/_content/CharaButton(Clone)");

        Press("ScreenBookShelf/_button_Cover");
        // The card in the cover view reacts to a pointer down through its EventTrigger, not to a
        // submit.
        GameObject.Find("ScreenBookShelf/_imageMagicPanel/MagicCommand0").GetComponent<EventTrigger>().OnPointerDown(new PointerEventData(EventSystem.current));
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        // The cover holds the pressed card's UID, and the slot shows that card's icon sprite.
        Assert.Equal(7, book.bookCover.UID);
        Assert.Same(magic.SPRITE_ICONA, GameObject.Find("ScreenBookShelf/_content/MemorySlot(Clone)/_magicIcon").GetComponent<Image>().sprite);

        // Left back to the shelf, whose cover entry opens the cover view again.
        var cover = ScenePrefabs.Part(Object.FindObjectOfType<BookShelfManager>(), "_panel_Cover");
        // Cancel in the cover view closes the cover panel and stays on the shelf, so the cover
        // entry can be pressed again.
        Press("ScreenBookShelf/_button_Cancel");
        Assert.False(cover.activeSelf);
        Press("ScreenBookShelf/_button_Cover");
        Assert.Null(FrameLoop.LastException);
        Assert.True(cover.activeSelf);
    }

    [Fact]
    public void TheGuildSelectOpensTheChosenGuild()
    {
        GuildScreens();
        // Ties the guild select entry to OPENING_01, as GuildScreens does for the character entry.
        _game.systemVariableMaster.ScreenGuild.GUILD_SELECT = ECUTID.OPENING_01;
        OpenGuild();
        Press("_guildSelect");
        Assert.Equal(new[] { ESCREEN.GUILD, ESCREEN.SELECTGUILD }, _game.CURRENT_SCREENs);

        // One guild is in the master, so the button found is the Fairy Tail one whose id the save
        // is expected to store.
        Object.FindObjectOfType<GUILDBUTTAN.GiludButtanManager>().GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(EventSystem.current));
        FrameLoop.Run(90);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.GUILD }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<SelectGuildManager>());
        Assert.Equal(GUILD.EGUILDID.GL_FAIRYTAIL, _game.GetSaveData().EGUILDADDR);
    }

    [Fact]
    public void TheAmuletInfoListsTheAcquiredAmuletsAndClosesBack()
    {
        GuildScreens();
        _game.systemVariableMaster.ScreenGuild.AMULET_INFO = ECUTID.OPENING_01;
        var amulet = MainScene.Filled(new AMULET.Amulet { ID = AMULET.EAMULETID.AM_046, ICON = new Sprite() });
        amulet.AMULETVALUES.Add(MainScene.Filled(new AMULET.AmuletValue { eAMULETYTYPE = AMULET.EAMULETYTYPE.LUCKY }));
        _game.amuletMaster.Amulets.Add(amulet);
        // A second amulet in the master that the save has not acquired; the icon checked must show
        // the acquired one's sprite.
        _game.amuletMaster.Amulets.Add(MainScene.Filled(new AMULET.Amulet { ID = AMULET.EAMULETID.AM_000_01 }));
        _game.GetSaveData().AcquiredAmulets.Add(amulet.ID);
        OpenGuild();

        Press("_amulet");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.GUILD, ESCREEN.AMULETINFO }, _game.CURRENT_SCREENs);
        var icon = Object.FindObjectOfType<AMURETICON.AmuletIconManager>();
        Assert.Same(amulet.ICON, ScenePrefabs.Part(icon, "_imageAbilityIcon").GetComponent<Image>().sprite);
        // Opening the list selects the icon, so keyboard or gamepad input starts on it.
        Assert.Same(icon.gameObject, EventSystem.current.currentSelectedGameObject);

        Back("ScreenAmuletInfo/_button_Cancel");

        Assert.Equal(new[] { ESCREEN.GUILD }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<AMULET.AmuletInfoManager>());
    }

    [Fact]
    public void TheGuildShowsItsNoticesOneAPressAndClosesThem()
    {
        GuildScreens();
        // A new member and the amulet that came with it.
        var amulet = MainScene.Filled(new AMULET.Amulet { ID = AMULET.EAMULETID.AM_046, ICON = new Sprite() });
        amulet.AMULETVALUES.Add(MainScene.Filled(new AMULET.AmuletValue { eAMULETYTYPE = AMULET.EAMULETYTYPE.LUCKY }));
        _game.amuletMaster.Amulets.Add(amulet);
        // Two notices: the character's shows first, with its text from the
        // SYSTEM_INFO_ADD_CHARA_DESC entry; the amulet's waits.
        _game.GetSaveData().AddInfomation(INFO.EINFO_TYPE.ADD_CHARA, ECHARAID.CH_Natsu);
        _game.GetSaveData().AddInfomation(INFO.EINFO_TYPE.ADD_AMULET, ECHARAID.CH_None, amulet.ID);
        _text.AddEntry("SYSTEM_INFO_ADD_CHARA_DESC", "A new member");

        OpenGuild();

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.GUILD, ESCREEN.INFO }, _game.CURRENT_SCREENs);
        Assert.Equal("A new member", GameObject.Find("ScreenInfomation/_TextDescription").GetComponent<TextMeshProUGUI>().text);
        // Showing a notice takes it off the save's list, so one remains while the first is on
        // screen.
        Assert.Single(_game.GetSaveData().infomationDatas);

        // The first close brings up the amulet notice with its icon and empties the list; the
        // second close returns to the guild.
        Press("ScreenInfomation/_ButtonClose");

        Assert.Null(FrameLoop.LastException);
        Assert.Same(amulet.ICON, ScenePrefabs.Part(Object.FindObjectOfType<AMURETICON.AmuletIconManager>(), "_imageAbilityIcon").GetComponent<Image>().sprite);
        Assert.Empty(_game.GetSaveData().infomationDatas);

        Back("ScreenInfomation/_ButtonClose");

        Assert.Equal(new[] { ESCREEN.GUILD }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<INFO.InfomationManager>());
    }

    // The dungeon a reward is given in, opened as the character select opens it: a solo quest of one floor of plain
    // rooms, for a player who has read the dungeon's tutorial pages.
    void Dungeon()
    {
        // One solo floor of five steps whose only room type is NONE, with a room event of that id
        // and one dungeon, difficulty and LIFE lacrima entry for the dungeon to read.
        var quest = MainScene.Filled(new QUEST.Quest { ID = QUEST.EQUESTID.QS_GATE, eQUESTTYPE = QUEST.EQUESTTYPE.SOLO, StartFloor = 1, MaxFloor = 1 });
        quest.QUESTDETAILs.Add(new QUEST.QuestDetails { FloorNumber = 1, MAXSTEPS = 5, MaxLacrima = 99 });
        quest.QUESTDETAILs[0].eROOMTYPEs.Add(new QUEST.QuestRoomTypeDetails { eROOMTYPE = EV.EROOMTYPE.NONE });
        _game.questMaster.Quests.Add(quest);
        _game.roomEventMaster.EVENTs.Add(new EV.RoomEvent { ID = EV.EROOMTYPE.NONE });
        _game.dungeonMaster.DGs.Add(new DUN.Dungeon());
        _game.difficultyMaster.Difficultys.Add(new DIFF.Difficulty());
        _game.lacrimaMaster.Lacrimas.Add(new LA.Lacrima { ID = LA.ELACRIMAID.LIFE });
        var save = _game.GetSaveData();
        // Each tutorial goes into both the master and the save as read, so no tutorial screen
        // blocks the dungeon.
        foreach (var id in new[] { TUT.TUTORIALID.TR_DUNGEON_003, TUT.TUTORIALID.TR_QUEST_006, TUT.TUTORIALID.TR_DUNGEON_009, TUT.TUTORIALID.TR_DUNGEON_010 })
        {
            _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = id });
            save.tutorials.Add(new SaveData.TutorialState { ID = id, Read = true });
        }
        // Initializes the playable characters and makes them the party, then opens the battle UI
        // before the dungeon screen, as the character select does.
        UtilityManager.Ins.CharaInit(save.PlayableCharacters);
        save.charaDatas = save.PlayableCharacters;
        _game.OpenBDUIScreen();
        _game.OpenDungeonScreen(new DUNGEON.DungeonManager_In { eQUESTID = quest.ID, startfloor = quest.StartFloor });
        FrameLoop.Run(180);
    }

    [Fact]
    public void TakingAllOfAJewelRewardAddsItToTheSaveAndClosesTheScreen()
    {
        Dungeon();
        // 20 held plus the reward's 50 gives the 70 checked after the press.
        _game.GetSaveData().JEWEL = 20;
        var closed = 0;
        var input = new RewardManager_In { eRewardType = eRewardType.Nomal, rewardDatas = new List<QUEST.RewardData> { new QUEST.RewardData { eREWARDTYPE = QUEST.EREWARDTYPE.JEWEL, NUM = 50 } } };
        // Counts closes of the reward screen; one press of the take-all entry is expected to close
        // it once.
        input.EndEvent.AddListener(() => closed++);

        _game.OpenReward(input);
        // Past the second's input lock that opening a screen sets.
        FrameLoop.Run(90);
        // The reward opens on top of the dungeon and, once closed, leaves the dungeon as the only
        // screen.
        Assert.Equal(new[] { ESCREEN.DUGEON, ESCREEN.REWARD }, _game.CURRENT_SCREENs);
        Assert.NotNull(GameObject.Find("ScreenReward/_layoutReward/RewardPanel0"));

        Press("ScreenReward/_ButtonAllGet");

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(70, _game.GetSaveData().JEWEL);
        Assert.Equal(1, closed);
        Assert.Equal(new[] { ESCREEN.DUGEON }, _game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<RewardManager>());
    }
}
