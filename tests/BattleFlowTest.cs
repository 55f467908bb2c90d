using System;
using System.Collections.Generic;
using System.Linq;
using AM;
using CHAR;
using COMDATA;
using ENEMY;
using MAGIC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// A battle as a dungeon room opens it: GameManager opens the battle screen over the BDUI screen, BattleManager
// sets up the party and the enemy group from the masters, the party's magic and the enemy's reply take their
// turns, and the end hands the screen back to the dungeon. The masters hold one character, one magic and one
// enemy; the main scene's placeholder prefabs hold what the battle reads (the art is not shipped).
public class BattleFlowTest : SceneTest
{
    readonly GameManager _game;
    readonly SaveData _save;
    GameObject _dungeon;
    string _ended;

    public BattleFlowTest()
    {
        _game = OwnEntries(MainScene.Build());
        FrameLoop.Run(30);

        // The magic's effects are the battle's placeholder effect, and the character's animation the fighter's.
        var fx = _game.systemVariableMaster.ScreenBattle.BUICommandPrefab.FX_DRAW;
        var magic = MainScene.Filled(new Magic { ID = EMAGICID.MG_FireDash_1, MAIN_MAGICKIND = EMAGICKIND.DMG, TOTALHIT = 1, MAGLISTs = new List<int> { 30 }, ACT = "attack" });
        magic.FX = magic.FX_Range = magic.COMMAND_FX = magic.SUB_KIND_SELF_FX.Fx = fx;
        _game.magicMaster.MAGICs.Add(magic);
        var fighter = ScenePrefabs.Part(AssetRegistry.Get<GameObject>("Assets/Resource/Prefab/ScreenBattle.prefab").GetComponent<BattleManager>(), "BcharPrefab");
        _game.charaMaster.Charas.Add(MainScene.Filled(new Chara { ID = ECHARAID.CH_Natsu, HP = 50, MP = 5, MPGAIN = 3, SPD = 5, MAGIC_LIST = Enumerable.Repeat(magic.ID, 4).ToList(),
            ANIMATOR_CONTROLLER = fighter.GetComponent<Animator>().runtimeAnimatorController }));
        var reply = new ActionList { ePATTERN = EPATTERN.NOMAL, PROB = 10, MAGICIDs = new List<EMAGICID> { magic.ID } };
        _game.enemyMaster.ENEMYs.Add(MainScene.Filled(new Enemy { ID = EENEMYID.EN_TURTLE, HP = 50, ActionList = new List<ActionList> { reply } }));
        _game.dungeonMaster.DGs.Add(new DUN.Dungeon());
        _game.guildMaster.Guilds.Add(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL });

