using System.Collections.Generic;
using System.Linq;
using CHAR;
using MAGIC;
using MAGICSELECT;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// The deck edit screen as GameManager opens it over the BDUI screen: a card is chosen in the hero's deck, its
// button pressed and the dialog's OK submitted; the deck changes and the screen closes into its end event.
public class DeckEditTest : SceneTest
{
    readonly GameManager _game;
    readonly List<MagicSlotData> _deck;
    int _closed;

    public DeckEditTest()
    {
        _game = MainScene.Build();
        _game.charaMaster.Charas.Add(MainScene.Filled(new Chara { ID = ECHARAID.CH_Natsu, HP = 40, MP = 5 }));
        _game.guildMaster.Guilds.Add(MainScene.Filled(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL }));
        _game.difficultyMaster.Difficultys.Add(MainScene.Filled(new DIFF.Difficulty()));
        foreach (var id in new[] { EMAGICID.MG_SummonAquarius_1, EMAGICID.MG_SummonAries_1, EMAGICID.MG_SummonBargo_1 })
            _game.magicMaster.MAGICs.Add(MainScene.Filled(new Magic { ID = id, MPCOST = 2, TYPE = EMAGICTYPE.ATTACK }));
        FrameLoop.Run(60);
        _game.CloseTitleScreen();
        _game.NewGame(1);
        var save = _game.GetSaveData();
        UtilityManager.Ins.CharaInit(save.PlayableCharacters);
        save.charaDatas = save.PlayableCharacters;
        save.lacrimaDatas = new List<LacrimaData> { new LacrimaData { eLACRIMAID = LA.ELACRIMAID.LIFE } };
        var hero = save.charaDatas[0];
        // The hero's deck, above the 6 cards a delete leaves at least: Aquarius (UIDs 1 to 4) and Aries (5 to 8).
        _deck = hero.PlayerData.currentLacryma.MagicList;
        _deck.Clear();
        for (int uid = 1; uid <= 8; uid++)
            _deck.Add(new MagicSlotData { UID = uid, EMAGICID = uid <= 4 ? EMAGICID.MG_SummonAquarius_1 : EMAGICID.MG_SummonAries_1 });
        _game.OpenBDUIScreen();
        RestResultTest.Status(hero);
    }

    void Open(ESELECTMAGICMODE mode, EMAGICID reward = EMAGICID.NONE, params ESINGULAR[] traits)
    {
        var input = new MagicSelectManager_In { eSELECTMAGICMODE = mode, EndEvent = new UnityEvent(), EndEvent_UI = new UnityEvent() };
        input.Singulars = traits.Select(t => new DIFF.Singular { eSINGULAR = t, Prob = 1 }).ToList();
        input.magicReward = new MagicReward { eCHARAID = ECHARAID.CH_Natsu, magicSlotData = new MagicSlotData { EMAGICID = reward } };
        input.EndEvent.AddListener(() => _closed++);
        _game.OpenSelectMagicScreen(input);
        FrameLoop.Run(30);
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(COMDATA.ESCREEN.SELECTMAGIC, _game.CURRENT_SCREENs.Last());
    }

    static void Press(GameObject button)
    {
        button.GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(60);
        Assert.Null(FrameLoop.LastException);
    }

    // Chooses the deck's card with this UID, presses it, and submits the dialog's OK; then, given one, presses the
    // enchant choice and the OK of the dialog that tells the enchantment.
    void Choose(int uid, string choice = null)
    {
        var card = Object.FindObjectOfType<MagicListManager>().GetIcons().Single(i => i.GetComponent<MagicCommandManager>().ViewData.UID == uid);
        card.GetComponent<Button>().Select();
        FrameLoop.Run(10);
        card.GetComponent<Button>().OnSubmit(null);
        FrameLoop.Run(10);
        Assert.Null(FrameLoop.LastException);
        Assert.True(_game.DialogContainer.activeSelf);
        Press(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK"));
        if (choice != null)
        {
            Press(GameObject.Find(choice));
            Assert.True(_game.DialogContainer.activeSelf);
            Press(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK"));
        }
        Assert.Equal(1, _closed);
        Assert.Null(Object.FindObjectOfType<MagicSelectManager>());
    }

    [Fact]
    public void DeletingACardTakesItOutOfTheDeck()
    {
        Open(ESELECTMAGICMODE.DEL);
        Choose(8);

        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, _deck.Select(m => m.UID));
    }

    [Fact]
    public void AddingTheRewardCardPutsItAtTheDecksEnd()
    {
        Open(ESELECTMAGICMODE.ADD, EMAGICID.MG_SummonBargo_1);
        Choose(1);

        Assert.Equal(9, _deck.Count);
        Assert.Equal(EMAGICID.MG_SummonBargo_1, _deck[8].EMAGICID);
        Assert.Equal(8, _deck.Count(m => m.EMAGICID != EMAGICID.MG_SummonBargo_1));
    }

    [Fact]
    public void EnhancingACopyOfTheRewardCardRaisesItsGrade()
    {
        Open(ESELECTMAGICMODE.ENHANCE, EMAGICID.MG_SummonAquarius_1);
        Choose(2);

        Assert.Equal(new[] { 0, 1, 0, 0, 0, 0, 0, 0 }, _deck.Select(m => m.Count));
        Assert.Equal(1, _deck[1].Value);
    }

    // Two traits are drawn from the pool (the two given, topped up by the game with three buffs) and offered on the
    // enchant panel; the left one chosen, whichever the draw put there, goes on the chosen card alone.
    [Fact]
    public void EnchantingACardGivesItTheTraitChosen()
    {
        var traits = new[] { ESINGULAR.CRITICAL, ESINGULAR.INVALID_BLOCK_BREAK };
        var pool = traits.Concat(new[] { ESINGULAR.BUFF_DODGE, ESINGULAR.BUFF_HEAL, ESINGULAR.BUFF_CRITICAL }).ToArray();
        foreach (var trait in pool)
            _game.systemVariableMaster.SystemImage.SingularImages.Add(new SYS.SingularImage { ID = trait, ICONIMAGE = new Sprite() });
        // The buffs the three added traits give at the card's cost.
        var buffs = System.Enum.GetValues<BU.EBUFFDEBUFFID>().Skip(1).Take(3).ToArray();
        for (int i = 0; i < 3; i++)
        {
            _game.magicMaster.MAG_SINGULARG_BUFFsC.Add(new MagicMaster.SingularBuffCOST { MP = 2, eSINGULAR = pool[2 + i], eBUFFDEBUFFID = buffs[i] });
            _game.buffDebuffMaster.BuffDebuffs.Add(MainScene.Filled(new BU.BuffDebuff { ID = buffs[i] }));
        }
        // A player who has read the enchant tutorial.
        _game.tutorialMaster.Tutorials.Add(new TUT.Tutorial { ID = TUT.TUTORIALID.TR_DUNGEON_008 });
        _game.GetSaveData().tutorials.Add(new SaveData.TutorialState { ID = TUT.TUTORIALID.TR_DUNGEON_008, Read = true });
        Open(ESELECTMAGICMODE.SINGULA, EMAGICID.NONE, traits);
        Choose(6, "SelectEnchantButton_L");

        Assert.Contains(_deck[5].ExMagic.eSINGULAR, pool);
        Assert.All(_deck.Where(m => m.UID != 6), m => Assert.Equal(ESINGULAR.NONE, m.ExMagic.eSINGULAR));
    }
}
