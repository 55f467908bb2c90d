using System.Collections.Generic;
using System.Linq;
using CHAR;
using COMDATA;
using CUT;
using EV;
using QUEST;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The dungeon's cut scenes as the game opens them: the party walks into a room whose event plays a cut
// (the bonfire, the shop, an event with a choice), and the credits play to their end.
public class CutSceneTest : SceneTest
{
    readonly GameManager _game;
    readonly Quest _quest = new Quest { ID = EQUESTID.QS_GATE, eQUESTTYPE = EQUESTTYPE.SOLO, StartFloor = 1, MaxFloor = 1 };
    static readonly TUT.TUTORIALID[] ReadTutorials =
        { TUT.TUTORIALID.TR_DUNGEON_003, TUT.TUTORIALID.TR_QUEST_006, TUT.TUTORIALID.TR_DUNGEON_009, TUT.TUTORIALID.TR_DUNGEON_010 };

    // A new game of a player who has read the dungeon's tutorial pages.
    public CutSceneTest()
    {
        _game = OwnEntries(MainScene.Build());
        _game.charaMaster.Charas.Add(MainScene.Filled(new Chara { ID = ECHARAID.CH_Natsu, HP = 40, MP = 5 }));
        _game.guildMaster.Guilds.Add(MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL }));
        _game.questMaster.Quests.Add(MainScene.Filled(_quest));
        _game.roomEventMaster.EVENTs.Add(new RoomEvent { ID = EROOMTYPE.NONE });
        _game.dungeonMaster.DGs.Add(MainScene.Filled(new DUN.Dungeon()));
        _game.difficultyMaster.Difficultys.Add(MainScene.Filled(new DIFF.Difficulty { Rest = 0.5f }));
        _game.lacrimaMaster.Lacrimas.Add(MainScene.Filled(new LA.Lacrima { ID = LA.ELACRIMAID.LIFE }));
        foreach (var id in ReadTutorials) _game.tutorialMaster.Tutorials.Add(MainScene.Filled(new TUT.Tutorial { ID = id }));
        FrameLoop.Run(60);
        _game.NewGame(1);
        foreach (var id in ReadTutorials) _game.GetSaveData().tutorials.Add(new SaveData.TutorialState { ID = id, Read = true });
    }

    static Behavior Step(EBHAVIORTYPE type) => MainScene.Filled(new Behavior { TYPE = type, TALK_CHANGE_BSEQ_VALUE_NAME = -1, VOLUME = -1, PITCH = -1 });

    static CutScene Scene(ECUTID id, params Behavior[] steps) =>
        MainScene.Filled(new CutScene { ID = id, NAME = id.ToString(), BEHAVIORs = new List<Behavior>(steps) });

    void Cut(ECUTID id, params Behavior[] steps) => _game.cutSceneMaster.CSs.Add(Scene(id, steps));

    static void Press(GameObject button)
    {
        button.GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(120);
    }

    // The quest's one floor, whose rooms off the road take the room type; the party enters the dungeon as the
    // character select leaves it, walks the road two rooms north and then into a room of that type beside it.
    void WalkInto(EROOMTYPE type, params EventCut[] eventCuts)
    {
        var floor = MainScene.Filled(new QuestDetails { FloorNumber = 1, MAXSTEPS = 5, MaxLacrima = 99 });
        floor.eROOMTYPEs.Add(MainScene.Filled(new QuestRoomTypeDetails { eROOMTYPE = EROOMTYPE.NONE }));
        floor.eROOMTYPEs.Add(MainScene.Filled(new QuestRoomTypeDetails { eROOMTYPE = type, ROOMSPROB = 1, EventCuts = new List<EventCut>(eventCuts) }));
        _game.roomEventMaster.EVENTs.Add(new RoomEvent { ID = type, ROOMLIFEMAX = 1 });
        _quest.QUESTDETAILs.Add(floor);
        var save = _game.GetSaveData();
        UtilityManager.Ins.CharaInit(save.PlayableCharacters);
        save.charaDatas = save.PlayableCharacters;
        _game.OpenBDUIScreen();
        _game.OpenDungeonScreen(new DUNGEON.DungeonManager_In { eQUESTID = _quest.ID, startfloor = _quest.StartFloor });
        FrameLoop.Run(180);
        Assert.Null(FrameLoop.LastException);
        foreach (var step in new[] { CommonData.RoomDataPos_N, 2 * CommonData.RoomDataPos_N })
            Walk(Object.FindObjectsOfType<DungeonRoomManager>().Single(r => r.RoomData.Id == step));
        // The rooms offered off the road (how many is drawn with the floor) all take the type.
        Walk(Object.FindObjectsOfType<DungeonRoomManager>().First(r => r.GetComponent<CanvasGroup>().interactable && r.RoomData.eROOMTYPE == type));
    }

    static void Walk(DungeonRoomManager room)
    {
        room.GetButton().OnSubmit(null);
        FrameLoop.Run(300);
    }

    CutSceneManager CutScene() => Object.FindObjectOfType<CutSceneManager>();

    // The bonfire leaves the item bag in use; its rest, asked once, takes the bonfire's one action and heals the
    // party by the difficulty's share, and the cut closes back into the dungeon.
    [Fact]
    public void TheBonfiresRestHealsThePartyAndClosesTheCut()
    {
        Cut(ECUTID.BORNFIRE, Step(EBHAVIORTYPE.BONFIRE));
        WalkInto(EROOMTYPE.REST);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ESCREEN.CUT, _game.CURRENT_SCREENs.Last());
        Assert.True(BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM).GetComponent<CanvasGroup>().interactable);
        var natsu = _game.GetSaveData().charaDatas[0];
        natsu.currentHp = 10;

        Press(GameObject.Find("REST"));
        Key(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK")).Trigger();
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(30, natsu.currentHp);
        Assert.Equal(0, _game.GetSaveData().currentDungeon.SelectCost);
        Assert.Equal(ESCREEN.DUGEON, _game.CURRENT_SCREENs.Last());
        Assert.Null(CutScene());
    }

    // The bonfire's enchant: the deck edit screen opens over the bonfire; a card of the deck chosen and confirmed,
    // and the left of the two traits offered, gives that card the trait (whichever the draw offered) and no other;
    // it takes the bonfire's one action and the cut closes back into the dungeon.
    [Fact]
    public void TheBonfiresEnchantGivesTheChosenCardATraitAndClosesTheCut()
    {
        // The bonfire shows the party's status, its item bag and menu (a cut hides every BDUI panel it does not show).
        var show = Step(EBHAVIORTYPE.DISPLAY_BDUI);
        show.EUIOBJs.AddRange(new[] { EUIOBJ.CHARASTATUS, EUIOBJ.ITEM, EUIOBJ.MENU });
        Cut(ECUTID.BORNFIRE, show, Step(EBHAVIORTYPE.BONFIRE));
        _game.magicMaster.MAGICs.Add(MainScene.Filled(new MAGIC.Magic { ID = MAGIC.EMAGICID.MG_SummonAquarius_1, MPCOST = 2, TYPE = MAGIC.EMAGICTYPE.ATTACK }));
        // The bonfire's traits, topped up by the game with three buffs (given here at the card's cost, with their icons).
        var buffs = new[] { MAGIC.ESINGULAR.BUFF_DODGE, MAGIC.ESINGULAR.BUFF_HEAL, MAGIC.ESINGULAR.BUFF_CRITICAL };
        var traits = _game.systemVariableMaster.SystemPrm.BornFierSingulars.Select(t => t.eSINGULAR).Concat(buffs).ToArray();
        var buffIds = System.Enum.GetValues<BU.EBUFFDEBUFFID>().Skip(1).Take(3).ToArray();
        for (int i = 0; i < 3; i++)
        {
            _game.systemVariableMaster.SystemImage.SingularImages.Add(new SYS.SingularImage { ID = buffs[i], ICONIMAGE = new Sprite() });
            _game.magicMaster.MAG_SINGULARG_BUFFsC.Add(new MAGIC.MagicMaster.SingularBuffCOST { MP = 2, eSINGULAR = buffs[i], eBUFFDEBUFFID = buffIds[i] });
            _game.buffDebuffMaster.BuffDebuffs.Add(MainScene.Filled(new BU.BuffDebuff { ID = buffIds[i] }));
        }
        _game.tutorialMaster.Tutorials.Add(MainScene.Filled(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_DUNGEON_008 }));
        _game.GetSaveData().tutorials.Add(new SaveData.TutorialState { ID = TUT.TUTORIALID.TR_DUNGEON_008, Read = true });
        WalkInto(EROOMTYPE.REST);
        var deck = _game.GetSaveData().charaDatas[0].PlayerData.currentLacryma.MagicList;
        deck.Clear();
        for (int uid = 1; uid <= 8; uid++) deck.Add(new MAGIC.MagicSlotData { UID = uid, EMAGICID = MAGIC.EMAGICID.MG_SummonAquarius_1 });

        Press(GameObject.Find("SINGULA"));
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ESCREEN.SELECTMAGIC, _game.CURRENT_SCREENs.Last());
        var card = Object.FindObjectOfType<MagicListManager>().GetIcons().Single(i => i.GetComponent<MagicCommandManager>().ViewData.UID == 6);
        card.GetComponent<Button>().Select();
        FrameLoop.Run(10);
        Press(card);
        Press(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK"));
        Press(GameObject.Find("SelectEnchantButton_L"));
        Press(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK"));
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Contains(deck[5].ExMagic.eSINGULAR, traits);
        Assert.All(deck.Where(m => m.UID != 6), m => Assert.Equal(MAGIC.ESINGULAR.NONE, m.ExMagic.eSINGULAR));
        Assert.Equal(0, _game.GetSaveData().currentDungeon.SelectCost);
        Assert.Equal(ESCREEN.DUGEON, _game.CURRENT_SCREENs.Last());
        Assert.Null(CutScene());
    }

    // The bonfire's talk: asked once with its own question, it takes the bonfire's one action and plays the quest's
    // talk cut over the bonfire; the talk's end closes both cuts back into the dungeon.
    [Fact]
    public void TheBonfiresTalkPlaysTheQuestsTalkAndClosesTheCut()
    {
        Cut(ECUTID.BORNFIRE, Step(EBHAVIORTYPE.BONFIRE));
        var natsu = new ID_DATA { OBJIDTYPE = EOBJIDTYPE.PLAYER, CHARAID = ECHARAID.CH_Natsu };
        var enter = Step(EBHAVIORTYPE.INSTANTIATE_PLAYER);
        enter.INSTANTIATE_ID = natsu;
        var talk = Step(EBHAVIORTYPE.TALK);
        talk.TALK_ID = natsu;
        talk.eCUTTALK = ECUTTALK.CUTTALK_AUTO_SAVE_001;
        _game.cutSceneMaster_Labi.CSs.Add(Scene(ECUTID.LABI_01, enter, talk, Step(EBHAVIORTYPE.TERMINATE)));
        _quest.QUEST_LABI_TALK.Add(new QuestTalk { eCUTID = ECUTID.LABI_01, PROB = 1 });
        WalkInto(EROOMTYPE.REST);

        Press(GameObject.Find("TALK"));
        var question = ScenePrefabs.Part(DialogContainerManager.Ins, "_textDiscription").GetComponent<TMPro.TextMeshProUGUI>().text;
        Assert.NotEmpty(question);
        Assert.Equal(UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONFIRE_SELECT_LABITALK), question);
        Press(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK"));
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(0, _game.GetSaveData().currentDungeon.SelectCost);
        Assert.NotNull(GameObject.Find("BChar(Clone)CUT_PLAYER_CH_Natsu"));

        Press(GameObject.Find("_buttonEvent"));
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Contains(ECUTID.LABI_01, _game.GetSaveData().archiverecord.eCLREARCUTIDs);
        Assert.Equal(ESCREEN.DUGEON, _game.CURRENT_SCREENs.Last());
        Assert.Null(CutScene());
    }

    // An event room's cut asks a two-way question; each answer plays its own sub cut (here each marks a cut of
    // its own as seen) and the event ends back in the dungeon.
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void AnEventsChoiceLeadsWhereItSays(int answer)
    {
        var marks = new[] { ECUTID.CLEAR_FLG_A00, ECUTID.CLEAR_FLG_B00 };
        var subCuts = new[] { ECUTID.PT_ADD_CUT_CHOICE_01, ECUTID.PT_ADD_CUT_CHOICE_02 };
        var ask = Step(EBHAVIORTYPE.QABUTTON);
        for (var i = 0; i < 2; i++)
        {
            ask.CUTQABUTTONDATAS.Add(MainScene.Filled(new CutButtonData { EBUTTONPOS = BUTTONPOS.CENTER }));
            ask.CUTQABUTTONDATAS[i].SUBCUTPROBs.Add(new SubCutProb { SUBCUTID = subCuts[i], PROB = 1 });
            var mark = Step(EBHAVIORTYPE.ADD_CUTID);
            mark.ADD_CUTID = marks[i];
            Cut(subCuts[i], mark);
        }
        Cut(ECUTID.EVENT_STONE, ask, Step(EBHAVIORTYPE.TERMINATE));
        WalkInto(EROOMTYPE.EVENT, new EventCut { eCUTID = ECUTID.EVENT_STONE, prob = 1 });
        var answers = ScenePrefabs.Part(CutScene(), "_buttonLayoutCenter").transform;
        Assert.Equal(2, answers.childCount);

        Press(answers.GetChild(answer).gameObject);
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        var seen = _game.GetSaveData().archiverecord.eCLREARCUTIDs;
        Assert.Contains(marks[answer], seen);
        Assert.DoesNotContain(marks[1 - answer], seen);
        Assert.Contains(ECUTID.EVENT_STONE, seen);
        Assert.Equal(ESCREEN.DUGEON, _game.CURRENT_SCREENs.Last());
        Assert.Null(CutScene());
    }

    // The shop stocks one of two wares of the same price, drawn at random, and shows it selected; bought, it goes
    // into the item bag for its price in lacrima, whichever was drawn, and shows as bought.
    [Fact]
    public void TheShopSellsItsWareForItsPrice()
    {
        Cut(ECUTID.SHOP, Step(EBHAVIORTYPE.SHOP));
        var wares = new[] { ITEM.EITEMID.IT_Meet_B, ITEM.EITEMID.IT_Exball };
        var table = new SHOP.ItemShopTable { iTEMPROBs = new List<SHOP.ITEMPROB>() };
        foreach (var id in wares)
        {
            _game.itemMaster.Items.Add(MainScene.Filled(new ITEM.Item { ID = id, BUYC = 3 }));
            table.iTEMPROBs.Add(new SHOP.ITEMPROB { ID = id, Num = 1 });
        }
        _game.shopTableMaster.SHOPTABLES.Add(MainScene.Filled(new SHOP.ShopTable { ID = SHOP.ESHOPTABLEID.MULTI_01, itemShopTable = table }));
        _game.systemVariableMaster.SystemPrm.DefultItemSlot_Solo = 3;
        WalkInto(EROOMTYPE.SHOP);
        var save = _game.GetSaveData();
        save.lacrimaDatas.Single(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number = 10;

        Press(GameObject.Find("_buttonShopBuy"));

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(7, save.GetLacrimaNum());
        Assert.Contains(save.itemDatas.Single().eITEMID, wares);
        Assert.Equal(0.3f, Object.FindObjectsOfType<CutShopButtonManager>().Single(w => w.CurrentSaleData != null).GetComponent<CanvasGroup>().alpha);
    }

    // An endless quest's shop asks its correction factor times a charm's price; bought, the charm costs that much.
    [Fact]
    public void AnEndlessQuestsShopSellsACharmForItsCorrectedPrice()
    {
        Cut(ECUTID.SHOP, Step(EBHAVIORTYPE.SHOP));
        var charm = MainScene.Filled(new AMULET.Amulet { ID = AMULET.EAMULETID.AM_046, BUYC = 3, ICON = new Sprite() });
        charm.AMULETVALUES.Add(MainScene.Filled(new AMULET.AmuletValue { eAMULETYTYPE = AMULET.EAMULETYTYPE.LUCKY }));
        _game.amuletMaster.Amulets.Add(charm);
        var table = new SHOP.AmuletShopTable { aMULETROBs = new List<SHOP.AMULETROB> { new SHOP.AMULETROB { ID = charm.ID, Num = 1 } } };
        _game.shopTableMaster.SHOPTABLES.Add(MainScene.Filled(new SHOP.ShopTable { ID = SHOP.ESHOPTABLEID.MULTI_01, amuletShopTable = table }));
        _quest.eQUESTTYPE = EQUESTTYPE.MUGEN;
        WalkInto(EROOMTYPE.SHOP);
        var save = _game.GetSaveData();
        save.lacrimaDatas.Single(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number = 100;
        var price = 3 * _game.systemVariableMaster.mUGENPrm.shopPrm.AMULET_PRICE_CORRECTION_FACTOR;

        Press(GameObject.Find("_buttonShopBuy"));

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(100 - price, save.GetLacrimaNum());
    }

    // A spell ware: the shop draws its spell from the magic master (here one spell, whichever rarity is drawn);
    // bought, the spell goes into the hero's deck for its price in lacrima, and the ware shows as bought.
    [Fact]
    public void TheShopSellsASpellIntoTheDeck()
    {
        Cut(ECUTID.SHOP, Step(EBHAVIORTYPE.SHOP));
        _game.magicMaster.MAGICs.Add(MainScene.Filled(new MAGIC.Magic { ID = MAGIC.EMAGICID.MG_SummonAquarius_1, MPCOST = 2, TYPE = MAGIC.EMAGICTYPE.ATTACK, BUYC = 3 }));
        var table = new SHOP.MagicShopTable { mAGICPROBs = new List<SHOP.MAGICPROB> { new SHOP.MAGICPROB { Num = 1 } } };
        _game.shopTableMaster.SHOPTABLES.Add(MainScene.Filled(new SHOP.ShopTable { ID = SHOP.ESHOPTABLEID.MULTI_01, magicShopTable = table }));
        WalkInto(EROOMTYPE.SHOP);
        var save = _game.GetSaveData();
        save.lacrimaDatas.Single(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number = 10;
        var deck = save.charaDatas[0].PlayerData.currentLacryma.MagicList;
        var before = deck.Count;

        Press(GameObject.Find("_buttonShopBuy"));

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(7, save.GetLacrimaNum());
        Assert.Equal(before + 1, deck.Count);
        Assert.Equal(MAGIC.EMAGICID.MG_SummonAquarius_1, deck.Last().EMAGICID);
        Assert.Equal(0.3f, Object.FindObjectsOfType<CutShopButtonManager>().Single(w => w.CurrentSaleData != null).GetComponent<CanvasGroup>().alpha);
    }

    // The credits: a frame, two credit lines and the closing roll play through, and the cut closes into its
    // end event.
    [Fact]
    public void TheCreditsRollToTheirEnd()
    {
        var text = ScriptableObject.CreateInstance<UnityEngine.Localization.Tables.StringTable>();
        AssetRegistry.Register("INPUT_JAPANESE", text);
        text.AddEntry("CUTTALK_CREDIT_T_OriginalAuthor", "Original author");
        text.AddEntry("CUTTALK_END_MESSAGE_001", "Thanks");
        var frame = Step(EBHAVIORTYPE.COMIC_FRAME);
        frame.FRAME_ENABLE = true;
        var lines = Step(EBHAVIORTYPE.CREDIT);
        lines.CREDIT_DURATION = 1;
        lines.CREDITs.Add(new CREDIT.CreditViewData { TITLE_ECUTTALK = ECUTTALK.CUTTALK_CREDIT_T_OriginalAuthor, NAME_ECUTTALKs = new List<ECUTTALK> { ECUTTALK.CUTTALK_END_MESSAGE_001 } });
        lines.CREDITs.Add(new CREDIT.CreditViewData { TITLE_ECUTTALK = ECUTTALK.CUTTALK_END_MESSAGE_001 });
        var roll = Step(EBHAVIORTYPE.END_CREDIT);
        roll.END_CREDIT_DURATION = 2;
        roll.END_CREDITs.Add(new CREDIT.EndCreditViewData { NextDuration = 1 });
        Cut(ECUTID.ENDING, frame, lines, roll, Step(EBHAVIORTYPE.TERMINATE));
        var ended = 0;
        var end = new UnityEngine.Events.UnityEvent();
        end.AddListener(() => ended++);

        _game.OpenCutScene(new CutSceneManager_in { eCUTID1 = ECUTID.ENDING, EndEvent = end });
        FrameLoop.Run(60);
        Assert.Null(FrameLoop.LastException);
        var credit = Object.FindObjectOfType<CREDIT.CreditUIManager>();
        Assert.Equal("Thanks", ScenePrefabs.Part(credit, "_textName").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("Original author", ScenePrefabs.Part(Object.FindObjectOfType<CREDIT.EndCreditUIManager>(), "_textTitle").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(0, ended);

        FrameLoop.Run(600);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(1, ended);
        Assert.Null(CutScene());
        Assert.Contains(ECUTID.ENDING, _game.GetSaveData().archiverecord.eCLREARCUTIDs);
    }

    // The shop's upgrade, for every shipped spell the hero can be offered (the shipped magic and buff masters, read as
    // the start reads them; the rare draw asked first, so the one rare spell is offered with all the common ones): the
    // ware of a held spell, chosen, offers the upgrade, which opens the hero's deck on that spell; confirmed, the held
    // copy goes up a grade for the ware's price in lacrima, and the shop comes back usable.
    [Fact]
    public void TheShopUpgradesEachShippedSpellHeldForItsPriceAndComesBack()
    {
        // The shop shows the party's status, its item bag and menu, which the deck's screen opened over it takes.
        var show = Step(EBHAVIORTYPE.DISPLAY_BDUI);
        show.EUIOBJs.AddRange(new[] { EUIOBJ.CHARASTATUS, EUIOBJ.ITEM, EUIOBJ.MENU });
        Cut(ECUTID.SHOP, show, Step(EBHAVIORTYPE.SHOP));
        foreach (var master in new[] { "magicMaster", "buffDebuffMaster" }) Masters.Load(_game, master);
        var spells = _game.magicMaster.MAGICs.Where(m => m.eCHARAID == ECHARAID.CH_None || m.eCHARAID == ECHARAID.CH_Natsu).Select(m => m.ID).ToList();
        _game.systemVariableMaster.ScreenReward.rarityLots.RemoveAll(l => l.RARITY == MAGIC.ERARITY.COMMON);
        var table = new SHOP.MagicShopTable { NUM = spells.Count, mAGICPROBs = spells.Select(_ => new SHOP.MAGICPROB { Num = 1 }).ToList() };
        _game.shopTableMaster.SHOPTABLES.Add(MainScene.Filled(new SHOP.ShopTable { ID = SHOP.ESHOPTABLEID.MULTI_01, magicShopTable = table }));
        var save = _game.GetSaveData();
        var deck = save.PlayableCharacters.Single().PlayerData.currentLacryma.MagicList;
        deck.Clear();
        foreach (var id in spells) deck.Add(new MAGIC.MagicSlotData { UID = deck.Count + 1, EMAGICID = id });
        WalkInto(EROOMTYPE.SHOP);
        save.lacrimaDatas.Single(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number = 1000;
        var wares = Object.FindObjectsOfType<CutShopButtonManager>().Where(w => w.CurrentSaleData != null).ToList();
        Assert.Equal(spells.OrderBy(id => id), wares.Select(w => w.CurrentSaleData.magicSlotData.EMAGICID).OrderBy(id => id));

        foreach (var ware in wares)
        {
            var sale = ware.CurrentSaleData;
            var held = deck.Single(m => m.EMAGICID == sale.magicSlotData.EMAGICID);
            var lacrima = save.GetLacrimaNum();
            ware.GetComponent<Button>().Select();
            FrameLoop.Run(10);
            Press(GameObject.Find("_buttonShopUpgrade"));
            Assert.Null(FrameLoop.LastException);
            Assert.Equal(ESCREEN.SELECTMAGIC, _game.CURRENT_SCREENs.Last());
            Press(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
            Press(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK"));

            Assert.Null(FrameLoop.LastException);
            Assert.Equal(1, held.Count);
            Assert.Equal(lacrima - sale.BUYC, save.GetLacrimaNum());
            Assert.Equal(ESCREEN.CUT, _game.CURRENT_SCREENs.Last());
            Assert.True(GameObject.Find("_buttonShopClose").GetComponent<Button>().IsInteractable());
        }
    }

    // An endless quest's event cut brings a recruit to the party; with no combo ability of the recruit's own in the
    // ability master, the recruit still joins.
    [Fact]
    public void AnEndlessQuestsRecruitWithNoComboAbilityJoinsTheParty()
    {
        // The recruit's grid of abilities, none of them a combo.
        var lucy = MainScene.Filled(new Chara { ID = ECHARAID.CH_Lucy, HP = 30, MP = 5 });
        var abilities = System.Enum.GetValues<ABILITY.EABILITID>().Skip(1).Take(25).ToArray();
        for (int i = 0; i < abilities.Length; i++)
        {
            _game.abilityMaster.ABILITIES.Add(MainScene.Filled(new ABILITY.Ability { ID = abilities[i], LV = i == 0 ? 0 : i < 5 ? 1 : i < 13 ? 2 : i < 21 ? 3 : 4 }));
            lucy.eABILITIEs.Add(abilities[i]);
        }
        _game.charaMaster.Charas.Add(lucy);
        // The recruit's extra cards are drawn from the magic master.
        _game.magicMaster.MAGICs.Add(MainScene.Filled(new MAGIC.Magic { ID = MAGIC.EMAGICID.MG_SummonAquarius_1, MPCOST = 2, TYPE = MAGIC.EMAGICTYPE.ATTACK }));
        var enter = Step(EBHAVIORTYPE.INSTANTIATE_PLAYER);
        enter.BSEQ = 1;
        enter.INSTANTIATE_ID = new ID_DATA { OBJIDTYPE = EOBJIDTYPE.PLAYER, CHARAID = ECHARAID.CH_Lucy };
        var join = Step(EBHAVIORTYPE.PLAYERADD_DUNGEON);
        join.BSEQ = 1;
        Cut(ECUTID.EVENT_STONE, enter, join, Step(EBHAVIORTYPE.TERMINATE));
        // An endless quest's event rooms draw from the quest's own list of cuts.
        var recruit = new EventCut { eCUTID = ECUTID.EVENT_STONE, prob = 1 };
        _quest.MugenEventCuts.Add(recruit);
        _quest.eQUESTTYPE = EQUESTTYPE.MUGEN;
        WalkInto(EROOMTYPE.EVENT, recruit);
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ECHARAID.CH_Natsu, ECHARAID.CH_Lucy }, _game.GetSaveData().charaDatas.Select(c => c.PlayerData.eCHARAID));
    }
}