        // A new game's save past the tutorials, with the starting character in the party.
        _game.NewGame(1);
        _save = _game.GetSaveData();
        var tutorials = Enum.GetValues(typeof(TUT.TUTORIALID)).Cast<TUT.TUTORIALID>();
        _game.tutorialMaster.Tutorials.AddRange(tutorials.Select(id => new TUT.Tutorial { ID = id }));
        _save.tutorials.AddRange(tutorials.Select(id => new SaveData.TutorialState { ID = id, Read = true }));
        _save.charaDatas = new List<CharaData> { _save.PlayableCharacters[0] };
        _game.questMaster.Quests.Add(new QUEST.Quest { ID = QUEST.EQUESTID.QS_GATE, StartFloor = 1, MaxFloor = 1,
            QUESTDETAILs = { new QUEST.QuestDetails { FloorNumber = 1, MAXSTEPS = 5, eROOMTYPEs = { new QUEST.QuestRoomTypeDetails { eROOMTYPE = EV.EROOMTYPE.NONE } } } } });
        _game.roomEventMaster.EVENTs.Add(new EV.RoomEvent { ID = EV.EROOMTYPE.NONE });
        _game.difficultyMaster.Difficultys.Add(new DIFF.Difficulty());
    }

    // The party takes its places in the quest's dungeon as GameManager opens it (the BDUI screen, then the dungeon
    // screen, which adds the party's status panels and sets up the item bag), and an enemy room opens the battle: the
    // group's waves (one enemy each), the three endings, and the dungeon put away while the battle runs. The battle's
    // draws are seeded. Returns the battle's data once the enemies are in.
    TempBattleData Open(int enemyHp, int waves = 1)
    {
        UtilityManager.Ins.CharaInit(_save.charaDatas);
        _game.OpenBDUIScreen();
        _game.OpenDungeonScreen(new DUNGEON.DungeonManager_In { eQUESTID = QUEST.EQUESTID.QS_GATE, startfloor = 1 });
        FrameLoop.Run(180);
        CALBETECRandom.SetSeed(1);
        _dungeon = _game.GetScreenDungeon();
        _game.enemyMaster.ENEMYs[0].HP = enemyHp;
        var group = new EnemyGroupData { eNEMYGROUPs = new List<EnemyGroup>() };
        for (int i = 0; i < waves; i++)
            group.eNEMYGROUPs.Add(new EnemyGroup { eNEMYDATAs = new List<EnemyDatas> { new EnemyDatas { eNEMYID = EENEMYID.EN_TURTLE } } });
        var input = new BattleManager_In { enemyGroup = group, WakeUpObject = _dungeon, eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT };
        input.WinEvent.AddListener(() => _ended += "WIN");
        input.LoseEvent.AddListener(() => _ended += "LOSE");
        input.EscapeEvent.AddListener(() => _ended += "ESCAPE");
        _save.eRESUME_TYPE = ERESUME_TYPE.BATTLE;
        _game.OpenBattleScreen(input);
        _dungeon.SetActive(false);
        FrameLoop.Run(300);
        return BattleManager.Ins.TempBattleData;
    }

    // A team member: the character added to the master, and its status, at the given place and order, to the party.
    CharaData Join(Chara chara, EPOS pos, int seq)
    {
        _game.charaMaster.Charas.Add(chara);
        var player = new PlayerData();
        player.PlayerDataInit(chara);
        var member = new CharaData();
        member.InitPlayerStatus(player, pos, seq);
        _save.charaDatas.Add(member);
        return member;
    }

    // The party's turn: the first card of the hand.
    void PlayerAttacks()
    {
        Assert.NotNull(Object.FindObjectOfType<BUICommandManager>());
        PlayCard(_game, _save.charaDatas[0].PlayerData.HandCard.First(card => !card.EmptyFlg).cOMMANDID);
    }

    // The item bag's button, then the bag's first item.
    void PressTheBagsItem()
    {
        var bag = BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM).GetComponent<BDUIItemManager>();
        ScenePrefabs.Part(bag, "_buttonBug").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(10);
        ScenePrefabs.Part(bag, "_gridLayoutItem").transform.GetChild(0).GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(10);
    }

    void AssertHandedBackToTheDungeon(string ending)
    {
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ending, _ended);
        Assert.DoesNotContain(ESCREEN.BATTLE, _game.CURRENT_SCREENs);
        Assert.Null(_game.GetScreenBattle());
        Assert.True(_dungeon.activeSelf);
        Assert.Null(_save.tmpBattleData);
        Assert.Equal(ERESUME_TYPE.DUNGEON, _save.eRESUME_TYPE);
    }

    [Fact]
    public void TheMagicHitsTheEnemyRepliesAndTheSecondHitWinsBackToTheDungeon()
    {
        var enemy = Open(enemyHp: 50).EnemyDatas.Single().charaData;
        Assert.Contains(ESCREEN.BATTLE, _game.CURRENT_SCREENs);
        Assert.Equal(50, enemy.currentHp);
        PlayerAttacks();
        FrameLoop.Run(300);
        Assert.Equal(20, enemy.currentHp);
        Assert.Equal(20, _save.charaDatas[0].currentHp);

        PlayerAttacks();
        FrameLoop.Run(400);

        Assert.True(enemy.DeathFlg);
        AssertHandedBackToTheDungeon("WIN");
    }

    // An enemy magic of two hits with no hit options and no effect of its own: both hits land, its self-buff is taken
    // once as the magic ends, and the turn comes back to the party.
    [Fact]
    public void TheEnemysTwoHitMagicWithNoEffectHitsTwiceThenHandsTheTurnBack()
    {
        var twoHits = MainScene.Filled(new Magic { ID = EMAGICID.MG_KaryuNoTekken_1, MAIN_MAGICKIND = EMAGICKIND.DMG, TOTALHIT = 2, MAGLISTs = new List<int> { 20 },
            MAGICKINDs = new List<MagicSubKindData> { new MagicSubKindData { eMAGIC_SUB_KIND = EMAGIC_SUB_KIND.SELF_BUFF,
                BUFFDEBUFFIDs = new List<BU.BuffDebuffIndividualData> { new BU.BuffDebuffIndividualData { EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_ATTACK_S } } } } });
        _game.magicMaster.MAGICs.Add(twoHits);
        _game.buffDebuffMaster.BuffDebuffs.Add(MainScene.Filled(new BU.BuffDebuff { ID = BU.EBUFFDEBUFFID.BD_ATTACK_S, vALUTYPE = BU.EVALUTYPE_BUFFDEBUFF.ATK, CATEGORY = BU.EBUFFCATEGORY.BUFF, TURN = 3, VALUE = 5 }));
        _game.enemyMaster.ENEMYs[0].ActionList[0].MAGICIDs = new List<EMAGICID> { twoHits.ID };
        var enemy = Open(enemyHp: 50).EnemyDatas.Single().charaData;
        PlayerAttacks();
        FrameLoop.Run(300);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(20, enemy.currentHp);
        Assert.Equal(30, _save.charaDatas[0].currentHp);
        Assert.Single(enemy.BuffDEBuffs);

        PlayerAttacks();
        FrameLoop.Run(400);

        Assert.True(enemy.DeathFlg);
        AssertHandedBackToTheDungeon("WIN");
    }

    // A range heal with no effect of its own, the party's card and the enemy's reply alike: each heals its side and the
    // turn comes back to the party.
    [Fact]
    public void ARangeHealWithNoEffectHealsItsSide()
    {
        var heal = _game.magicMaster.MAGICs[0];
        heal.MAIN_MAGICKIND = EMAGICKIND.HEAL;
        heal.RANGE = true;
        heal.eFORCETARGET = EFORCETARGET.FORCEPARTYTARGET;
        heal.FX = null;
        var member = _save.charaDatas[0];
        member.currentHp = 10;
        Open(enemyHp: 50);
        PlayerAttacks();
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(40, member.currentHp);
        Assert.NotNull(Object.FindObjectOfType<BUICommandManager>());
    }

    // The redraw button's key held: the cards not chosen are drawn anew (the hand is full again), for the HP cost, once
    // in the battle.
    [Fact]
    public void TheRedrawKeyHeldDrawsANewHandOnceForItsHpCost()
    {
        _game.systemVariableMaster.SystemPrm.ReloadHpCost = 0.1f;
        Open(enemyHp: 50);
        var member = _save.charaDatas[0];

        Hold(ScenePrefabs.Part(Object.FindObjectOfType<BUICommandManager>(), "_uiReloadButton"));
        FrameLoop.Run(60);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(45, member.currentHp);
        Assert.Equal(1, _save.tmpBattleData.ReloadCount);
        Assert.Contains(member.PlayerData.eCHARAID, _save.tmpBattleData.eRELOADs);
        Assert.Equal(4, member.PlayerData.HandCard.Count(card => !card.EmptyFlg));
        Assert.False(ScenePrefabs.Part(Object.FindObjectOfType<BUICommandManager>(), "_uiReloadButton").activeSelf);
    }

    // A deck of three for a hand of four, the hand reloaded by itself: the hand is dealt the three and keeps its last
    // slot empty, and after a card is played the next turn deals again, the battle going on.
    [Fact]
    public void ADeckSmallerThanTheHandIsDealtWhatItHolds()
    {
        var member = _save.charaDatas[0];
        member.PlayerData.currentLacryma.MagicList.RemoveAt(0);
        Open(enemyHp: 100);
        Assert.Equal(3, member.PlayerData.HandCard.Count(card => !card.EmptyFlg));

        PlayCard(_game, member.PlayerData.HandCard.First(card => !card.EmptyFlg).cOMMANDID);
        FrameLoop.Run(300);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(70, BattleManager.Ins.TempBattleData.EnemyDatas.Single().charaData.currentHp);
        Assert.Equal(3, member.PlayerData.HandCard.Count(card => !card.EmptyFlg));
        Assert.NotNull(Object.FindObjectOfType<BUICommandManager>());
    }

    // The burst skill's key held: its cost is its share of the HP, less the share a reload deck bonus takes off.
    [Fact]
    public void TheBurstKeyHeldPaysItsHpCostLessTheReloadDeckBonus()
    {
        _game.systemVariableMaster.SystemPrm.eRELAODCOST = SYS.ERELAODCOST.HP;
        var burst = MainScene.Filled(new ABILITY.Ability { ID = ABILITY.EABILITID.AB_MAGE_DECKBONUS, eVALUTYPE = ABILITY.EABILITYTYPE.SUMMON_ATTACK_ANIM });
        burst.BURST_SKILL_PRM.COST = 0.4f;
        _game.abilityMaster.ABILITIES.Add(burst);
        _game.deckBonusMaster.DBs.Add(new DECK.DeckBonus { TYPE = DECK.EDECKBONUSTYPE.RELOAD, VALUE = 0.1f });
        _game.charaMaster.Charas[0].DECKBONUSs.Add(new DeckBosnuTable { CardCount = 1 });
        _save.charaDatas[0].PlayerData.currentLacryma.AbilityIds.Add(burst.ID);
        Open(enemyHp: 50);

        Hold(ScenePrefabs.Part(Object.FindObjectOfType<BUICommandManager>(), "_uiReloadButton"));

        Assert.Equal(50 - 15, _save.charaDatas[0].currentHp);
    }

    // A team's second member plays a card whose follow-up draws a block card from the deck, the party's target being
    // the first member: the follow-up's block lands on the member who drew it.
    [Fact]
    public void ADeckFollowUpsBlockCardShieldsTheMemberWhoDrewIt()
    {
        var attack = _game.magicMaster.MAGICs[0];
        attack.EXACTION = EEXACTION.BLOCK;
        var block = MainScene.Filled(new Magic { ID = EMAGICID.MG_KaryuNoTekken_1, MAIN_MAGICKIND = EMAGICKIND.BLOCK, TOTALHIT = 1, MAGLISTs = new List<int> { 10 }, ACT = "attack" });
        _game.magicMaster.MAGICs.Add(block);
        var chara = MainScene.Filled(new Chara { ID = ECHARAID.CH_Lucy, HP = 50, MP = 5, SPD = 4, MAGIC_LIST = Enumerable.Repeat(attack.ID, 4).Concat(Enumerable.Repeat(block.ID, 4)).ToList(),
            ANIMATOR_CONTROLLER = _game.charaMaster.Charas[0].ANIMATOR_CONTROLLER });
        var lucy = Join(chara, EPOS.PT_2_2, 1);
        var battle = Open(enemyHp: 50);
        Key(ScenePrefabs.Part(Object.FindObjectOfType<BUICommandManager>(), "_buttonCharaChange_R")).Trigger();
        FrameLoop.Run(60);
        Assert.Equal(0, battle.CTPartySEQ);

        PlayCard(_game, lucy.PlayerData.HandCard.First(card => card.EMAGICID == attack.ID).cOMMANDID);
        FrameLoop.Run(200);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(20, battle.EnemyDatas.Single().charaData.currentHp);
        Assert.Equal(10, lucy.blockPrm.BlockValue);
        Assert.Equal(0, _save.charaDatas[0].blockPrm.BlockValue);
    }

    // The item bag in battle: the bag's button, the item, then the member it is used on; the item heals and leaves
    // the bag.
    [Fact]
    public void AHealingItemFromTheBagHealsTheChosenMember()
    {
        var fx = _game.systemVariableMaster.ScreenBattle.BUICommandPrefab.FX_DRAW;
        _game.itemMaster.Items.Add(MainScene.Filled(new ITEM.Item { ID = ITEM.EITEMID.IT_Water, eITEMTYPE = ITEM.EITEMTYPE.ALLUSE, eTARGET = ITEM.ETARGET.PALYER,
            ITEMVALUE = new ITEM.ItemValue { EITEM_CATEGORY = EITEM_CATEGORY.HP_HEAL, FIXED_VALUE_FLG = true, VALUE = 20 },
            ITEMMAGIC = new ITEM.ItemMagic { MAIN_KIND = EMAGICKIND.HEAL, FX = fx } }));
        var member = _save.charaDatas[0];
        member.currentHp = 20;
        Open(enemyHp: 50);
        _save.itemDatas.Add(new ItemData { eITEMID = ITEM.EITEMID.IT_Water });

        PressTheBagsItem();
        BDUIManager.Ins.GetBDUIStatusPrefabs()[0].GetComponent<BDUIStatusManager>().GetButtonObject().GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(120);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(40, member.currentHp);
        Assert.Empty(_save.itemDatas);
    }

    // Escape: the escape item from the bag, confirmed in the dialog, ends the battle as escaped, back to the dungeon.
    [Fact]
    public void TheEscapeItemConfirmedEndsTheBattleBackToTheDungeon()
    {
        _game.itemMaster.Items.Add(MainScene.Filled(new ITEM.Item { ID = ITEM.EITEMID.IT_Exball, eITEMTYPE = ITEM.EITEMTYPE.BATTLE_ONLY, eTARGET = ITEM.ETARGET.OTHER,
            ITEMVALUE = new ITEM.ItemValue { EITEM_CATEGORY = EITEM_CATEGORY.ESCAPE } }));
        Open(enemyHp: 50);
        _save.itemDatas.Add(new ItemData { eITEMID = ITEM.EITEMID.IT_Exball });

        PressTheBagsItem();
        ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(400);

        Assert.Empty(_save.itemDatas);
        AssertHandedBackToTheDungeon("ESCAPE");
    }

    // The encounter's cut-in banner as the battle opens, and an ability's pop-up: its icon over the member's status
    // panel, gone once it has faded.
    [Fact]
    public void TheEncounterCutInAndAnAbilitysPopUpShow()
    {
        _game.systemVariableMaster.SystemPrm.CutinPrms.Add(new SYS.CutinPrm { eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT, cutInText = new CUT.CutInText() });
        _game.abilityMaster.ABILITIES.Add(MainScene.Filled(new ABILITY.Ability { ID = ABILITY.EABILITID.AB_MAGE_DECKBONUS }));
        Open(enemyHp: 50);
        var status = BDUIManager.Ins.GetBDUIStatusPrefabs()[0];

        BattleManager.Ins.BCHARs[0].GetComponent<BattleActionManager>().PopAbilityMessage(new ShowAbiltyData { bcuistatus = status, eABILITID = ABILITY.EABILITID.AB_MAGE_DECKBONUS });
        FrameLoop.Run(5);
        Assert.Single(status.GetComponentsInChildren<ABILITYICON.AbilityIconManager>());
        FrameLoop.Run(300);

        Assert.Empty(status.GetComponentsInChildren<ABILITYICON.AbilityIconManager>());
        Assert.Null(FrameLoop.LastException);
    }

    [Fact]
    public void TheEnemyFellingTheLastMemberLosesTheBattle()
    {
        _save.charaDatas[0].currentHp = 30;
        var enemy = Open(enemyHp: 50).EnemyDatas.Single().charaData;
        PlayerAttacks();
        FrameLoop.Run(600);

        Assert.Equal(20, enemy.currentHp);
        Assert.True(_save.charaDatas[0].DeathFlg);
        AssertHandedBackToTheDungeon("LOSE");
    }

    [Fact]
    public void AFallenWaveBringsInTheNextAndOnlyTheLastOneWins()
    {
        var battle = Open(enemyHp: 30, waves: 2);
        PlayerAttacks();
        FrameLoop.Run(400);
        Assert.Null(_ended);
        Assert.Equal(2, battle.WaveCount);
        Assert.Equal(30, battle.EnemyDatas.Single().charaData.currentHp);

        PlayerAttacks();
        FrameLoop.Run(400);

        Assert.Equal(2, battle.TotalEnemyCount);
        AssertHandedBackToTheDungeon("WIN");
    }

    // The action button with no card chosen, on the battle's first turn: the member passes and the enemy replies, then
    // the command panel is back.
    [Fact]
    public void TheActionButtonWithNoCardPassesTheFirstTurnToTheEnemy()
    {
        var enemy = Open(enemyHp: 50).EnemyDatas.Single().charaData;
        ScenePrefabs.Part(Object.FindObjectOfType<BUICommandManager>(), "_uiActionButton").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(600);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(50, enemy.currentHp);
        Assert.Equal(20, _save.charaDatas[0].currentHp);
        Assert.NotNull(Object.FindObjectOfType<BUICommandManager>());
    }

    // A team's turn: the member change key hands the command to the next member of those yet to act.
    [Fact]
    public void TheChangeKeyHandsATeamsCommandToTheNextMember()
    {
        var chara = MainScene.Filled(new Chara { ID = ECHARAID.CH_Lucy, HP = 50, MP = 5, SPD = 4, MAGIC_LIST = _game.charaMaster.Charas[0].MAGIC_LIST });
        Join(chara, EPOS.PT_2_2, 1);
        var battle = Open(enemyHp: 50);
        Assert.Equal(0, battle.LiveOrderSEQs[battle.TurnEndCharCount].Seq);

        Key(ScenePrefabs.Part(Object.FindObjectOfType<BUICommandManager>(), "_buttonCharaChange_R")).Trigger();
        FrameLoop.Run(60);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(1, battle.LiveOrderSEQs[battle.TurnEndCharCount].Seq);
        Assert.NotNull(Object.FindObjectOfType<BUICommandManager>());
    }

    // With three members and the middle one skipping its turn, the change key hands the command to the third member,
    // and the skipping member keeps its place in the order.
    [Fact]
    public void TheChangeKeyPassesOverAMemberWhoSkipsItsTurn()
    {
        var spells = _game.charaMaster.Charas[0].MAGIC_LIST;
        Join(MainScene.Filled(new Chara { ID = ECHARAID.CH_Lucy, HP = 50, MP = 5, SPD = 4, MAGIC_LIST = spells }), EPOS.PT_3_2, 1);
        Join(MainScene.Filled(new Chara { ID = ECHARAID.CH_Gray, HP = 50, MP = 5, SPD = 4, MAGIC_LIST = spells }), EPOS.PT_3_3, 2);
        var battle = Open(enemyHp: 50);
        _save.charaDatas[1].TurnSkipFlg = true;
        Assert.Equal(new[] { 0, 1, 2 }, battle.LiveOrderSEQs.Take(3).Select(o => o.Seq));

        Key(ScenePrefabs.Part(Object.FindObjectOfType<BUICommandManager>(), "_buttonCharaChange_R")).Trigger();
        FrameLoop.Run(60);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(0, battle.TurnEndCharCount);
        Assert.Equal(new[] { 2, 1, 0 }, battle.LiveOrderSEQs.Take(3).Select(o => o.Seq));
    }
}
