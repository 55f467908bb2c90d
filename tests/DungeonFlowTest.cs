using System.Collections.Generic;
using System.Linq;
using CHAR;
using COMDATA;
using DUNGEON;
using EV;
using QUEST;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The dungeon as the program runs it: GameManager opens the BDUI and dungeon screens for an accepted
// quest, the dungeon builds its floor and shows its rooms, and the party moves into a room whose event runs.
public class DungeonFlowTest : SceneTest
{
    GameManager _game;
    readonly Quest _quest = new Quest { ID = EQUESTID.QS_GATE, eQUESTTYPE = EQUESTTYPE.SOLO, StartFloor = 1, MaxFloor = 1 };
    readonly List<RoomEvent> _roomEvents = new List<RoomEvent> { new RoomEvent { ID = EROOMTYPE.NONE } };
    static readonly TUT.TUTORIALID[] ReadTutorials =
        { TUT.TUTORIALID.TR_DUNGEON_003, TUT.TUTORIALID.TR_QUEST_006, TUT.TUTORIALID.TR_DUNGEON_009, TUT.TUTORIALID.TR_DUNGEON_010, TUT.TUTORIALID.TR_QUEST_001 };

    // A new game of a player who has read the dungeon's tutorial pages (not the first dungeon).
    public DungeonFlowTest()
    {
        Boot();
        _game.NewGame(1);
        foreach (var id in ReadTutorials) _game.GetSaveData().tutorials.Add(new SaveData.TutorialState { ID = id, Read = true });
    }

