/*
 * Each fact fills a few master tables and save data fields, opens one record screen through
 * GameManager, runs frames and then reads the shown texts, icon states and selected object. It
 * finishes by pressing or clicking the screen's close button. The constructor leaves a new game
 * with no screen open, which the asserts that CURRENT_SCREENs holds only the opened screen depend
 * on. _ended is the one counter that the facts' end events raise, and Closed checks it. Seen
 * registers a screen's tutorial before the open call, so the screen shows its content directly.
 */
using System.Collections.Generic;
using ACH;
using COMDATA;
using DUNRANK;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The record screens a new game's save data opens, as the program joins them through GameManager's Open*/Close*:
// the rank bonus, the achievements, the library, the log and the quest board, each shown from one or two master
// entries and closed back.
public class RecordScreensTest : SceneTest
{
    /// <summary>
    /// Set up fresh for each fact, since xUnit builds a new class instance per test; entries added
    /// in one fact never reach another.
    /// </summary>
    readonly GameManager _game;
    /// <summary>
    /// Number of times the opened screen's end event ran; Closed expects exactly 1, so a close that
    /// fires twice or not at all fails.
    /// </summary>
    int _ended;

    public RecordScreensTest()
    {
        _game = OwnEntries(MainScene.Build());
        _game.charaMaster.Charas.Add(MainScene.Filled(new CHAR.Chara { ID = CHAR.ECHARAID.CH_Natsu }));
        _game.guildMaster.Guilds.Add(MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL }));
        // Frames run before the title screen is closed and NewGame(1) builds the save data that
        // every fact reads and writes through GetSaveData.
        FrameLoop.Run(60);
        _game.CloseTitleScreen();
        _game.NewGame(1);
    }

    // An entry's pointer click, as the screens hook it (UtilityManager.AddEventListenerOnButton).
    static void Click(string entry)
    {
        // The event data is built on the current EventSystem; 30 frames then let the screen's
        // close finish before the caller asserts.
        GameObject.Find(entry).GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(EventSystem.current));
        FrameLoop.Run(30);
    }

    // A tutorial in the master, already taken into the save data, so that the screen opens without it.
    void Seen(TUT.TUTORIALID id)
    {
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = id });
        // Adding the tutorial to the master alone would leave it unseen; AddTutorial also records
        // it in the save data.
        UtilityManager.Ins.AddTutorial(new List<TUT.TUTORIALID> { id });
    }

    /// <summary>
    /// Button.OnSubmit does not read its event data, so null is enough; it fires onClick only while
    /// the button is active and interactable.
    /// </summary>
    static void Press(string entry)
    {
        GameObject.Find(entry).GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(30);
    }

    // The screen closed back to none, its end event run once.
    void Closed<T>() where T : Object
    {
        // Checked first, so an exception during the close is reported rather than the count or
        // screen mismatch it would cause.
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(1, _ended);
        Assert.Empty(_game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<T>());
    }

    /// <summary>
    /// GameObject.Find treats the slashes as a hierarchy path and finds only active objects, so a
    /// hidden text fails here with a null reference.
    /// </summary>
    static string Text(string entry) => GameObject.Find(entry).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void RankBonusShowsThePointsToTheNextRankAndItsRewardsAndClosesBack()
    {
        // Rank 2 is reached at 100 points and rank 3 at 250; rank 2 and rank 3 give an amulet slot.
        var table = _game.dungeonRankTableMaster;
        // Each row's DCost is the cost of leaving that rank: 100 from rank 1 to 2, then 150 from
        // rank 2 to 3, 250 in all.
        table.RankTables.Add(new DungeonRankTable { RANK = 1, DCost = 100 });
        table.RankTables.Add(new DungeonRankTable { RANK = 2, DCost = 150 });
        table.RewadTable.Add(new RewadTable { RANK = 2, rANK_REWARD_TYPEl = RANK_REWARD_TYPE.SLOT });
        table.RewadTable.Add(new RewadTable { RANK = 3, rANK_REWARD_TYPEl = RANK_REWARD_TYPE.SLOT });
        _game.GetSaveData().Rank = 2;
        // At 180 points in rank 2, the next rank needs 250 - 180 = 70 more, the value asserted
        // below.
        _game.GetSaveData().RankPoint = 180;
        Seen(TUT.TUTORIALID.TR_QUEST_002);
        var input = new RankBonusManager_In();
        input.EndEvent.AddListener(() => _ended++);

        _game.OpenRankBonusScreen(input);
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.RANKBONUS }, _game.CURRENT_SCREENs);
        Assert.Equal("2", Text("ScreenRankBonus/_textRank"));
        // 70 is the 250 total for rank 3 minus the 180 held.
        Assert.Equal("70", Text("ScreenRankBonus/_textNextRankPoint"));
        var bar = ScenePrefabs.Part(RankBonusManager.Ins, "_uiDPSlider").GetComponent<Slider>();
        // The bar spans rank 2's own step, DCost 150, and is filled by the 80 points earned past
        // the 100 that reached rank 2.
        Assert.Equal((150f, 80f), (bar.maxValue, bar.value));
        var icons = Object.FindObjectsOfType<ICON.IconManager>();
        Assert.Equal(new[] { ICON.EICONSTATUS.OPEND, ICON.EICONSTATUS.EARNED }, System.Array.ConvertAll(icons, i => i.IconViewData.Status));
        // The screen opens with the second icon selected.
        Assert.Same(icons[1].gameObject, EventSystem.current.currentSelectedGameObject);

        Click("ScreenRankBonus/_button_OK");

        Closed<RankBonusManager>();
    }

    /// <summary>
    /// A play time achievement with a single tier, reached at the given target.
    /// </summary>
    static Achieve Achievement(EACHIEVE id, int target) =>
        MainScene.Filled(new Achieve { ID = id, eCONDITION = ECONDITION.PLAY_TIME, RankValue = new List<AchieveRankValue> { MainScene.Filled(new AchieveRankValue { Value = target }) } });

    [Fact]
    public void AchievementsListTheShownEntriesCountTheAchievedAndCloseBack()
    {
        // Two achievements, the first held at its only level.
        _game.achieveMaster.Achieves.Add(Achievement(EACHIEVE.AC_SEVENTH, 10));
        _game.achieveMaster.Achieves.Add(Achievement(EACHIEVE.AC_QUEST_SUCSESS_DENSOLO, 5));
        // Only AC_SEVENTH is held, so the total reads one achieved of two listed and only the
        // first bar is a success.
        _game.GetSaveData().AcquiredAchieveRecods.Add(new AcquiredAchieveRecod { eACHIEVE = EACHIEVE.AC_SEVENTH, ACHIVE_LEVEL = 1 });
        Seen(TUT.TUTORIALID.TR_QUEST_004);
        var input = new AchieveManager_in();
        input.EndEvent.AddListener(() => _ended++);

        _game.OpenAchieveScreen(input);
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.ARCHIV }, _game.CURRENT_SCREENs);
        Assert.Equal("1/2", Text("ScreenAchieve/_textTotal"));
        var bars = Object.FindObjectsOfType<AchivementBarManager>();
        Assert.Equal(new[] { true, false }, System.Array.ConvertAll(bars, b => b.GetSuccess()));
        Assert.Same(bars[0].gameObject, EventSystem.current.currentSelectedGameObject);

        Click("ScreenAchieve/_buttonCancel");

        Closed<AchieveManager>();
    }

    /// <summary>
    /// A tier counted from solo clears of QS_LABYRINTH at DF_A_Default.
    /// </summary>
    static AchieveRankValue SoloClears(int target) => MainScene.Filled(new AchieveRankValue
    {
        Value = target, eQUESTID = QUEST.EQUESTID.QS_LABYRINTH, eQUESTTYPE = QUEST.EQUESTTYPE.SOLO, eDEFFID = DIFF.EDEFFID.DF_A_Default,
    });

    // A per-character achievement has an entry per playable character, each counted and read from that character's
    // own record; a counter's rate is its exact share of the tier's target.
    [Fact]
    public void AchievementsCountEachCharactersEntryFromItsOwnRecordAndRateTheCounters()
    {
        // Natsu holds both levels (1 and 3 solo clears) with 3 clears; Lucy, who joined, none, with 2 clears.
        // The play time achievement is held at its level of 30, with 20 played.
        var save = _game.GetSaveData();
        // Lucy joins the playable characters, so the per-character AC_SEVENTH lists one bar for
        // Natsu and one for Lucy, three bars in all with the play time one.
        save.PlayableCharacters.Add(new CHAR.CharaData { PlayerData = { eCHARAID = CHAR.ECHARAID.CH_Lucy } });
        _game.achieveMaster.Achieves.Add(MainScene.Filled(new Achieve { ID = EACHIEVE.AC_SEVENTH, eCONDITION = ECONDITION.QUEST_RECORD, CHARACTERFLG = true, RankValue = new List<AchieveRankValue> { SoloClears(1), SoloClears(3) } }));
        _game.achieveMaster.Achieves.Add(Achievement(EACHIEVE.AC_QUEST_SUCSESS_DENSOLO, 30));
        // Level 2 is AC_SEVENTH's last tier (targets 1 and 3), held for Natsu alone through
        // ECHARAID.
        save.AcquiredAchieveRecods.Add(new AcquiredAchieveRecod { eACHIEVE = EACHIEVE.AC_SEVENTH, ACHIVE_LEVEL = 2, ECHARAID = CHAR.ECHARAID.CH_Natsu });
        save.AcquiredAchieveRecods.Add(new AcquiredAchieveRecod { eACHIEVE = EACHIEVE.AC_QUEST_SUCSESS_DENSOLO, ACHIVE_LEVEL = 1 });
        foreach (var (chara, clears) in new[] { (CHAR.ECHARAID.CH_Natsu, 3), (CHAR.ECHARAID.CH_Lucy, 2) })
            save.archiverecord.clearInfoDatas.Add(new ClearInfoData { eQUESTID = QUEST.EQUESTID.QS_LABYRINTH, eDEFFID = DIFF.EDEFFID.DF_A_Default, eCHARAID = chara, ClearNum = clears });
        // 20 played against the tier of 30.
        save.archiverecord.PlyaTime = 20;
        Seen(TUT.TUTORIALID.TR_QUEST_004);

        _game.OpenAchieveScreen(new AchieveManager_in());
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        // Achieved are Natsu's AC_SEVENTH and the play time one; Lucy's AC_SEVENTH is not, giving
        // 2 of 3.
        Assert.Equal("2/3", Text("ScreenAchieve/_textTotal"));
        var bars = Object.FindObjectsOfType<AchivementBarManager>();
        Assert.Equal(new[] { true, false, true }, System.Array.ConvertAll(bars, b => b.GetSuccess()));
        string Shown(AchivementBarManager bar, string part) => ScenePrefabs.Part(bar, part).GetComponent<TextMeshProUGUI>().text;
        // Natsu's 3 clears against the last tier's target of 3 read "3/3".
        Assert.Equal(("3/3", "1/1"), (Shown(bars[0], "_textCount"), Shown(bars[1], "_textCount")));
        // 20 of 30 is 66.67%, shown as 66%, so the rate is cut down to a whole percent, not
        // rounded to 67.
        Assert.Equal("66%", Shown(bars[2], "_textRate"));
    }

    // The library's record tabs, each listing its entries and showing the one moved onto.
    [Fact]
    public void TheLibrarysTabsListTheItemsMagicAndEnemiesShowTheOneMovedOntoAndCloseBack()
    {
        // Two items, the first found; a magic and an enemy, both found, and an unknown enemy; a row of a list holds one slot.
        _game.itemMaster.Items.Add(MainScene.Filled(new ITEM.Item { ID = ITEM.EITEMID.IT_goldenlabyrinthfish }));
        _game.itemMaster.Items.Add(MainScene.Filled(new ITEM.Item { ID = ITEM.EITEMID.IT_Meet_B }));
        _game.magicMaster.MAGICs.Add(MainScene.Filled(new MAGIC.Magic { ID = MAGIC.EMAGICID.MG_SummonAquarius_1, TYPE = MAGIC.EMAGICTYPE.ATTACK }));
        _game.enemyMaster.ENEMYs.Add(MainScene.Filled(new ENEMY.Enemy { ID = ENEMY.EENEMYID.EN_TURTLE, HP = 50 }));
        _game.enemyMaster.ENEMYs.Add(MainScene.Filled(new ENEMY.Enemy { ID = ENEMY.EENEMYID.EN_DEMON }));
        var record = _game.GetSaveData().archiverecord;
        record.ITEMRECORD.Add(ITEM.EITEMID.IT_goldenlabyrinthfish);
        record.EMAGICRECORD.Add(MAGIC.EMAGICID.MG_SummonAquarius_1);
        record.ENEMYRECORD.Add(ENEMY.EENEMYID.EN_TURTLE);
        var input = new LIB.LibraryManager_in();
        input.EndEvent.AddListener(() => _ended++);

        _game.OpenLibraryScreen(input);
        FrameLoop.Run(30);
        Assert.Equal(new[] { ESCREEN.LIBRARY }, _game.CURRENT_SCREENs);
        // One of the two items is in ITEMRECORD, so the item tab counts 1 of 2.
        Assert.Equal("1/2", Text("ScreenLibrary/_textTotal"));
        // Both master items get a slot, the unfound one included.
        Assert.Equal(2, Object.FindObjectsOfType<ITEM.ItemObjManager>().Length);
        MoveOnto<ITEM.ItemObjManager>();
        Assert.NotNull(Object.FindObjectOfType<DBOARD.DescriptionBoardManager>());

        // The right button moves to the magic tab, whose one magic is recorded.
        Press("ScreenLibrary/_button_Right");
        Assert.Equal("1/1", Text("ScreenLibrary/_textTotal"));
        MoveOnto<MagicCommandManager>();
        Assert.NotNull(Object.FindObjectOfType<DBOARD.DescriptionBoardManager>());
        // A second press moves on to the enemy tab.
        Press("ScreenLibrary/_button_Right");
        MoveOnto<LIB.LibEnemyNamePanelManager>(1);
        MoveOnto<LIB.LibEnemyNamePanelManager>();
        // 50 is the HP given to EN_TURTLE, the one enemy in ENEMYRECORD.
        Assert.Equal("50", Text("ScreenLibrary/_EnemyPanel/_textHp"));

        Press("ScreenLibrary/_button_Cancel");

        Closed<LIB.LibraryManager>();
    }

    /// <summary>
    /// Selects the row-th object of type T through its Button; the selection change is what the
    /// screens respond to, and 30 frames let their panels update.
    /// </summary>
    static void MoveOnto<T>(int row = 0) where T : Component
    {
        Object.FindObjectsOfType<T>()[row].GetComponent<Button>().Select();
        FrameLoop.Run(30);
    }

    [Fact]
    public void TheLogRanksTheSavedClearsOfTheFirstQuestAndClosesBack()
    {
        // The first quest at one difficulty, cleared once by Natsu for 300 points.
        _game.questMaster.Quests.Add(MainScene.Filled(new QUEST.Quest { ID = QUEST.EQUESTID.QS_LABYRINTH, DEFAULT_DIFFICULTY = DIFF.EDEFFID.DF_A_Default, eDEFFIDs = { DIFF.EDEFFID.DF_A_Default } }));
        _game.difficultyMaster.Difficultys.Add(MainScene.Filled(new DIFF.Difficulty { ID = DIFF.EDEFFID.DF_A_Default }));
        // A single clear, so it ranks first with its ResultPoint of 300.
        _game.GetSaveData().archiverecord.clearInfoDatas.Add(new ClearInfoData { eQUESTID = QUEST.EQUESTID.QS_LABYRINTH, eDEFFID = DIFF.EDEFFID.DF_A_Default, eCHARAID = CHAR.ECHARAID.CH_Natsu, ResultPoint = 300 });
        var input = new LOG.LogManager_in();
        input.EndEvent.AddListener(() => _ended++);

        // The log screen is opened with the ClearInfoData already in the save data, so its record
        // row is built from it on opening.
        _game.OpenLogfScreen(input);
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.LOG }, _game.CURRENT_SCREENs);
        // Record(Clone) is the row made for that clear under the solo panel.
        Assert.Equal(("1", "300"), (Text("ScreenLog/_soloPanel/Record(Clone)/_textRank"), Text("ScreenLog/_soloPanel/Record(Clone)/_textPointTime")));

        Press("ScreenLog/_button_Cancel");

        Closed<LOG.LogManager>();
    }

    [Fact]
    public void TheQuestBoardsPosterShowsItsOrderAndBothCloseBack()
    {
        // One quest taken on.
        _game.questMaster.Quests.Add(MainScene.Filled(new QUEST.Quest { ID = QUEST.EQUESTID.QS_LABYRINTH, QUESTPAPER = new Sprite() }));
        // Taking the quest on is what puts its poster on the board.
        _game.GetSaveData().eQUESTIDs.Add(QUEST.EQUESTID.QS_LABYRINTH);

        _game.OpenQuestBoardScrean();
        FrameLoop.Run(30);
        var poster = GameObject.Find("ScreenQuestBoard(Clone)/_board/QuestPoster(Clone)");
        // The board opens with the poster selected.
        Assert.Same(poster, EventSystem.current.currentSelectedGameObject);
        Press("ScreenQuestBoard(Clone)/_board/QuestPoster(Clone)");

        Assert.Null(FrameLoop.LastException);
        // The order screen shows the quest's own QUESTPAPER sprite, the same instance, not a copy.
        Assert.Same(_game.questMaster.Quests[0].QUESTPAPER, GameObject.Find("ScreenQuestOrder/_imagePaper").GetComponent<Image>().sprite);

        // The order screen closes first while the board stays open; its cancel then closes the
        // board, which is opened with no input or end event, so Closed is not used.
        Press("ScreenQuestOrder/_button_Cancel");
        Assert.Null(Object.FindObjectOfType<QuestOrderManager>());
        Press("ScreenQuestBoard(Clone)/_button_Cancel");

        Assert.Null(FrameLoop.LastException);
        Assert.Null(Object.FindObjectOfType<QuestBoardManager>());
    }
}
