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
        // The BDUI and dungeon screens as DungeonFlowTest builds them, the BDUI with its amulet panel.
        MainScene.Set(_game, "_screenBDUIPrefab", AmuletPanel(DungeonFlowTest.BDUIPrefab()));
        MainScene.Set(_game, "_screenDungeonPrefab", DungeonFlowTest.DungeonPrefab());
        FrameLoop.Run(60);
        _game.NewGame(1);
        var save = _game.GetSaveData();
        foreach (var id in ReadTutorials) save.tutorials.Add(new SaveData.TutorialState { ID = id, Read = true });
        save.AcquiredAmulets.Add(amulet.ID);
        Stage();
    }

    static void Add<T>(Component owner, params string[] parts) where T : Component
    {
        foreach (var part in parts) ScenePrefabs.Part(owner, part).AddComponent<T>();
    }

    // What a selectable entry carries: its input group, the select hook and the button.
    static GameObject Clickable(GameObject go)
    {
        go.AddComponent<CanvasGroup>();
        go.AddComponent<CustomButton>();
        go.AddComponent<Button>();
        return go;
    }

    // The BDUI screen's amulet panel, which shows the amulets the party took in.
    static GameObject AmuletPanel(GameObject bdui)
    {
        var panel = new GameObject(EUIOBJ.AMULET.ToString());
        panel.transform.SetParent(bdui.transform);
        panel.AddComponent<CanvasGroup>();
        MainScene.Set(ScenePrefabs.Attach<BDUIAmuletManager>(panel), "_amuletIconPrefab", AssetRegistry.Get<GameObject>("Assets/Resource/Prefab/AmuletIcon.prefab"));
        var entry = System.Activator.CreateInstance(typeof(BDUIManager).GetNestedType("UIObject", BindingFlags.NonPublic));
        MainScene.Set(entry, "eUIOBJ", EUIOBJ.AMULET);
        MainScene.Set(entry, "OBJ", panel);
        ((System.Collections.IList)typeof(BDUIManager).GetField("_uiObjects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bdui.GetComponent<BDUIManager>())).Add(entry);
        return bdui;
    }

    // The guild's cut scene, its stage holding the playable characters' figures that the select makes its panels of.
    void Stage()
    {
        var cut = ScenePrefabs.SceneObject<CutSceneManager>();
        var figure = Clickable(new GameObject("Natsu"));
        figure.transform.SetParent(cut.transform);
        var list = (System.Collections.IList)typeof(CutSceneManager).GetField("OBJLISTs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cut);
        list.Add(new ObjList { ID = (int)ECHARAID.CH_Natsu, OBJIDTYPE = EOBJIDTYPE.PLAYER, OBJ = figure });
        MainScene.Set(_game, "_screenCutScene", cut.gameObject);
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

    // GameManager opens the select for the guild; its solo quest is taken from the board and Natsu from the stage.
    void ChooseNatsu()
    {
        _game.OpenCharaSelectScreen(new CharaSelectManager_in { eGUILDID = GUILD.EGUILDID.GL_FAIRYTAIL });
        FrameLoop.Run(60);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(ESCREEN.CHARASELECT, _game.CURRENT_SCREENs.Last());
        Submit(Object.FindObjectOfType<DungeonIconManager>().gameObject);
        Submit(GameObject.Find("Natsu"));
    }

    // A solo party enters from the amulet panel: the start is held and the quest's dungeon opens with
    // the chosen character and the amulets in its slots (Natsu's own, from the master).
    [Fact]
    public void AQuestTakenWithACharacterEntersItsDungeonWithItsAmulets()
    {
        _game.charaMaster.Charas[0].EAMULETIDs.Add(EAMULETID.AM_046);
        ChooseNatsu();
        var hold = ScenePrefabs.Part(CharaSelectManager.Ins, "_buttonDungeonStart").GetComponent<CALBETEC.UI.ButtonIndicatorHoldController>();
        var action = ((InputActionReference)typeof(CALBETEC.UI.ButtonIndicatorControllerBase).GetField("_inputActionRef", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hold)).action;
        action.Enable();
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
}
