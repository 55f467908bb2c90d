using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AMULET;
using AMURETICON;
using CHAR;
using COMDATA;
using CUT;
using EV;
using QUEST;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

// The character select as the program joins it: GameManager opens it for the guild, a quest is taken
// from the board, a character is chosen, an amulet is put in a slot, and the hold on the start enters the dungeon.
public class SelectFlowTest : SceneTest
{
    readonly GameManager _game;
    readonly Quest _quest = new Quest { ID = EQUESTID.QS_GATE, eQUESTTYPE = EQUESTTYPE.SOLO, StartFloor = 1, MaxFloor = 1 };
    static readonly TUT.TUTORIALID[] ReadTutorials =
    {
        TUT.TUTORIALID.TR_DUNGEON_003, TUT.TUTORIALID.TR_QUEST_006, TUT.TUTORIALID.TR_DUNGEON_009, TUT.TUTORIALID.TR_DUNGEON_010,
        TUT.TUTORIALID.TR_QUEST_003,
    };

    // The main scene with the masters the dungeon reads (as DungeonFlowTest boots it), the guild's quest board
    // holding one solo quest, an amulet anyone may wear, and the cut scene's stage with the party on it.
    public SelectFlowTest()
    {
        _game = OwnEntries(MainScene.Build());
        _game.charaMaster.Charas.Add(MainScene.Filled(new Chara { ID = ECHARAID.CH_Natsu, GUILDID = GUILD.EGUILDID.GL_FAIRYTAIL, HP = 40, MP = 5 }));
        var guild = MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL });
        guild.SOLOQUEST.Add(_quest.ID);
        _game.guildMaster.Guilds.Add(guild);
        _quest.QUESTDETAILs.Add(new QuestDetails { FloorNumber = 1, MAXSTEPS = 5, MaxLacrima = 99 });
        _quest.QUESTDETAILs[0].eROOMTYPEs.Add(new QuestRoomTypeDetails { eROOMTYPE = EROOMTYPE.NONE });
        _game.questMaster.Quests.Add(MainScene.Filled(_quest));
        _game.roomEventMaster.EVENTs.Add(new RoomEvent { ID = EROOMTYPE.NONE });
        _game.dungeonMaster.DGs.Add(new DUN.Dungeon());
        _game.difficultyMaster.Difficultys.Add(new DIFF.Difficulty());
        _game.lacrimaMaster.Lacrimas.Add(new LA.Lacrima { ID = LA.ELACRIMAID.LIFE });
        var amulet = MainScene.Filled(new Amulet { ID = EAMULETID.AM_046, eCHARAID = ECHARAID.CH_None, ICON = new Sprite() });
        amulet.AMULETVALUES.Add(MainScene.Filled(new AmuletValue { eAMULETYTYPE = EAMULETYTYPE.LUCKY }));
        _game.amuletMaster.Amulets.Add(amulet);
        foreach (var id in ReadTutorials) _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = id });
        // The guild's background cut: the stage with Natsu's figure, which the select makes its panel of.
        var natsu = MainScene.Filled(new Behavior { TYPE = EBHAVIORTYPE.INSTANTIATE_PLAYER, TALK_CHANGE_BSEQ_VALUE_NAME = -1, VOLUME = -1, PITCH = -1 });
        natsu.INSTANTIATE_ID = new ID_DATA { OBJIDTYPE = EOBJIDTYPE.PLAYER, CHARAID = ECHARAID.CH_Natsu };
        _game.cutSceneMaster.CSs.Add(new CutScene { ID = ECUTID.OPENING_02, NAME = "OPENING_02", BEHAVIORs = new List<Behavior> { natsu } });
        guild.GUILDCUTs.Add(new GUILD.GuildCut { CLEARCUT = ECUTID.OPENING_01, PLAYCUT = ECUTID.OPENING_02 });
        FrameLoop.Run(60);
        _game.NewGame(1);
        var save = _game.GetSaveData();
        foreach (var id in ReadTutorials) save.tutorials.Add(new SaveData.TutorialState { ID = id, Read = true });
        save.AcquiredAmulets.Add(amulet.ID);
        // A player past the opening, whose guild shows its background cut.
        save.archiverecord.eCLREARCUTIDs.Add(ECUTID.OPENING_01);
    }

    static void Submit(GameObject go)
    {
        go.GetComponent<Button>().Select();
        FrameLoop.Run(10);
        Assert.Null(FrameLoop.LastException);
        go.GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(60);
        Assert.Null(FrameLoop.LastException);
    }

    // The guild opens on its stage and its solo entry opens the select; its solo quest is taken from the board and
    // Natsu from the stage.
    void ChooseNatsu()
    {
        _game.OpenGuildScrean();
        FrameLoop.Run(90);
        ScenePrefabs.Part(Object.FindObjectOfType<GuildManager>(), "_buttonSolo").GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(60);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ESCREEN.CHARASELECT, _game.CURRENT_SCREENs.Last());
        Submit(Object.FindObjectOfType<DungeonIconManager>().gameObject);
        Submit(GameObject.Find("BChar(Clone)CUT_PLAYER_CH_Natsu"));
    }

    // A solo party enters from the amulet panel: the start is held and the quest's dungeon opens with
    // the chosen character and the amulets in its slots (Natsu's own, from the master).
    [Fact]
    public void AQuestTakenWithACharacterEntersItsDungeonWithItsAmulets()
    {
        _game.charaMaster.Charas[0].EAMULETIDs.Add(EAMULETID.AM_046);
        ChooseNatsu();
        var action = Key(ScenePrefabs.Part(CharaSelectManager.Ins, "_buttonDungeonStart"));
        action.SetValue(1f);
        FrameLoop.Run(120);
        action.SetValue(0f);
        FrameLoop.Run(120);

        Assert.Null(FrameLoop.LastException);
        var save = _game.GetSaveData();
        Assert.Equal(ESCREEN.DUGEON, _game.CURRENT_SCREENs.Last());
        Assert.Null(Object.FindObjectOfType<CharaSelectManager>());
        Assert.Equal(_quest.ID, save.currentDungeon.qUESTID);
        Assert.Equal(ECHARAID.CH_Natsu, save.charaDatas.Single().PlayerData.eCHARAID);
        Assert.Equal(EAMULETID.AM_046, save.currentAmulet.Single().eAMULETID);
        Assert.Equal(EAMULETID.AM_046, Object.FindObjectOfType<BDUIAmuletManager>().GetComponentInChildren<AmuletIconManager>().AmuletIconView.AmuletData.ID);
    }

    // An amulet slot opens the amulet select; the amulet chosen there goes into the slot and into the
    // character's saved amulets, and the select closes back to the amulet panel.
    [Fact]
    public void AnAmuletChosenForASlotIsEquippedIntoTheSaveData()
    {
        ChooseNatsu();
        var slot = Object.FindObjectsOfType<CharaSelectAmuletSlotManager>().Single(s => s.Slot == 0);

        Submit(slot.gameObject);
        Assert.Equal(ESCREEN.AMULETSELECT, _game.CURRENT_SCREENs.Last());
        Submit(Object.FindObjectsOfType<AmuletIconManager>().Single(i => i.AmuletIconView.AmuletData.ID == EAMULETID.AM_046).gameObject);

        Assert.Equal(ESCREEN.CHARASELECT, _game.CURRENT_SCREENs.Last());
        Assert.Null(Object.FindObjectOfType<AmuletSelectManager>());
        Assert.Equal(EAMULETID.AM_046, slot.ID);
        Assert.Equal(new[] { EAMULETID.AM_046 }, _game.GetSaveData().PlayableCharacters.Single().PlayerData.EAMULETIDs);
    }

    // A character's own ability stays on it in the dungeon when none of its amulets brings an ability of its own.
    [Fact]
    public void AnAmuletWithoutAnAbilityOfItsOwnLeavesTheCharactersAbility()
    {
        // The abilities of a character's grid: the first of level 0 is the one it starts with.
        var abilities = System.Enum.GetValues<ABILITY.EABILITID>().Skip(1).Take(25).ToArray();
        for (int i = 0; i < abilities.Length; i++)
        {
            _game.abilityMaster.ABILITIES.Add(MainScene.Filled(new ABILITY.Ability { ID = abilities[i], LV = i == 0 ? 0 : i < 5 ? 1 : i < 13 ? 2 : i < 21 ? 3 : 4 }));
            _game.charaMaster.Charas[0].eABILITIEs.Add(abilities[i]);
        }
        _game.charaMaster.Charas[0].EAMULETIDs.Add(EAMULETID.AM_046);
        ChooseNatsu();
        Hold(ScenePrefabs.Part(CharaSelectManager.Ins, "_buttonDungeonStart"));
        FrameLoop.Run(120);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ESCREEN.DUGEON, _game.CURRENT_SCREENs.Last());
        Assert.Equal(new[] { abilities[0] }, _game.GetSaveData().charaDatas.Single().PlayerData.currentLacryma.AbilityIds);
    }
}
