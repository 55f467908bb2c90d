/*
 * Checks the dungeon, quest and reward code against a scene from MainScene.Build, calling private
 * DungeonManager members by reflection through Call and Field and setting its private fields with
 * MainScene.Set. The constructor fills the masters, runs frames, starts a new game, opens the BDUI
 * and dungeon screens, then fixes the random seed. It keeps the game, its save and the scene's
 * DungeonManager in three fields. xUnit builds a new instance for each test, so every test starts
 * from this state with seed 7. The helpers Dungeon and FloorDungeon point that one DungeonManager
 * at a quest built by the test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DUNGEON;
using DUNRANK;
using EV;
using MAGIC;
using QUEST;
using SHOP;
using UnityEngine;
using Xunit;
using static COMDATA.CommonData;

// The dungeon, quest and reward side: floors and moves, the quest's draws and limits, rank points,
// difficulty and the shop. The dungeon screen's own steps are private, so they are called by name.
public class DungeonQuestTest : SceneTest
{
    /// <summary>
    /// All three are set once by the constructor; dungeon is the single DungeonManager found in the
    /// scene after the dungeon screen opens, and each helper below reconfigures it in place.
    /// </summary>
    readonly GameManager game;
    readonly SaveData save;
    readonly DungeonManager dungeon;

    // A new game whose party has entered a plain one-floor quest of the test's own: GameManager opens the BDUI
    // and the dungeon, which lays out its floor. The seed is set once the dungeon is up (it seeds itself from the clock).
    public DungeonQuestTest()
    {
        game = OwnEntries(MainScene.Build());
        // Each master gets the entries the entered quest and its party use; the quest's only
        // detail is floor 1 with five steps and one room-type entry left at its defaults.
        game.charaMaster.Charas.Add(new CHAR.Chara { ID = CHAR.ECHARAID.CH_Natsu, eABILITIEs = new(), MAGIC_LIST = new(), EAMULETIDs = new() });
        game.guildMaster.Guilds.Add(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL });
        game.dungeonMaster.DGs.Add(new DUN.Dungeon());
        game.difficultyMaster.Difficultys.Add(new DIFF.Difficulty());
        game.roomEventMaster.EVENTs.Add(new RoomEvent { ID = EROOMTYPE.NONE });
        var entered = new Quest { ID = EQUESTID.QS_ABYSS, eQUESTTYPE = EQUESTTYPE.SOLO, StartFloor = 1, MaxFloor = 1 };
        entered.QUESTDETAILs.Add(new QuestDetails { FloorNumber = 1, MAXSTEPS = 5, eROOMTYPEs = { new QuestRoomTypeDetails() } });
        game.questMaster.Quests.Add(entered);
        // This tutorial entry is marked read in the save once NewGame has run.
        game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_DUNGEON_003 });
        FrameLoop.Run(60);

        game.NewGame(1);
        // The save is taken after NewGame(1), so it holds the data that call set up.
        save = game.GetSaveData();
        save.tutorials.Add(new SaveData.TutorialState { ID = TUT.TUTORIALID.TR_DUNGEON_003, Read = true });
        // The initialized playable characters become charaDatas, so save.charaDatas[0] in the bag
        // tests is one of these members.
        UtilityManager.Ins.CharaInit(save.PlayableCharacters);
        save.charaDatas = save.PlayableCharacters;
        game.OpenBDUIScreen();
        game.OpenDungeonScreen(new DungeonManager_In { eQUESTID = entered.ID, startfloor = entered.StartFloor });
        // The frames let the screen lay itself out; a null LastException shows no frame threw on
        // the way.
        FrameLoop.Run(180);
        Assert.Null(FrameLoop.LastException);
        dungeon = Object.FindObjectOfType<DungeonManager>();
        // With the seed fixed after the dungeon's own seeding, FloorDungeon draws the same rooms
        // in every run.
        CALBETECRandom.SetSeed(7);
    }

    /// <summary>
    /// NonPublic is included so private members can be reached; GetMethod and GetField match on
    /// name alone.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// DoNotWrapExceptions lets an exception thrown inside the private method reach the test as
    /// itself rather than as a TargetInvocationException.
    /// </summary>
    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, Any).Invoke(o, BindingFlags.DoNotWrapExceptions, null, args, null);
    /// <summary>
    /// The value is returned as it is, so for a List the test gets the dungeon's own list and
    /// changes made to it show inside the dungeon.
    /// </summary>
    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

    // The dungeon on the given quest and floor, as Init sets them.
    DungeonManager Dungeon(Quest quest, int floor = 1)
    {
        MainScene.Set(dungeon, "_quest", quest);
        MainScene.Set(dungeon, "_currentFloor", floor);
        // FirstOrDefault leaves CurrentQuestDetails null for a quest with no details.
        dungeon.CurrentQuestDetails = quest.QUESTDETAILs.FirstOrDefault();
        return dungeon;
    }

    /// <summary>
    /// ITEM is last, so Types.Take(5) is the five types that remain once ITEM is barred.
    /// </summary>
    static readonly EROOMTYPE[] Types =
        { EROOMTYPE.ENEMY, EROOMTYPE.ENEMY_ELITE, EROOMTYPE.LACRIMA, EROOMTYPE.REST, EROOMTYPE.SHOP, EROOMTYPE.ITEM };

    // A floor drawing its rooms among six types, ITEM barred; its LACRIMA rooms then turn red.
    DungeonManager FloorDungeon()
    {
        var details = new QuestDetails();
        foreach (var type in Types)
        {
            // Equal weights of 10 give each of the six types the same chance in the draw.
            details.eROOMTYPEs.Add(new QuestRoomTypeDetails { eROOMTYPE = type, ROOMSPROB = 10 });
            // Each type's event gets ROOMLIFEMAX equal to the type's own number, so a room's
            // Roomlife shows which type it was drawn as.
            game.roomEventMaster.EVENTs.Add(new RoomEvent { ID = type, ROOMLIFEMAX = (int)type });
        }
        var quest = new Quest { eQUESTTYPE = EQUESTTYPE.SOLO, QUESTDETAILs = { details } };
        var red = new FloorRoomChangePrm { BASETYPE = EROOMTYPE.LACRIMA, CHANGE_TYPE = EROOMTYPE.LACRIMA_RED, NUM = -1 };
        quest.DUNGEONSELECTPRMs.Add(new DungeonSelectPrm { FLOOR_ROOM_CHANGE_PRMS = { red } });
        var dungeon = Dungeon(quest);
        // The bar goes into _ngRoomEvent before CreateDungeonfloor runs, so it is in force while
        // the floor is drawn.
        Field<List<NgRoomType>>(dungeon, "_ngRoomEvent").Add(new NgRoomType { eROOMTYPE = EROOMTYPE.ITEM });
        Call(dungeon, "CreateDungeonfloor", details);
        return dungeon;
    }

    /// <summary>
    /// The order N, E, W, S puts opposites at mirrored indexes, i and 3 - i: N at 0 pairs with S at
    /// 3, E at 1 with W at 2; Steps runs parallel to it.
    /// </summary>
    static readonly EROOMCONNECT[] Ways = { EROOMCONNECT.N, EROOMCONNECT.E, EROOMCONNECT.W, EROOMCONNECT.S };
    static readonly Vector2[] Steps = { RoomDataPos_N, RoomDataPos_E, RoomDataPos_W, RoomDataPos_S };
    /// <summary>
    /// A direction outside Ways gives IndexOf -1, and both lookups then throw
    /// IndexOutOfRangeException.
    /// </summary>
    static Vector2 Step(EROOMCONNECT d) => Steps[System.Array.IndexOf(Ways, d)];
    static EROOMCONNECT Back(EROOMCONNECT d) => Ways[3 - System.Array.IndexOf(Ways, d)];

    // Every room once, and every link a step in its direction, matched by a link back.
    static void AssertTwoWayLinks(List<RoomData> rooms)
    {
        // The count of distinct Ids equals the count of rooms only when no two rooms share a
        // position.
        Assert.Equal(rooms.Count, rooms.Select(r => r.Id).Distinct().Count());
        foreach (var room in rooms)
            foreach (var link in room.connectRooms)
            {
                // A link must land exactly one step away in its own direction; for example, a room
                // at RoomDataPos_N linking N must point to 2 * RoomDataPos_N.
                Assert.Equal(room.Id + Step(link.eROOMCONNECT), link.ConnectRoomid);
                // Single throws when no room sits at the target, so a dangling link fails the
                // test.
                var other = rooms.Single(r => r.Id == link.ConnectRoomid);
                Assert.Contains(other.connectRooms, l => l.eROOMCONNECT == Back(link.eROOMCONNECT) && l.ConnectRoomid == room.Id);
            }
    }

    [Fact]
    public void TheFloorIsBuiltFromTheQuestsRoomTypes()
    {
        var rooms = Field<List<RoomData>>(FloorDungeon(), "_DungeonRoomDatas");

        AssertTwoWayLinks(rooms);
        var start = rooms.Single(r => r.Id == Vector2.zero);
        Assert.Equal(EROOMTYPE.NONE, start.eROOMTYPE);
        Assert.Equal(4, start.connectRooms.Count);
        // A room at twice each step shows the first floor reaches two steps out along all four
        // directions.
        Assert.All(Steps, step => Assert.Contains(rooms, r => r.Id == 2 * step));
        Assert.Contains(rooms, r => r.eROOMTYPE == EROOMTYPE.LACRIMA_RED);
        foreach (var room in rooms.Where(r => r != start))
        {
            // A red room is counted as LACRIMA, the type it was drawn as before the change.
            var drawn = room.eROOMTYPE == EROOMTYPE.LACRIMA_RED ? EROOMTYPE.LACRIMA : room.eROOMTYPE;
            // Every room but the start being among the first five types shows the ITEM bar held.
            Assert.Contains(drawn, Types.Take(5));
            // Roomlife matching the drawn type's number shows the life came from the drawn type's
            // event, not the red one.
            Assert.Equal((int)drawn, room.Roomlife);
            // Links into the start are skipped; any other two linked rooms must differ in type,
            // red counting apart from LACRIMA here.
            foreach (var link in room.connectRooms.Where(l => l.ConnectRoomid != Vector2.zero))
                Assert.NotEqual(room.eROOMTYPE, rooms.Single(r => r.Id == link.ConnectRoomid).eROOMTYPE);
        }
    }

    [Fact]
    public void MovingOnGrowsTheRoadAhead()
    {
        var dungeon = FloorDungeon();
        var rooms = Field<List<RoomData>>(dungeon, "_DungeonRoomDatas");
        var ahead = 2 * RoomDataPos_N;
        // The directions leading out of the room two steps north are taken before the move, when
        // the road ends there.
        var sides = rooms.Single(r => r.Id == ahead).connectRooms.Select(l => l.eROOMCONNECT).ToList();
        // rooms is the dungeon's live list, so its count is read now, before it grows.
        int before = rooms.Count;

        // The position is written to the save's current dungeon, one step north of the start, with
        // the player heading north after one step.
        save.currentDungeon.CurrentPos = RoomDataPos_N;
        MainScene.Set(dungeon, "eDIRECTION", EROOMCONNECT.N);
        MainScene.Set(dungeon, "_currentPlayerSteps", 1);
        Call(dungeon, "CreateDungeonfloorNeeded");

        AssertTwoWayLinks(rooms);
        Assert.True(rooms.Count > before);
        // For each side the room ahead had, the road must now continue one more step that way,
        // linked from the neighbour to the room two steps out.
        foreach (var d in sides)
            Assert.Contains(rooms.Single(r => r.Id == ahead + Step(d)).connectRooms,
                l => l.eROOMCONNECT == d && l.ConnectRoomid == ahead + 2 * Step(d));
    }

    // A MUGEN quest of ten floors loops back to floor 6 past its last floor; other quests do not.
    [Theory]
    [InlineData(EQUESTTYPE.MUGEN, 10, 10)]
    [InlineData(EQUESTTYPE.MUGEN, 11, 6)]
    [InlineData(EQUESTTYPE.SOLO, 11, 11)]
    public void FloorsPastTheLastLoopInMugen(EQUESTTYPE type, int floor, int detail)
    {
        var quest = new Quest { eQUESTTYPE = type, MUGENPRM = { StartLoopNum = 6 } };
        // Ten details for floors 1 to 10; in MUGEN, floor 11 maps to 6, the loop start, while SOLO
        // returns 11 unchanged.
        for (int f = 1; f <= 10; f++) quest.QUESTDETAILs.Add(new QuestDetails { FloorNumber = f });
        Assert.Equal(detail, Call(Dungeon(quest, floor), "GetQuestDetaleIndex"));
    }

    [Fact]
    public void DungeonPointsCountTheKillsAtTheTablesRates()
    {
        var table = game.dungeonRankTableMaster.dPointTables;
        table.Add(new DPointTable { ID = EGUNGEONPOINTID.DR_KILL_ENEMY, POINT = 5 });
        table.Add(new DPointTable { ID = EGUNGEONPOINTID.DR_KILL_ELITE_ENEMY, POINT = 20, DO_NOT_COUNT_FAILUER_FLG = true });
        var dungeon = Dungeon(new Quest());
        // Counting follows InitDungeonPint, so dPoints holds only the four rooms counted here.
        Call(dungeon, "InitDungeonPint");
        // Two ENEMY rooms, one ENEMY_ELITE and one SHOP; the SHOP room has no table row and adds
        // nothing.
        foreach (var type in new[] { EROOMTYPE.ENEMY, EROOMTYPE.ENEMY, EROOMTYPE.ENEMY_ELITE, EROOMTYPE.SHOP })
        {
            MainScene.Set(dungeon, "_currenteROOMTYPE", type);
            Call(dungeon, "RoomEventDPcount");
        }

        // Order is checked too; here the kill order and the table order both put the plain kill
        // first, with Num 2 at 5 points, then one elite kill at 20 with its flag carried over.
        Assert.Equal(new[] { (EGUNGEONPOINTID.DR_KILL_ENEMY, 2, 5, false), (EGUNGEONPOINTID.DR_KILL_ELITE_ENEMY, 1, 20, true) },
            save.currentDungeon.dPoints.Select(p => (p.ID, p.Num, p.POINT, p.DO_NOT_COUNT_FAILUER_FLG)));
    }

    // Ranks 1 and 3 are costed, rank 2 costs as rank 1; with no costed rank the cost is 9999.
    [Theory]
    [InlineData(3, 50)]
    [InlineData(0, 9999)]
    public void RankCostsAddUpRankByRank(int rank, int cost)
    {
        var ranks = game.dungeonRankTableMaster;
        // For rank 3 the cost is 10 for rank 1, 10 again for rank 2, and 30 for rank 3, making 50.
        ranks.RankTables.Add(new DungeonRankTable { RANK = 1, DCost = 10 });
        ranks.RankTables.Add(new DungeonRankTable { RANK = 3, DCost = 30 });
        Assert.Equal(cost, ranks.RankCostCheck(rank));
    }

    // The difficulty's bag change never takes the bag below empty.
    [Theory]
    [InlineData(3, 2, 5)]
    [InlineData(6, -8, 0)]
    public void DifficultyChangesTheItemBag(int slots, int change, int expected)
    {
        // With 3 slots and a change of +2 the bag becomes 5; with 6 slots and -8 it would reach -2
        // and stops at 0.
        save.itemSlot = slots;
        save.tmpQuestData.Difficulty = new DIFF.Difficulty { ItemBag = change };
        Call(Dungeon(new Quest()), "DifficultyItemBag");
        Assert.Equal(expected, save.itemSlot);
    }

    // A floor's lacrima cap gives what is left under it, and 1 once it is reached.
    [Theory]
    [InlineData(2, 5, 5)]
    [InlineData(7, 5, 3)]
    [InlineData(10, 5, 1)]
    public void TheFloorsLacrimaCapLimitsTheGain(int total, int gain, int expected)
    {
        // With a cap of 10, a total of 2 lets the full 5 through, a total of 7 lets 10 - 7 = 3
        // through, and a total of 10 gives 1.
        save.currentDungeon.QuestDetails = new QuestDetails { MaxLacrima = 10 };
        save.lacrimaDatas = new List<LacrimaData> { new LacrimaData { eLACRIMAID = LA.ELACRIMAID.LIFE, TotalLacrimaNum = total } };
        var got = UtilityManager.Ins.CheckGetLaclimaNum(new LacrimaData { eLACRIMAID = LA.ELACRIMAID.LIFE, Number = gain });
        Assert.Equal(expected, got);
    }

    // A quest opens when all its conditions hold; special quests show only on the special board.
    [Theory]
    [InlineData(ECONDITIONTYPE.SOLO, 3, false, true)]
    [InlineData(ECONDITIONTYPE.SOLO, 4, false, false)]
    [InlineData(ECONDITIONTYPE.KEYCUT, 0, false, true)]
    [InlineData(ECONDITIONTYPE.SOLO, 3, true, false)]
    public void QuestsOpenOnTheirConditions(ECONDITIONTYPE type, int value, bool special, bool open)
    {
        // The save has three solo successes and a cleared BORNFIRE cut: SOLO 3 holds, SOLO 4 does
        // not, and KEYCUT opens through the cleared cut.
        save.archiverecord.TotalSoloQuestSuccess = 3;
        save.archiverecord.eCLREARCUTIDs.Add(CUT.ECUTID.BORNFIRE);
        var quest = new Quest { ID = EQUESTID.QS_GATE, SPFLG = special };
        quest.QUESTCONDITIONs.Add(new QuestCondition { eCONDITIONTYPE = type, value = value, COMPeCUTID = CUT.ECUTID.BORNFIRE });
        // Every quest also carries a NONE condition; the opening cases show it does not block.
        quest.QUESTCONDITIONs.Add(new QuestCondition { eCONDITIONTYPE = ECONDITIONTYPE.NONE });
        game.questMaster.Quests.Add(quest);

        // GetSelectedQuest stands for the ordinary board, so a special quest stays hidden even
        // though its condition holds.
        var shown = UtilityManager.Ins.GetSelectedQuest(new List<EQUESTID> { EQUESTID.QS_GATE }, save);
        Assert.Equal(open, shown.Contains(EQUESTID.QS_GATE));
    }

    // The magic reward draws its rarity by the lots' chances, the room's lots replacing the
    // system's; a rarity left with no spell falls back a step.
    [Theory]
    [InlineData(false, false, EMAGICID.MG_SummonAquarius_1)]
    [InlineData(true, false, EMAGICID.MG_SummonAries_1)]
    [InlineData(true, true, EMAGICID.MG_SummonAquarius_1)]
    public void TheMagicRewardDrawsByTheRaritysLot(bool roomLots, bool barRare, EMAGICID expected)
    {
        // Two lots are made from the enum, one with probability 1 and one with 0, so every draw is
        // fixed.
        ELOT sure = (ELOT)0, never = (ELOT)1;
        var reward = game.systemVariableMaster.ScreenReward;
        reward.rarityLots = new List<RarityLot> { new() { RARITY = ERARITY.COMMON, eLOT = sure }, new() { RARITY = ERARITY.RARE, eLOT = never } };
        // The system lots pick COMMON alone; room lots, when given, turn this round so RARE alone
        // is picked.
        reward.systemLotProbs = new List<SYS.SystemLotProb> { new() { eLOT = sure, PROB = 1 }, new() { eLOT = never, PROB = 0 } };
        // The magic master is replaced by MainScene.Asset's before the two spells, one COMMON and
        // one RARE, are added.
        game.magicMaster = MainScene.Asset<MagicMaster>();
        game.magicMaster.MAGICs.Add(new Magic { ID = EMAGICID.MG_SummonAquarius_1, RARITY = ERARITY.COMMON });
        game.magicMaster.MAGICs.Add(new Magic { ID = EMAGICID.MG_SummonAries_1, RARITY = ERARITY.RARE });
        var diff = new RewardMagicDiff();
        if (roomLots) diff.RARITY_Lots.AddRange(new RarityLot[] { new() { RARITY = ERARITY.COMMON, eLOT = never }, new() { RARITY = ERARITY.RARE, eLOT = sure } });
        // Barring the only RARE spell leaves that rarity empty, so the draw falls back to the
        // COMMON spell.
        if (barRare) diff.NOT_REWARDs.Add(EMAGICID.MG_SummonAries_1);

        var drawn = UtilityManager.Ins.CheckMagicList(new CHAR.CharaData(), EQUESTID.QS_GATE, diff);
        // A null draw yields null here and fails against the expected spell.
        Assert.Equal(expected, drawn?.EMAGICID);
    }

    // The bag holding an event item ahead of usable ones: its button lays out every item. A water given to a member
    // at the MP cap (20), or a buff-turn item to one with no buff, is refused and stays; a water below the cap is used.
    [Fact]
    public void TheBagShowsEveryItemAndRefusesAnItemThatWouldDoNothing()
    {
        // Each item targets a player with VALUE 3; only its type and category differ.
        ITEM.Item Entry(ITEM.EITEMID id, ITEM.EITEMTYPE type, EITEM_CATEGORY category) => MainScene.Filled(new ITEM.Item
            { ID = id, eITEMTYPE = type, eTARGET = ITEM.ETARGET.PALYER, ITEMVALUE = new ITEM.ItemValue { EITEM_CATEGORY = category, VALUE = 3 } });
        game.itemMaster.Items.Add(Entry(ITEM.EITEMID.IT_goldenlabyrinthfish, ITEM.EITEMTYPE.EVENT_ITEM, EITEM_CATEGORY.HP_HEAL));
        game.itemMaster.Items.Add(Entry(ITEM.EITEMID.IT_Water, ITEM.EITEMTYPE.ALLUSE, EITEM_CATEGORY.MP_HEAL));
        game.itemMaster.Items.Add(Entry(ITEM.EITEMID.IT_goldenlabyrinthmushroom, ITEM.EITEMTYPE.ALLUSE, EITEM_CATEGORY.BUFF_TURNUP));
        // One of each goes into the bag, with the event item first, so usable items follow it in
        // the grid.
        foreach (var id in new[] { ITEM.EITEMID.IT_goldenlabyrinthfish, ITEM.EITEMID.IT_Water, ITEM.EITEMID.IT_goldenlabyrinthmushroom })
            save.itemDatas.Add(new ItemData { eITEMID = id, Number = 1 });
        var member = save.charaDatas[0];
        var bag = Object.FindObjectOfType<BDUIItemManager>();
        var grid = ScenePrefabs.Part(bag, "_gridLayoutItem").transform;
        ScenePrefabs.Part(bag, "_buttonBug").GetComponent<UnityEngine.UI.Button>().OnSubmit(null);
        FrameLoop.Run(30);
        Assert.Null(FrameLoop.LastException);
        // Three children after the bag button means the event item is laid out along with the
        // usable ones.
        Assert.Equal(3, grid.childCount);

        void Give(ITEM.EITEMID id)
        {
            // The grid child is picked by the item's index in save.itemDatas, so the grid order
            // must match the bag order; an item no longer in the bag gives index -1 and GetChild
            // throws.
            grid.GetChild(save.itemDatas.FindIndex(i => i.eITEMID == id)).GetComponent<UnityEngine.UI.Button>().OnSubmit(null);
            FrameLoop.Run(30);
            Object.FindObjectOfType<BDUIStatusManager>().GetButtonObject().GetComponent<UnityEngine.UI.Button>().OnSubmit(null);
            FrameLoop.Run(60);
            Assert.Null(FrameLoop.LastException);
        }
        member.currentMp = 20;
        Give(ITEM.EITEMID.IT_Water);
        Give(ITEM.EITEMID.IT_goldenlabyrinthmushroom);
        // Both refusals leave all three entries in the bag.
        Assert.Equal(3, save.itemDatas.Count);
        member.currentMp = member.Mp;
        Give(ITEM.EITEMID.IT_Water);
        // The water had Number 1, so using it removes its entry from the bag entirely.
        Assert.DoesNotContain(save.itemDatas, i => i.eITEMID == ITEM.EITEMID.IT_Water);
    }

    // A shop room's goods come from its floor's table, the fourth past floor 4: items, then
    // amulets, each table's NUM entries at most once; a table with no chance offers nothing.
    [Theory]
    [InlineData(2, ESHOPTABLEID.MULTI_02)]
    [InlineData(9, ESHOPTABLEID.MULTI_04)]
    public void TheShopLineupComesFromTheFloorsTable(int floor, ESHOPTABLEID id)
    {
        // Table NUM 2 over these entries yields Meet_B with Num 1 and the fish with Num 2; the
        // mushroom has PROB 0 and is never offered.
        var items = new List<ITEMPROB> { new() { ID = ITEM.EITEMID.IT_Meet_B, Num = 1 }, new() { ID = ITEM.EITEMID.IT_goldenlabyrinthfish, Num = 2 },
            new() { ID = ITEM.EITEMID.IT_goldenlabyrinthmushroom, PROB = 0 } };
        game.shopTableMaster = MainScene.Asset<ShopTableMaster>();
        game.shopTableMaster.SHOPTABLES.Add(MainScene.Filled(new ShopTable { ID = ESHOPTABLEID.MULTI_01 }));
        game.shopTableMaster.SHOPTABLES.Add(MainScene.Filled(new ShopTable
        {
            ID = id,
            itemShopTable = new ItemShopTable { NUM = 2, iTEMPROBs = items },
            lacrimaShopTable = new LacrimaShopTable { TBLEPROB = 0, lACRIMAPROBs = new List<LACRIMAPROB> { new() } },
            amuletShopTable = new AmuletShopTable { TBLEPROB = 10, NUM = 3, aMULETROBs = new List<AMULETROB> { new() { ID = AMULET.EAMULETID.AM_046 } } },
        }));
        // CreateShop reads the floor from the save, so floor 2 picks MULTI_02 and floor 9 picks
        // MULTI_04.
        save.currentDungeon.CurrentFloor = floor;

        var shop = Object.FindObjectOfType<DungeonRoomManager>().CreateShop();
        Assert.Equal(new[] { 0, 1 }, shop.ITEMIDs.Select(i => i.SHOPPOS));
        // The items are sorted by ID before comparing because their lineup order is not fixed.
        Assert.Equal(new[] { (ITEM.EITEMID.IT_goldenlabyrinthfish, 2), (ITEM.EITEMID.IT_Meet_B, 1) },
            shop.ITEMIDs.Select(i => (i.ID, i.Num)).OrderBy(i => i.ID));
        Assert.Empty(shop.LACRIMAIDs);
        Assert.Equal(new[] { (AMULET.EAMULETID.AM_046, 2) }, shop.AMULETIDs.Select(a => (a.ID, a.SHOPPOS)));
        Assert.Empty(shop.eMAGICIDs);
    }

    // A skill reset used from the bag on a member who learned an ATTACK ability (VALUE 4, Atk raised by it):
    // the ability is dropped and Atk falls back by the ability's VALUE.
    [Fact]
    public void TheSkillResetTakesBackTheLearnedAbilitysStat()
    {
        game.abilityMaster.ABILITIES.Add(MainScene.Filled(new ABILITY.Ability { ID = ABILITY.EABILITID.AB_MAGE_DECKBONUS, eVALUTYPE = ABILITY.EABILITYTYPE.ATTACK, VALUE = 4 }));
        // The water ID is reused here as a skill-reset item, through its RESET_SKIL category.
        game.itemMaster.Items.Add(MainScene.Filled(new ITEM.Item { ID = ITEM.EITEMID.IT_Water, eITEMTYPE = ITEM.EITEMTYPE.ALLUSE, eTARGET = ITEM.ETARGET.PALYER,
            ITEMVALUE = new ITEM.ItemValue { EITEM_CATEGORY = EITEM_CATEGORY.RESET_SKIL } }));
        save.itemDatas.Add(new ItemData { eITEMID = ITEM.EITEMID.IT_Water, Number = 1 });
        var member = save.charaDatas[0];
        member.PlayerData.currentLacryma.AbilityIds.Add(ABILITY.EABILITID.AB_MAGE_DECKBONUS);
        // Atk is raised by the ability's VALUE to stand as the learned stat, then read as the
        // baseline.
        member.Atk += 4;
        var atk = member.Atk;
        var bag = Object.FindObjectOfType<BDUIItemManager>();
        ScenePrefabs.Part(bag, "_buttonBug").GetComponent<UnityEngine.UI.Button>().OnSubmit(null);
        FrameLoop.Run(30);
        // The reset item is the only one in the bag, so it is grid child 0.
        ScenePrefabs.Part(bag, "_gridLayoutItem").transform.GetChild(0).GetComponent<UnityEngine.UI.Button>().OnSubmit(null);
        FrameLoop.Run(30);
        Object.FindObjectOfType<BDUIStatusManager>().GetButtonObject().GetComponent<UnityEngine.UI.Button>().OnSubmit(null);
        FrameLoop.Run(60);
        Assert.Null(FrameLoop.LastException);
        Assert.Empty(member.PlayerData.currentLacryma.AbilityIds);
        Assert.Equal(atk - 4, member.Atk);
    }
}
