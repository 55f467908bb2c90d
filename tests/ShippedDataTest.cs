using System.Linq;
using System.Reflection;
using CHAR;
using COMDATA;
using QUEST;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The masters' entries that ship with the program, as the start loads them: a new game gets its
// starting character and the guild's quests, and each quest's floors name what the dungeon reads.
public class ShippedDataTest : SceneTest
{
    [Fact]
    public void ANewGameGetsTheStartingCharacterAndTheGuildsQuestsFromTheShippedData()
    {
        var game = MainScene.Build();
        UnityEngine.FrameLoop.Run(60);
        game.NewGame(1);

        Assert.Null(UnityEngine.FrameLoop.LastException);
        var save = game.GetSaveData();
        var natsu = save.PlayableCharacters.Single().PlayerData;
        Assert.Equal(ECHARAID.CH_Natsu, natsu.eCHARAID);
        Assert.Equal(25, natsu.currentLacryma.AbilityMatrices.Count);
        Assert.True(natsu.currentLacryma.MagicList.Count > game.systemVariableMaster.ScreenSelectMagic.MagicDelMin);
        Assert.Equal(new[] { EQUESTID.QS_GATE, EQUESTID.QS_LABYRINTH }, save.eQUESTIDs);
        Assert.Contains(game.charaMaster.Charas, c => c.ID == ECHARAID.CH_Lucy && c.PLAYABLEFLG);
        foreach (var floor in save.eQUESTIDs.SelectMany(id => game.questMaster.Quests.Single(q => q.ID == id).QUESTDETAILs))
        {
            Assert.Contains(game.dungeonMaster.DGs, d => d.ID == floor.eDUNGEONID);
            Assert.All(floor.eROOMTYPEs, r => Assert.Contains(game.roomEventMaster.EVENTs, e => e.ID == r.eROOMTYPE));
            Assert.All(floor.eROOMTYPEs.SelectMany(r => r.ENEMYGROUPDATAs).SelectMany(g => g.eNEMYGROUPs).SelectMany(w => w.eNEMYDATAs),
                e => Assert.Contains(game.enemyMaster.ENEMYs, m => m.ID == e.eNEMYID));
        }
    }

    // A button pressed as a user does, once the screen lets it be pressed.
    static void Press(GameObject button, int frames = 120)
    {
        for (var i = 0; i < 600 && !button.GetComponent<Button>().IsInteractable(); i++) FrameLoop.Run(1);
        button.GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(frames);
        Assert.Null(FrameLoop.LastException);
    }

    // From the title: a new game in slot 1 (its resume question answered for the guild), the opening story's talk and
    // the notices of the member who joined, the guild; its solo entry opens the character select, whose board holds the
    // guild's quests and whose stage holds both characters; the first quest with Natsu, held on the start, opens the
    // quest's dungeon at its first room.
    [Fact]
    public void ANewGameFromTheTitleReachesTheGuildAndEntersTheDungeonWithTheShippedData()
    {
        var game = MainScene.Build();
        FrameLoop.Run(90);
        Press(GameObject.Find("_buttonNewGame"));
        Press(Object.FindObjectsOfType<SAVELOAD.SaveLoadSlotManager>().First().gameObject);
        Press(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_Cancel"), 300);
        Assert.Equal(ESCREEN.CUT, game.CURRENT_SCREENs.Last());
        Press(GameObject.Find("_buttonEvent"));
        while (game.CURRENT_SCREENs.Last() == ESCREEN.INFO) Press(GameObject.Find("ScreenInfomation/_ButtonClose"));
        Assert.Equal(new[] { ESCREEN.GUILD }, game.CURRENT_SCREENs);
        Assert.Equal(new[] { ECHARAID.CH_Natsu, ECHARAID.CH_Lucy }, game.GetSaveData().PlayableCharacters.Select(c => c.PlayerData.eCHARAID));

        Press(GameObject.Find("_buttonSolo"));
        Assert.Equal(ESCREEN.CHARASELECT, game.CURRENT_SCREENs.Last());
        Assert.Equal(2, Object.FindObjectsOfType<DungeonIconManager>().Length);
        Press(Object.FindObjectsOfType<DungeonIconManager>().First().gameObject, 60);
        Assert.All(new[] { "Natsu", "Lucy" }, name => Assert.True(GameObject.Find("BChar(Clone)CUT_PLAYER_CH_" + name).GetComponent<Button>().IsInteractable()));
        Press(GameObject.Find("BChar(Clone)CUT_PLAYER_CH_Natsu"), 60);
        Press(GameObject.Find("ScreenTutorial/_button_Cancel"), 60);
        var hold = ScenePrefabs.Part(CharaSelectManager.Ins, "_buttonDungeonStart").GetComponent<CALBETEC.UI.ButtonIndicatorHoldController>();
        var start = ((UnityEngine.InputSystem.InputActionReference)typeof(CALBETEC.UI.ButtonIndicatorControllerBase)
            .GetField("_inputActionRef", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hold)).action;
        start.Enable();
        start.SetValue(1f);
        FrameLoop.Run(120);
        start.SetValue(0f);
        FrameLoop.Run(240);
        Press(GameObject.Find("ScreenTutorial/_button_Cancel"), 60);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.DUGEON }, game.CURRENT_SCREENs);
        var save = game.GetSaveData();
        Assert.Equal(EQUESTID.QS_GATE, save.currentDungeon.qUESTID);
        Assert.Equal(ECHARAID.CH_Natsu, save.charaDatas.Single().PlayerData.eCHARAID);
        Assert.Equal(4, Object.FindObjectsOfType<DungeonRoomManager>().Count(r => r.GetComponent<CanvasGroup>().interactable));
    }
}
