using System.Linq;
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
        Assert.Equal(new[] { EQUESTID.QS_LABYRINTH, EQUESTID.QS_DEEP_LABYRINTH }, save.eQUESTIDs);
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
    // the notices of the member who joined, the guild; then a solo run with Natsu through a battle, a treasure, a
    // bonfire's enchant to the floor master, the result and the bookshelf, and back to the guild (the floor's later
    // rooms, drawn as the dungeon opens from the clock, decide whether a shop, a rest, the event or the replacing card's
    // room comes by), and one with Lucy through her battles (cards played, the enemy's turns, the wins with her
    // summons) to the result and the guild.
    [Fact]
    public void ANewGameFromTheTitleRunsASoloQuestWithEachCharacterBackToTheGuildWithTheShippedData()
    {
        var game = MainScene.Build();
        FrameLoop.Run(90);
        Press(GameObject.Find("_buttonNewGame"));
        Press(Object.FindObjectsOfType<SAVELOAD.SaveLoadSlotManager>().First().gameObject);
        Press(ScenePrefabs.Part(DialogContainerManager.Ins, "_button_Cancel"), 300);
        Assert.Equal(ESCREEN.CUT, game.CURRENT_SCREENs.Last());
        Assert.Equal("さあ、冒険に出発だ！", ScenePrefabs.Part(CINEMA.CinematicUiManager.Ins, "_textTalk").GetComponent<TMPro.TextMeshProUGUI>().text);
        Press(GameObject.Find("_buttonEvent"));
        Press(GameObject.Find("ScreenInfomation/_ButtonClose"));
        Assert.Contains("最大HP+5", ScenePrefabs.Part(Object.FindObjectOfType<INFO.InfomationManager>(), "_TextDescription").GetComponent<TMPro.TextMeshProUGUI>().text);
        while (game.CURRENT_SCREENs.Last() == ESCREEN.INFO) Press(GameObject.Find("ScreenInfomation/_ButtonClose"));
        Assert.Equal(new[] { ESCREEN.GUILD }, game.CURRENT_SCREENs);
        Assert.Equal(new[] { ECHARAID.CH_Natsu, ECHARAID.CH_Lucy }, game.GetSaveData().PlayableCharacters.Select(c => c.PlayerData.eCHARAID));

        // Each character's solo run from the guild: the solo entry opens the character select, whose board holds the
        // guild's quests and whose stage holds both characters; the first quest with the character, held on the start,
        // opens the quest's dungeon at its first room. The run, its draws seeded once the dungeon is open, goes room by
        // room among those offered, to the result, the bookshelf and back to the guild.
        foreach (var (hero, wanted) in new[] { (ECHARAID.CH_Natsu, new[] { "battle", "treasure", "enchant", "floor master", "result" }),
            (ECHARAID.CH_Lucy, new[] { "battle", "floor master", "result" }) })
        {
            Press(GameObject.Find("_buttonSolo"));
            if (GameObject.Find("ScreenTutorial/_button_Cancel") is GameObject selectTutorial) Press(selectTutorial, 60);
            Assert.Equal(ESCREEN.CHARASELECT, game.CURRENT_SCREENs.Last());
            Assert.Equal(2, Object.FindObjectsOfType<DungeonIconManager>().Length);
            Press(Object.FindObjectsOfType<DungeonIconManager>().First().gameObject, 60);
            Assert.All(new[] { "Natsu", "Lucy" }, name => Assert.True(GameObject.Find("BChar(Clone)CUT_PLAYER_CH_" + name).GetComponent<Button>().IsInteractable()));
            var chara = GameObject.Find("BChar(Clone)CUT_PLAYER_" + hero);
            chara.GetComponent<Button>().Select();
            Press(chara, 60);
            if (GameObject.Find("ScreenTutorial/_button_Cancel") is GameObject tutorial) Press(tutorial, 60);
            var start = Key(ScenePrefabs.Part(CharaSelectManager.Ins, "_buttonDungeonStart"));
            start.SetValue(1f);
            FrameLoop.Run(120);
            start.SetValue(0f);
            FrameLoop.Run(240);
            if (GameObject.Find("ScreenTutorial/_button_Cancel") is GameObject dungeonTutorial) Press(dungeonTutorial, 60);

            Assert.Null(FrameLoop.LastException);
            Assert.Equal(new[] { ESCREEN.DUGEON }, game.CURRENT_SCREENs);
            var save = game.GetSaveData();
            Assert.Equal(EQUESTID.QS_LABYRINTH, save.currentDungeon.qUESTID);
            Assert.Equal(hero, save.charaDatas.Single().PlayerData.eCHARAID);
            Assert.Equal(4, Object.FindObjectsOfType<DungeonRoomManager>().Count(r => r.GetComponent<CanvasGroup>().interactable));
            // The amulets she or he brings apply as the dungeon starts.
            var entry = game.charaMaster.Charas.Single(c => c.ID == hero);
            Assert.True(save.charaDatas[0].Atk > entry.ATK || save.charaDatas[0].Hp > entry.HP);

            CALBETECRandom.SetSeed(1);
            Random.InitState(1);
            var done = Walk(game);
            while (game.CURRENT_SCREENs.Last() == ESCREEN.INFO) Press(GameObject.Find("ScreenInfomation/_ButtonClose"));

            Assert.Null(FrameLoop.LastException);
            Assert.All(wanted, what => Assert.Contains(what, done));
            Assert.Equal(new[] { ESCREEN.GUILD }, game.CURRENT_SCREENs);
            Assert.Single(save.PlayableCharacters.Single(c => c.PlayerData.eCHARAID == hero).PlayerData.memoryLacrymas);
        }

        // The clears raised the rank, whose reward is the bookmark amulet, and opened the guild select and the
        // difficulties: the select's arrow takes the quest's harder one.
        Assert.True(game.GetSaveData().Rank >= 2);
        Assert.Contains(AMULET.EAMULETID.AM_MEMORY_BM, game.GetSaveData().AcquiredAmulets);
        Assert.True(ScenePrefabs.Part(Object.FindObjectOfType<GuildManager>(), "_guildSelect").activeSelf);
        Press(GameObject.Find("_buttonSolo"));
        Press(ScenePrefabs.Part(CharaSelectManager.Ins, "_buttonDifficultyRight/_button"));
        Assert.Equal(DIFF.EDEFFID.DF_S_HARD, QuestEntryDataManager.Ins.GetQuestEntryData(EQUESTID.QS_LABYRINTH).eDEFFID);
    }

    // The ending: a game that has cleared the deep labyrinth comes back to the guild, whose story plays the shipped credits
    // line by line, each with its text from the string table, to the cut's end.
    [Fact]
    public void TheDeepLabyrinthsClearEndsInTheShippedCredits()
    {
        var game = MainScene.Build();
        FrameLoop.Run(60);
        game.CloseTitleScreen();
        game.NewGame(1);
        var record = game.GetSaveData().archiverecord;
        record.eCLREARCUTIDs.Add(CUT.ECUTID.OPENING_01);
        record.clearInfoDatas.Add(new ACH.ClearInfoData { eQUESTID = EQUESTID.QS_DEEP_LABYRINTH });

        game.OpenGuildScrean();
        FrameLoop.Run(60);
        Assert.Single(Object.FindObjectsOfType<CREDIT.CreditUIManager>());
        FrameLoop.Run(200);
        Assert.Equal(new[] { "原作", "遊んでくれてありがとう！" }, Object.FindObjectsOfType<CREDIT.CreditUIManager>()
            .Select(line => ScenePrefabs.Part(line, "_textTitle").GetComponent<TMPro.TextMeshProUGUI>().text).OrderBy(text => text, System.StringComparer.Ordinal));
        FrameLoop.Run(600);

        Assert.Null(FrameLoop.LastException);
        Assert.Contains(CUT.ECUTID.ENDING, record.eCLREARCUTIDs);
    }

    // The rooms a walk takes when none offered is wanted, first to last.
    static readonly EV.EROOMTYPE[] Detours = { EV.EROOMTYPE.NONE, EV.EROOMTYPE.LACRIMA, EV.EROOMTYPE.SHOP, EV.EROOMTYPE.REST, EV.EROOMTYPE.ITEM, EV.EROOMTYPE.ENEMY, EV.EROOMTYPE.EVENT };

    // What a player does on each screen of the run, until the guild: in the dungeon the first room offered of a
    // kind not yet seen (a shop once the lacrima pays for an item, a bonfire once the hero is hurt), else any but
    // a battle or an event (an event and a replacing card's room wanted once); in a battle the hand's first damage card;
    // every reward taken, a card to choose its first; at the shop the first ware the lacrima pays for; at the bonfire an
    // enchant of the deck's first card (its left trait), else a rest, then a talk; the deck edit's first card for a
    // replacing card; the event's last answer; the result's steps and the bookshelf's first place. Returns what was
    // done, in order.
    static System.Collections.Generic.List<string> Walk(GameManager game)
    {
        var save = game.GetSaveData();
        var hero = save.charaDatas[0];
        var done = new System.Collections.Generic.List<string>();
        void Did(string what) { if (!done.Contains(what)) done.Add(what); }
        // A ware the lacrima pays for and that adds to what the hero holds: an item while the bag has room, a spell.
        bool Buyable(SaleData sale) => sale != null && !sale.SOLDOUT && sale.BUYC <= save.GetLacrimaNum()
            && (sale.TYPE == ESHOPLIST.MAGIC || sale.TYPE == ESHOPLIST.ITEM && save.itemDatas.Count < save.itemSlot);
        for (var step = 0; step < 200 && game.CURRENT_SCREENs.Last() != ESCREEN.GUILD && FrameLoop.LastException == null; step++)
        {
            var last = game.CURRENT_SCREENs.Last();
            var dialog = ScenePrefabs.Part(DialogContainerManager.Ins, "_button_OK");
            var result = Object.FindObjectOfType<ResultManager>();
            var cut = Object.FindObjectOfType<CutSceneManager>();
            if (GameObject.Find("ScreenTutorial/_button_Cancel") is GameObject tutorial) Press(tutorial, 60);
            else if (dialog.activeInHierarchy) Press(dialog, 300);
            else if (last == ESCREEN.BATTLE) Attack(game, game.CURRENT_SCREENs.Contains(ESCREEN.CUT) ? "floor master" : "battle", Did);
            else if (GameObject.Find("ScreenReward/_ButtonAllGet") is GameObject all)
            {
                var items = save.itemDatas.Count;
                Press(all);
                if (save.itemDatas.Count > items) Did("treasure");
                // A full bag refuses an item: the reward is left.
                if (GameObject.Find("ScreenReward/_ButtonClose") is GameObject close) Press(close);
            }
            // A reward to choose (the replacing card's): its first card, which the deck edit then takes in.
            else if (last == ESCREEN.REWARD && GameObject.Find("ScreenReward/_layoutReward/RewardPanel0") is GameObject pick) Press(pick);
            else if (last == ESCREEN.SELECTMAGIC && game.CURRENT_SCREENs.Contains(ESCREEN.CUT) && done.Contains("enchant"))
                Press(GameObject.Find("SelectEnchantButton_L"));
            else if (last == ESCREEN.SELECTMAGIC)
            {
                // The deck edit: the deck's first card, enchanted at a bonfire (then its left trait) or given up for
                // the replacing card.
                var card = Object.FindObjectOfType<MagicListManager>().GetIcons().First();
                card.GetComponent<Button>().Select();
                Press(card);
                Did(game.CURRENT_SCREENs.Contains(ESCREEN.CUT) ? "enchant" : "replace");
            }
            else if (last == ESCREEN.REST) Press(ScenePrefabs.Part(Object.FindObjectOfType<RestManager>(), "_buttonClose"));
            else if (last == ESCREEN.RESULT && !done.Contains("result"))
            {
                var toRank = ScenePrefabs.Part(result, "_Button_Cancel");
                for (var i = 0; i < 600 && !toRank.activeInHierarchy; i++) FrameLoop.Run(1);
                Press(toRank, 60);
                Did("result");
            }
            else if (last == ESCREEN.RESULT)
            {
                // The rank's count runs to its end, then the result's shortcut key finishes it.
                FrameLoop.Run(600);
                Key(ScenePrefabs.Part(result, "_button_OK")).Trigger();
                FrameLoop.Run(120);
            }
            else if (last == ESCREEN.BOOKSHELF) Press(GameObject.Find("ScreenBookShelf/_content/MemorySlot(Clone)"), 600);
            else if (last == ESCREEN.CUT && GameObject.Find("_buttonShopBuy") is GameObject buy)
            {
                var ware = Object.FindObjectsOfType<CutShopButtonManager>().Select(w => w.CurrentSaleData).FirstOrDefault(Buyable)?.Obj;
                if (ware != null && !done.Contains("shop"))
                {
                    var (lacrima, items) = (save.GetLacrimaNum(), save.itemDatas.Count + hero.PlayerData.currentLacryma.MagicList.Count + save.currentAmulet.Count);
                    var price = ware.GetComponent<CutShopButtonManager>().CurrentSaleData.BUYC;
                    ware.GetComponent<Button>().Select();
                    Press(buy);
                    if (save.GetLacrimaNum() == lacrima - price && save.itemDatas.Count + hero.PlayerData.currentLacryma.MagicList.Count + save.currentAmulet.Count > items) Did("shop");
                }
                Press(GameObject.Find("_buttonShopClose"), 300);
            }
            else if (last == ESCREEN.CUT && GameObject.Find("REST") is GameObject rest)
            {
                if (save.currentDungeon.SelectCost > 0 && !done.Contains("enchant")) Press(GameObject.Find("SINGULA"));
                else if (hero.currentHp < hero.Hp && save.currentDungeon.SelectCost > 0)
                {
                    var hp = hero.currentHp;
                    Press(rest);
                    Press(dialog, 300);
                    if (hero.currentHp > hp) Did("bonfire");
                }
                else if (save.currentDungeon.SelectCost > 0 && !done.Contains("talk"))
                {
                    Press(GameObject.Find("TALK"));
                    Did("talk");
                }
                else Press(ScenePrefabs.Part(cut, "_buttonClose"), 300);
            }
            else if (last == ESCREEN.CUT && new[] { "_buttonLayoutLeft", "_buttonLayoutRight" }.Select(n => ScenePrefabs.Part(cut, n).transform).LastOrDefault(t => t.childCount > 0) is Transform answers)
            {
                Press(answers.GetChild(0).gameObject, 300);
                Did("event");
            }
            else if (last == ESCREEN.CUT && GameObject.Find("_buttonEvent") is GameObject next) Press(next, 300);
            else if (last == ESCREEN.DUGEON && Object.FindObjectsOfType<DungeonRoomManager>().Where(r => r.GetComponent<CanvasGroup>().interactable).ToList() is var rooms && rooms.Count > 0)
            {
                bool Wanted(EV.EROOMTYPE type) => type switch
                {
                    EV.EROOMTYPE.SHOP => !done.Contains("shop") && save.GetLacrimaNum() >= (save.itemDatas.Count < save.itemSlot ? game.itemMaster.Items.Min(i => i.BUYC) : game.magicMaster.MAGICs.Where(m => m.BUYC > 0).Min(m => m.BUYC)),
                    EV.EROOMTYPE.REST => !done.Contains("bonfire") && hero.currentHp < hero.Hp,
                    EV.EROOMTYPE.ITEM => !done.Contains("treasure"),
                    EV.EROOMTYPE.ENEMY => !done.Contains("battle"),
                    EV.EROOMTYPE.EVENT => !done.Contains("event"),
                    EV.EROOMTYPE.ITEM_SELECT_REPLACE => !done.Contains("replace"),
                    _ => false,
                };
                var kinds = new[] { EV.EROOMTYPE.SHOP, EV.EROOMTYPE.REST, EV.EROOMTYPE.ITEM, EV.EROOMTYPE.ENEMY, EV.EROOMTYPE.EVENT, EV.EROOMTYPE.ITEM_SELECT_REPLACE };
                var room = kinds.Where(Wanted).Select(kind => rooms.FirstOrDefault(r => r.RoomData.eROOMTYPE == kind)).FirstOrDefault(r => r != null)
                    ?? rooms.OrderBy(r => System.Array.IndexOf(Detours, r.RoomData.eROOMTYPE)).First();
                room.GetButton().OnSubmit(null);
                FrameLoop.Run(300);
            }
            else FrameLoop.Run(60);
        }
        return done;
    }

    // The party's turn in a battle: the hand's first damage card (else its first card) played. A battle ended won is
    // noted.
    static void Attack(GameManager game, string battle, System.Action<string> did)
    {
        var command = Object.FindObjectOfType<BUICommandManager>();
        var hand = game.GetSaveData().charaDatas[0].PlayerData.HandCard.Where(c => !c.EmptyFlg).ToList();
        if (command == null || hand.Count == 0) { FrameLoop.Run(60); return; }
        var card = hand.FirstOrDefault(c => game.magicMaster.MAGICs.Find(m => m.ID == c.EMAGICID)?.MAIN_MAGICKIND == MAGIC.EMAGICKIND.DMG) ?? hand[0];
        PlayCard(game, card.cOMMANDID);
        FrameLoop.Run(300);
        if (!game.CURRENT_SCREENs.Contains(ESCREEN.BATTLE) && !game.GetSaveData().charaDatas[0].DeathFlg) did(battle);
    }
}
