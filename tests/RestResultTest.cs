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
    readonly GameManager _game;
    readonly SaveData _save;

    public RestResultTest()
    {
        _game = OwnEntries(MainScene.Build());
        _game.charaMaster.Charas.Add(MainScene.Filled(new Chara { ID = ECHARAID.CH_Natsu, HP = 40, MP = 5 }));
        _game.guildMaster.Guilds.Add(MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL }));
        _game.difficultyMaster.Difficultys.Add(MainScene.Filled(new DIFF.Difficulty()));
        FrameLoop.Run(60);
        _game.CloseTitleScreen();
        _game.NewGame(1);
        _save = _game.GetSaveData();
        UtilityManager.Ins.CharaInit(_save.PlayableCharacters);
        _save.charaDatas = _save.PlayableCharacters;
    }

    const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

    static void Add<T>(Component owner, params string[] parts) where T : Component
    {
        foreach (var part in parts) ScenePrefabs.Part(owner, part).AddComponent<T>();
    }

    // The BDUI screen with the panels the result, rest and deck edit screens read.
    internal static GameObject BDUIPrefab() => ScenePrefabs.Prefab<BDUIManager>("ScreenBDUI", bdui =>
    {
        var entries = (System.Collections.IList)typeof(BDUIManager).GetField("_uiObjects", Any).GetValue(bdui);
        foreach (var id in new[] { EUIOBJ.MENU, EUIOBJ.LACRIMA, EUIOBJ.SYSTEMMESSAGE, EUIOBJ.CHARASTATUS, EUIOBJ.ITEM })
        {
            var panel = new GameObject(id.ToString());
            panel.transform.SetParent(bdui.transform);
            panel.AddComponent<CanvasGroup>();
            if (id == EUIOBJ.LACRIMA) ScenePrefabs.Attach<BDUILacrimaManager>(panel);
            if (id == EUIOBJ.SYSTEMMESSAGE) ScenePrefabs.Attach<BDUISystemMessage>(panel);
            if (id == EUIOBJ.CHARASTATUS) panel.AddComponent<Canvas>();
            var entry = System.Activator.CreateInstance(typeof(BDUIManager).GetNestedType("UIObject", Any));
            MainScene.Set(entry, "eUIOBJ", id);
            MainScene.Set(entry, "OBJ", panel);
            entries.Add(entry);
        }
    }).gameObject;

    // A team quest cleared with 3 lanterns left, each worth 10 points: rank 1 ends at 20 points, rank 2 at 40
    // and gives an amulet slot. The 30 points take the rank to 2 with 10 into it, and the slot is given.
    [Fact]
    public void AClearedDungeonsResultCountsItsPointsIntoTheRankAndReturns()
    {
        _game.questMaster.Quests.Add(MainScene.Filled(new Quest { ID = EQUESTID.QS_GATE, eQUESTTYPE = EQUESTTYPE.MULTI }));
        var ranks = _game.dungeonRankTableMaster;
        ranks.RankTables.Add(new DungeonRankTable { RANK = 1, DCost = 20 });
        ranks.RewadTable.Add(new RewadTable { RANK = 2, rANK_REWARD_TYPEl = RANK_REWARD_TYPE.SLOT });
        ranks.dPointTables.Add(new DPointTable { ID = EGUNGEONPOINTID.DR_REST_LANTAN, POINT = 10 });
        _game.systemVariableMaster.ScreenResult.MULTI_RankBounus.Add(EGUNGEONPOINTID.DR_REST_LANTAN);
        var dungeon = _save.currentDungeon;
        (dungeon.qUESTID, dungeon.eQUESTTYPE, dungeon.CurrentLantan) = (EQUESTID.QS_GATE, EQUESTTYPE.MULTI, 3);
        dungeon.dPoints.Add(ranks.dPointTables[0].DCounterInit(ranks.dPointTables[0]));
        _save.CleraDungeonDatas.Add(dungeon);
        _save.lacrimaDatas = new List<LacrimaData> { new LacrimaData { eLACRIMAID = LA.ELACRIMAID.LIFE } };
        _save.tmpQuestData = new TempQuestData { Difficulty = _game.difficultyMaster.Difficultys[0] };
        var slots = _save.AmuletSlot;
        MainScene.Set(_game, "_screenBDUIPrefab", BDUIPrefab());
        _game.OpenBDUIScreen();
        var closed = 0;
        var input = new ResultManager_in { GameResult = true, EndEvent = new UnityEvent() };
        input.EndEvent.AddListener(() => closed++);

        _game.OpenResultScreen(input);
        FrameLoop.Run(900);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.RESULT }, _game.CURRENT_SCREENs);
        Assert.Equal(2, _save.Rank);
        Assert.Equal(30, _save.RankPoint);
        Assert.Equal(slots + 1, _save.AmuletSlot);
        Assert.Equal(30, _save.tmpQuestData.ResultPoint);
        Assert.Equal("2", ScenePrefabs.Part(Object.FindObjectOfType<ResultManager>(), "_textRank").GetComponent<TMPro.TextMeshProUGUI>().text);

        // The OK shortcut, as its input presses the OK button.
        ScenePrefabs.Part(Object.FindObjectOfType<ResultManager>(), "_button_OK").GetComponent<Button>().onClick.Invoke();
        FrameLoop.Run(10);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(1, closed);
        Assert.Empty(_game.CURRENT_SCREENs);
        Assert.Null(Object.FindObjectOfType<ResultManager>());
    }

    // The hero's status panel that the dungeon put on the BDUI screen's status panel.
    internal static void Status(CharaData hero)
    {
        var status = ScenePrefabs.SceneObject<BDUIStatusManager>(m =>
        {
            ScenePrefabs.Attach<BDUIMpManager>(ScenePrefabs.Part(m, "_uiMpGridLayout"));
            Add<Image>(m, "_uiCharacterChangePanel", "_imageUiFace", "_imageUiFace_shadow_A", "_imageUiFace_shadow_B", "_SelectedObj");
            Add<Coffee.UIExtensions.UIGradient>(m, "_imageUiFace");
            Add<GridLayoutGroup>(m, "_baffDebuffIconArea");
            Add<Canvas>(m, "_baffDebuffIconArea");
            Add<ParticleSystem>(m, "_hpGlowFxPrefab");
        });
        status.Init(EQUESTTYPE.SOLO, hero);
        status.transform.SetParent(BDUIManager.Ins.GetUIObject(EUIOBJ.CHARASTATUS).transform);
        BDUIManager.Ins.GetBDUIStatusPrefabs().Add(status.gameObject);
    }

    // Learning the grid's open centre in the rest screen after a fight: the ability is the hero's, its HP
    // raised by the ability's value and its lacrima cost paid; closing hands back to the screen below.
    [Fact]
    public void LearningAnAbilityInTheRestScreenRaisesTheHerosHpAndPaysItsCost()
    {
        var abilities = System.Enum.GetValues<ABILITY.EABILITID>().Skip(1).Take(25).ToArray();
        foreach (var id in abilities)
            _game.abilityMaster.ABILITIES.Add(MainScene.Filled(new ABILITY.Ability { ID = id, COST = 4, VALUE = 10, eVALUTYPE = ABILITY.EABILITYTYPE.HP }));
        // A player who has read the rest screen's tutorial pages.
        var read = new[] { TUT.TUTORIALID.TR_DUNGEON_007, TUT.TUTORIALID.TR_DUNGEON_010 };
        _game.tutorialMaster.Tutorials.AddRange(read.Select(id => new TUT.Tutorial { ID = id }));
        _save.tutorials.AddRange(read.Select(id => new SaveData.TutorialState { ID = id, Read = true }));
        var hero = _save.charaDatas[0];
        var lacryma = hero.PlayerData.currentLacryma;
        for (int i = 0; i < 25; i++) lacryma.AbilityMatrices.Add(new ABILITY.AbilityMatrix { MATRIX_ID = i + 1, ID = abilities[i] });
        _save.lacrimaDatas = new List<LacrimaData> { new LacrimaData { eLACRIMAID = LA.ELACRIMAID.LIFE, Number = 6 } };
        MainScene.Set(_game, "_screenBDUIPrefab", BDUIPrefab());
        _game.OpenBDUIScreen();
        Status(hero);
        var hp = hero.Hp;
        var closed = 0;
        var input = new RestManager.RestViewData { ViewMode = RestManager.EVIEW_MODE.EDITMODE, EndEvent = new UnityEvent() };
        input.CharaDatas.Add(hero);
        input.EndEvent.AddListener(() => closed++);

        _game.OpenRestScreen(input);
        FrameLoop.Run(30);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.REST }, _game.CURRENT_SCREENs);

        var centre = Object.FindObjectOfType<AbilityMatrixManager>().GetIcons()[12];
        centre.GetComponent<ABILITYICON.AbilityIconManager>().GetGetButton().onClick.Invoke();
        FrameLoop.Run(60);

        Assert.Null(FrameLoop.LastException);
        Assert.Contains(abilities[12], lacryma.AbilityIds);
        Assert.Equal(hp + 10, hero.Hp);
        Assert.Equal(2, _save.lacrimaDatas[0].Number);

        ScenePrefabs.Part(Object.FindObjectOfType<RestManager>(), "_buttonClose").GetComponent<Button>().onClick.Invoke();
        FrameLoop.Run(10);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(1, closed);
        Assert.Empty(_game.CURRENT_SCREENs);
    }
}
