using System.Linq;
using CHAR;
using QUEST;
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
}
