/*
 * Tests run GameManager's result and rest screens through a simulated frame loop. Each test builds
 * the main scene with its masters emptied and adds only the entries it needs. It starts a new game
 * in slot 1, fills the save data, opens a screen and runs frames. It then checks the save data,
 * the screen stack CURRENT_SCREENs and the scene's objects. The constructor's setup is shared by
 * every test: a hero, a guild and a difficulty are registered before the title closes and NewGame
 * runs. Status builds the hero's status panel and must run before the rest screen opens.
 */
using System.Collections.Generic;
using System.Linq;
using CALBETEC.UI;
using CHAR;
using COMDATA;
using DUNRANK;
using QUEST;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// The screens a dungeon ends on, as GameManager opens them: the result screen, which counts the finished
// dungeon's points into the rank and its rewards, and the rest screen.
public class RestResultTest : SceneTest
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own freshly
    /// built game.
    /// </summary>
    readonly GameManager _game;
    /// <summary>
    /// The new game's save data; the tests write to it directly before a screen is opened, then
    /// read the screen's results back from it.
    /// </summary>
    readonly SaveData _save;

    public RestResultTest()
    {
        // OwnEntries empties every master's tables but the system variables, so the lines below
        // add the only character, guild and difficulty the game can see.
        _game = OwnEntries(MainScene.Build());
        _game.charaMaster.Charas.Add(MainScene.Filled(new Chara { ID = ECHARAID.CH_Natsu, HP = 40, MP = 5 }));
        _game.guildMaster.Guilds.Add(MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL }));
        _game.difficultyMaster.Difficultys.Add(MainScene.Filled(new DIFF.Difficulty()));
        // Sixty frames let the scene start before the title is closed and a game begun.
        FrameLoop.Run(60);
        _game.CloseTitleScreen();
        // NewGame(1) needs the character and guild entries added above.
        _game.NewGame(1);
        _save = _game.GetSaveData();
        UtilityManager.Ins.CharaInit(_save.PlayableCharacters);
        // charaDatas is set to the same list object as PlayableCharacters, so a change to the hero
        // through one is seen through the other.
        _save.charaDatas = _save.PlayableCharacters;
    }

    // A team quest cleared with 3 lanterns left, each worth 10 points: rank 1 ends at 20 points, rank 2 at 40
    // and gives an amulet slot. The 30 points take the rank to 2 with 10 into it, and the slot is given.
    [Fact]
    public void AClearedDungeonsResultCountsItsPointsIntoTheRankAndReturns()
    {
        // The quest and the dungeon are MULTI, which matches the MULTI_RankBounus list the lantern
        // points are registered in.
        _game.questMaster.Quests.Add(MainScene.Filled(new Quest { ID = EQUESTID.QS_GATE, eQUESTTYPE = EQUESTTYPE.MULTI }));
        var ranks = _game.dungeonRankTableMaster;
        // Only rank 1 gets a cost row, DCost 20; the rank-2 reward row below is what grants the
        // amulet slot.
        ranks.RankTables.Add(new DungeonRankTable { RANK = 1, DCost = 20 });
        ranks.RewadTable.Add(new RewadTable { RANK = 2, rANK_REWARD_TYPEl = RANK_REWARD_TYPE.SLOT });
        // Points per remaining lantern; with CurrentLantan 3 the dungeon is worth 3 × 10 = 30.
        ranks.dPointTables.Add(new DPointTable { ID = EGUNGEONPOINTID.DR_REST_LANTAN, POINT = 10 });
        _game.systemVariableMaster.ScreenResult.MULTI_RankBounus.Add(EGUNGEONPOINTID.DR_REST_LANTAN);
        var dungeon = _save.currentDungeon;
        (dungeon.qUESTID, dungeon.eQUESTTYPE, dungeon.CurrentLantan) = (EQUESTID.QS_GATE, EQUESTTYPE.MULTI, 3);
        // The dungeon's point counter is built from the same table row it counts.
        dungeon.dPoints.Add(ranks.dPointTables[0].DCounterInit(ranks.dPointTables[0]));
        // The dungeon is listed as cleared so the result screen counts it.
        _save.CleraDungeonDatas.Add(dungeon);
        _save.lacrimaDatas = new List<LacrimaData> { new LacrimaData { eLACRIMAID = LA.ELACRIMAID.LIFE } };
        // The temp quest data carries the difficulty in and receives ResultPoint out.
        _save.tmpQuestData = new TempQuestData { Difficulty = _game.difficultyMaster.Difficultys[0] };
        // The slot count is read before the result screen so the check is relative: one slot more.
        var slots = _save.AmuletSlot;
        // The BDUI screen is open before the result screen, yet afterwards CURRENT_SCREENs holds
        // RESULT alone.
        _game.OpenBDUIScreen();
        var closed = 0;
        // GameResult true is the cleared case; the listener counts how many times EndEvent fires.
        var input = new ResultManager_in { GameResult = true, EndEvent = new UnityEvent() };
        input.EndEvent.AddListener(() => closed++);

        _game.OpenResultScreen(input);
        // 900 frames let the screen finish its counting before anything is read.
        FrameLoop.Run(900);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.RESULT }, _game.CURRENT_SCREENs);
        // Trace: 30 points ≥ 20 passes rank 1, so rank is 2; RankPoint below keeps the whole 30,
        // not the remainder.
        Assert.Equal(2, _save.Rank);
        Assert.Equal(30, _save.RankPoint);
        Assert.Equal(slots + 1, _save.AmuletSlot);
        Assert.Equal(30, _save.tmpQuestData.ResultPoint);
        // The screen's rank text shows the new rank, not the old one.
        Assert.Equal("2", ScenePrefabs.Part(Object.FindObjectOfType<ResultManager>(), "_textRank").GetComponent<TMPro.TextMeshProUGUI>().text);

        // The OK shortcut's key.
        Key(ScenePrefabs.Part(Object.FindObjectOfType<ResultManager>(), "_button_OK")).Trigger();
        // Ten frames after the key let the screen close.
        FrameLoop.Run(10);

        Assert.Null(FrameLoop.LastException);
        // EndEvent fired once, the stack is empty and the ResultManager object is gone.
        Assert.Equal(1, closed);
        Assert.Empty(_game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<ResultManager>());
    }

    // The hero's status panel, as the dungeon adds it to the BDUI screen's status panel (DungeonManager.InitBcUICharaStatusCanvas):
    // the dungeon screen's status prefab, instantiated.
    internal static void Status(CharaData hero)
    {
        // The dungeon prefab itself is not instantiated; only its status prefab part is cloned.
        var dungeon = AssetRegistry.Get<GameObject>("Assets/Resource/Prefab/ScreenDungeon.prefab").GetComponent<DUNGEON.DungeonManager>();
        var status = Object.Instantiate(ScenePrefabs.Part(dungeon, "_bDUIStatusPrefab"));
        // The clone is added to BDUIManager's list of status prefabs as well as placed under its
        // status panel.
        BDUIManager.Ins.GetBDUIStatusPrefabs().Add(status);
        // worldPositionStays false keeps the clone's local layout under the new parent before it
        // is zeroed.
        status.transform.SetParent(BDUIManager.Ins.GetUIObject(EUIOBJ.CHARASTATUS).transform, false);
        status.transform.localPosition = Vector3.zero;
        status.GetComponent<BDUIStatusManager>().Init(EQUESTTYPE.SOLO, hero);
    }

    // Learning the grid's open centre in the rest screen after a fight: the ability is the hero's, its HP
    // raised by the ability's value and its lacrima cost paid; closing hands back to the screen below.
    [Fact]
    public void LearningAnAbilityInTheRestScreenRaisesTheHerosHpAndPaysItsCost()
    {
        // Skip(1) leaves out the enum's first value and Take(25) fills a 5 × 5 grid. Each ability
        // costs 4 and raises HP by 10.
        var abilities = System.Enum.GetValues<ABILITY.EABILITID>().Skip(1).Take(25).ToArray();
        foreach (var id in abilities)
            _game.abilityMaster.ABILITIES.Add(MainScene.Filled(new ABILITY.Ability { ID = id, COST = 4, VALUE = 10, eVALUTYPE = ABILITY.EABILITYTYPE.HP }));
        // A player who has read the rest screen's tutorial pages.
        var read = new[] { TUT.TUTORIALID.TR_DUNGEON_007, TUT.TUTORIALID.TR_DUNGEON_010 };
        // Both the master entries and read save states are added for the two tutorial pages.
        _game.tutorialMaster.Tutorials.AddRange(read.Select(id => new TUT.Tutorial { ID = id }));
        _save.tutorials.AddRange(read.Select(id => new SaveData.TutorialState { ID = id, Read = true }));
        var hero = _save.charaDatas[0];
        var lacryma = hero.PlayerData.currentLacryma;
        // MATRIX_ID runs 1 to 25 in the same order as abilities, so icon 12 holds abilities[12],
        // at MATRIX_ID 13.
        for (int i = 0; i < 25; i++) lacryma.AbilityMatrices.Add(new ABILITY.AbilityMatrix { MATRIX_ID = i + 1, ID = abilities[i] });
        // Six LIFE lacrimas against a cost of 4 leave 6 − 4 = 2, the number checked after
        // learning.
        _save.lacrimaDatas = new List<LacrimaData> { new LacrimaData { eLACRIMAID = LA.ELACRIMAID.LIFE, Number = 6 } };
        _game.OpenBDUIScreen();
        // The status panel exists before the rest screen opens.
        Status(hero);
        // HP before learning; the check adds the ability's VALUE of 10 to it.
        var hp = hero.Hp;
        var closed = 0;
        var input = new RestManager.RestViewData { ViewMode = RestManager.EVIEW_MODE.EDITMODE, EndEvent = new UnityEvent() };
        input.CharaDatas.Add(hero);
        input.EndEvent.AddListener(() => closed++);

        _game.OpenRestScreen(input);
        FrameLoop.Run(30);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.REST }, _game.CURRENT_SCREENs);

        // Index 12 is the grid's middle: row 2, column 2, 2 × 5 + 2.
        var centre = Object.FindObjectOfType<AbilityMatrixManager>().GetIcons()[12];
        centre.GetComponent<ABILITYICON.AbilityIconManager>().GetGetButton().OnSubmit(null);
        FrameLoop.Run(60);

        Assert.Null(FrameLoop.LastException);
        // Learning adds the ability to the hero's lacryma, raises HP by 10 and takes 4 lacrimas.
        Assert.Contains(abilities[12], lacryma.AbilityIds);
        Assert.Equal(hp + 10, hero.Hp);
        Assert.Equal(2, _save.lacrimaDatas[0].Number);

        // Closing runs EndEvent once and empties the stack.
        ScenePrefabs.Part(Object.FindObjectOfType<RestManager>(), "_buttonClose").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(10);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(1, closed);
        Assert.Empty(_game.CURRENT_SCREENs);
    }

    // The hero's deck bonuses on the rest screen: one its deck reaches is drawn lit (full alpha), one it does not, faded.
    [Fact]
    public void TheRestScreenLightsTheDeckBonusesTheDeckReaches()
    {
        // The first non-zero deck bonus id, used for both level rows.
        var reached = (DECK.EDECKBONUSID)1;
        _game.deckBonusMaster.DBs.Add(new DECK.DeckBonus { ID = reached });
        // Level 1 needs 0 cards, so any deck reaches it; level 2 needs 99, which this deck does
        // not.
        _game.charaMaster.Charas[0].DECKBONUSs.Add(new DeckBosnuTable { Lv = 1, eDECKBONUSID = reached, CardCount = 0 });
        _game.charaMaster.Charas[0].DECKBONUSs.Add(new DeckBosnuTable { Lv = 2, eDECKBONUSID = reached, CardCount = 99 });
        var abilities = System.Enum.GetValues<ABILITY.EABILITID>().Skip(1).Take(25).ToArray();
        // The 25 abilities keep default values; only the matrix has to be filled for the screen to
        // open.
        _game.abilityMaster.ABILITIES.AddRange(abilities.Select(id => MainScene.Filled(new ABILITY.Ability { ID = id })));
        _save.charaDatas[0].PlayerData.currentLacryma.AbilityMatrices.AddRange(abilities.Select((id, i) => new ABILITY.AbilityMatrix { MATRIX_ID = i + 1, ID = id }));
        var read = new[] { TUT.TUTORIALID.TR_DUNGEON_007, TUT.TUTORIALID.TR_DUNGEON_010 };
        _game.tutorialMaster.Tutorials.AddRange(read.Select(id => new TUT.Tutorial { ID = id }));
        _save.tutorials.AddRange(read.Select(id => new SaveData.TutorialState { ID = id, Read = true }));
        _save.lacrimaDatas = new List<LacrimaData> { new LacrimaData { eLACRIMAID = LA.ELACRIMAID.LIFE } };
        _game.OpenBDUIScreen();
        var input = new RestManager.RestViewData { ViewMode = RestManager.EVIEW_MODE.EDITMODE, EndEvent = new UnityEvent() };
        input.CharaDatas.Add(_save.charaDatas[0]);

        _game.OpenRestScreen(input);
        FrameLoop.Run(30);

        Assert.Null(FrameLoop.LastException);
        // FindObjectsOfType gives no order, so the icons are sorted by name before the first two
        // are compared.
        var icons = Object.FindObjectsOfType<DeckBonusIconManager>().OrderBy(i => i.name);
        // Lit level 1 at alpha 1, faded level 2 at 0.5.
        Assert.Equal(new[] { 1f, 0.5f }, icons.Take(2).Select(i => ScenePrefabs.Part(i, "_imageIcon").GetComponent<CanvasGroup>().alpha));
    }
}