    // The main scene with the scene managers the dungeon reads, and every master the game holds as its
    // asset file holds it when it lists nothing, but for the few entries used.
    void Boot()
    {
        _game = OwnEntries(MainScene.Build());
        _game.charaMaster.Charas.Add(new Chara { ID = ECHARAID.CH_Natsu, HP = 40, MP = 5, eABILITIEs = new(), MAGIC_LIST = new(), EAMULETIDs = new() });
        _game.guildMaster.Guilds.Add(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL });
        _game.questMaster.Quests.Add(_quest);
        _game.roomEventMaster.EVENTs = _roomEvents;
        _game.dungeonMaster.DGs.Add(new DUN.Dungeon());
        _game.difficultyMaster.Difficultys.Add(new DIFF.Difficulty());
        _game.lacrimaMaster.Lacrimas.Add(new LA.Lacrima { ID = LA.ELACRIMAID.LIFE });
        foreach (var id in ReadTutorials) _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = id });
        FrameLoop.Run(60);
    }

    // A floor of the quest with its lanterns and room types, drawn by their weights.
    QuestDetails Floor(int number, int lanterns, params (EROOMTYPE type, int prob)[] types)
    {
        var details = new QuestDetails { FloorNumber = number, MAXSTEPS = lanterns, MaxLacrima = 99 };
        foreach (var (type, prob) in types.Prepend((EROOMTYPE.NONE, 0)))
        {
            details.eROOMTYPEs.Add(new QuestRoomTypeDetails { eROOMTYPE = type, ROOMSPROB = prob });
            if (!_roomEvents.Exists(e => e.ID == type))
                _roomEvents.Add(new RoomEvent { ID = type, ROOMLIFEMAX = 1, VALUE = 4 });
        }
        _quest.QUESTDETAILs.Add(details);
        return details;
    }

    // What the character select's entry does last: the chosen party takes its places and GameManager
    // opens the BDUI and the dungeon for the quest.
    void Enter()
    {
        var save = _game.GetSaveData();
        UtilityManager.Ins.CharaInit(save.PlayableCharacters);
        save.charaDatas = save.PlayableCharacters;
        _game.OpenBDUIScreen();
        _game.OpenDungeonScreen(new DungeonManager_In { eQUESTID = _quest.ID, startfloor = _quest.StartFloor });
        FrameLoop.Run(180);
    }

    static DungeonRoomManager Room(Vector2 id) =>
        Object.FindObjectsOfType<DungeonRoomManager>().Single(r => r.RoomData.Id == id);

    // The party moves into the room at id as a tap on its tile does.
    static void MoveTo(Vector2 id)
    {
        Room(id).GetButton().OnSubmit(null);
        FrameLoop.Run(300);
    }

    // The first floor around the start: the four rooms next to it and the road two steps out are empty;
    // the rooms beside that road take the floor's room types once the party is on its way.
    [Fact]
    public void AnAcceptedQuestOpensTheDungeonAndItsRoomsEventsRun()
    {
        Floor(1, 5, (EROOMTYPE.LACRIMA, 1));
        Enter();

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ESCREEN.DUGEON, _game.CURRENT_SCREENs.Last());
        var save = _game.GetSaveData();
        Assert.Equal(5, save.currentDungeon.CurrentLantan);
        var next = new[] { CommonData.RoomDataPos_N, CommonData.RoomDataPos_E, CommonData.RoomDataPos_W, CommonData.RoomDataPos_S };
        Assert.Equal(next.OrderBy(v => v.x).ThenBy(v => v.y), Object.FindObjectsOfType<DungeonRoomManager>()
            .Where(r => r.GetComponent<CanvasGroup>().interactable).Select(r => r.RoomData.Id).OrderBy(v => v.x).ThenBy(v => v.y));

        MoveTo(CommonData.RoomDataPos_N);
        MoveTo(2 * CommonData.RoomDataPos_N);
        Assert.Equal(0, save.lacrimaDatas.Single(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number);
        // A crossing may leave one of its branches out (CreateNextRoomCross), never both sides: the room beside the
        // road is the west one, or the east one where the west is left out.
        var side = new[] { CommonData.RoomDataPos_W, CommonData.RoomDataPos_E }.Select(d => 2 * CommonData.RoomDataPos_N + d)
            .First(id => Object.FindObjectsOfType<DungeonRoomManager>().Any(r => r.RoomData.Id == id));
        Assert.Equal(EROOMTYPE.LACRIMA, Room(side).RoomData.eROOMTYPE);
        MoveTo(side);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(side, save.currentDungeon.CurrentPos);
        Assert.Equal(2, save.currentDungeon.CurrentLantan);
        Assert.InRange(save.lacrimaDatas.Single(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number, 2, 3);
    }

    // A team quest's floor ends when its lanterns run out; with no first-time cut to play, the floor's
    // next event takes the party to the floor it names, built afresh around the start.
    [Fact]
    public void TheLastLanternTakesATeamToTheNextFloor()
    {
        _quest.eQUESTTYPE = EQUESTTYPE.MULTI;
        _quest.MaxFloor = 2;
        Floor(1, 1).NEXTEVENTs.Add(new QuestNextEvent { NEXTFLG = true, NEXTFLOOR = 2 });
        Floor(2, 3, (EROOMTYPE.LACRIMA, 1));
        Enter();
        MoveTo(CommonData.RoomDataPos_E);

        Assert.Null(FrameLoop.LastException);
        var dungeon = _game.GetSaveData().currentDungeon;
        Assert.Equal(2, dungeon.CurrentFloor);
        Assert.Equal(Vector2.zero, dungeon.CurrentPos);
        Assert.Equal(3, dungeon.CurrentLantan);
        Assert.Equal(ESCREEN.DUGEON, _game.CURRENT_SCREENs.Last());
        Assert.Equal(4, Object.FindObjectsOfType<DungeonRoomManager>().Count(r => r.GetComponent<CanvasGroup>().interactable));
    }

    // The game saves at the end of each turn; started again and loaded, the dungeon resumes where the
    // party stands and goes on from there.
    [Fact]
    public void ASavedDungeonResumesWhereThePartyStood()
    {
        Floor(1, 5, (EROOMTYPE.LACRIMA, 1));
        Enter();
        MoveTo(CommonData.RoomDataPos_N);

        FrameLoop.Reset();
        AssetRegistry.Clear();
        Boot();
        Assert.True(_game.Load(1));
        var dungeon = _game.GetSaveData().currentDungeon;
        _game.OpenBDUIScreen();
        _game.OpenDungeonScreen(new DungeonManager_In { eQUESTID = dungeon.qUESTID, eDEFFID = dungeon.eDEFFID, startfloor = dungeon.CurrentFloor, Resume = true });
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(CommonData.RoomDataPos_N, dungeon.CurrentPos);
        Assert.Equal(4, dungeon.CurrentLantan);
        Assert.Equal(new[] { 2 * CommonData.RoomDataPos_N }, Object.FindObjectsOfType<DungeonRoomManager>()
            .Where(r => r.GetComponent<CanvasGroup>().interactable).Select(r => r.RoomData.Id));

        MoveTo(2 * CommonData.RoomDataPos_N);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(3, dungeon.CurrentLantan);
    }

    // The item bag: its button opens it, a press on a healing item asks for whom, and a press on a
    // member's status panel gives it to them and takes it from the bag.
    [Fact]
    public void AnItemFromTheBagHealsTheMemberItIsGivenTo()
    {
        Floor(1, 5, (EROOMTYPE.LACRIMA, 1));
        _game.itemMaster.Items.Add(MainScene.Filled(new ITEM.Item { ID = ITEM.EITEMID.IT_Meet_B, eITEMTYPE = ITEM.EITEMTYPE.ALLUSE,
            eTARGET = ITEM.ETARGET.PALYER, ITEMVALUE = new ITEM.ItemValue { EITEM_CATEGORY = EITEM_CATEGORY.HP_HEAL, FIXED_VALUE_FLG = true, VALUE = 10 } }));
        var save = _game.GetSaveData();
        Enter();
        save.itemDatas.Add(new ItemData { eITEMID = ITEM.EITEMID.IT_Meet_B, Number = 1 });
        var member = save.charaDatas[0];
        member.currentHp = 25;

        ScenePrefabs.Part(Object.FindObjectOfType<BDUIItemManager>(), "_buttonBug").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(30);
        Object.FindObjectOfType<ITEM.ItemObjManager>().GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(30);
        Object.FindObjectOfType<BDUIStatusManager>().GetButtonObject().GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(60);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(35, member.currentHp);
        Assert.Empty(save.itemDatas);
    }

    // The guild's background cut, played for the story reached, for a test that goes back to the guild.
    void GuildCut()
    {
        _game.guildMaster.Guilds[0].GUILDCUTs.Add(new GUILD.GuildCut { CLEARCUT = CUT.ECUTID.OPENING_01, PLAYCUT = CUT.ECUTID.OPENING_02 });
        _game.cutSceneMaster.CSs.Add(new CUT.CutScene { ID = CUT.ECUTID.OPENING_02, NAME = "OPENING_02", BEHAVIORs = new() });
        _game.GetSaveData().archiverecord.eCLREARCUTIDs.Add(CUT.ECUTID.OPENING_01);
    }

    // In the dungeon the scene's option button, clicked, opens the options; their retire entry, confirmed in the
    // dialog, leaves the dungeon for the guild, where the button stays shown (the guild is a screen the system
    // variables list for it).
    [Fact]
    public void TheOptionButtonInTheDungeonOpensTheOptionsWhoseRetireReturnsToTheGuild()
    {
        Floor(1, 5, (EROOMTYPE.LACRIMA, 1));
        _game.systemVariableMaster.OptionButtonPrm.SHOWOPTIONs.Add(ESCREEN.GUILD);
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_QUEST_040 });
        GuildCut();
        Enter();

        OptionButtonManager.Ins.GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        FrameLoop.Run(90);
        Assert.Equal(ESCREEN.OPTION, _game.CURRENT_SCREENs.Last());
        GameObject.Find("_buttonRetire_ind/_button").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(30);
        GameObject.Find("DialogContainerManager/_button_OK").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ESCREEN.GUILD, _game.CURRENT_SCREENs.Last());
        Assert.Null(Object.FindObjectOfType<DungeonManager>());
        Assert.Null(Object.FindObjectOfType<CALBETEC.OptionSceneController>());
        Assert.True(OptionButtonManager.Ins.GetComponent<Button>().IsInteractable());
    }

    // A solo quest's end, past its result: the bookshelf opens to save the hero's book, and a press on an empty
    // place saves it there and goes back to the guild.
    [Fact]
    public void ASoloQuestsEndSavesTheHerosBookInTheBookshelf()
    {
        Floor(1, 5);
        GuildCut();
        var hero = _game.GetSaveData().PlayableCharacters[0].PlayerData;
        hero.StorageLacryma = 2;
        Enter();

        // What the result screen's end does in the dungeon.
        DungeonManager.Ins.ReturnResultScreen();
        FrameLoop.Run(60);
        Assert.Equal(ESCREEN.BOOKSHELF, _game.CURRENT_SCREENs.Last());
        GameObject.Find("ScreenBookShelf/_content/MemorySlot(Clone)").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(600);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(0, hero.memoryLacrymas.Single().slotNo);
        Assert.Equal(ESCREEN.GUILD, _game.CURRENT_SCREENs.Last());
        Assert.Null(Object.FindObjectOfType<BookShelfManager>());
    }

    // A floor built whole at its start: each step opens the rooms next to the one reached, so the party walks on from
    // the start's neighbour to the room beyond it.
    [Fact]
    public void OnAFloorBuiltWholeThePartyWalksOnFromRoomToRoom()
    {
        Floor(1, 5).EDUNGEON_CREATE_TYPE = EDungeonCreateType.CreateRandamall;
        Enter();
        MoveTo(CommonData.RoomDataPos_N);
        MoveTo(2 * CommonData.RoomDataPos_N);

        Assert.Null(FrameLoop.LastException);
        var dungeon = _game.GetSaveData().currentDungeon;
        Assert.Equal(2 * CommonData.RoomDataPos_N, dungeon.CurrentPos);
        Assert.Equal(3, dungeon.CurrentLantan);
    }
}
