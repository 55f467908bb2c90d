using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
// enemy; the placeholder prefabs hold what the battle reads (the art is not shipped).
public class BattleFlowTest : SceneTest
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    readonly GameManager _game;
    readonly SaveData _save;
    readonly GameObject _dungeon;
    string _ended;

    public BattleFlowTest()
    {
        _game = MainScene.Build();
        FrameLoop.Run(30);

        var fx = Asset(Part("Fx", null), "Fx");
        var magic = Fill(new Magic { ID = EMAGICID.MG_FireDash_1, MAIN_MAGICKIND = EMAGICKIND.DMG, TOTALHIT = 1, MAGLISTs = new List<int> { 30 }, ACT = "attack" }, fx: fx);
        Fill(_game.systemVariableMaster, fx: fx);
        _game.magicMaster.MAGICs.Add(magic);
        _game.charaMaster.Charas.Add(Fill(new Chara { ID = ECHARAID.CH_Natsu, HP = 50, MP = 5, MPGAIN = 3, SPD = 5, MAGIC_LIST = Enumerable.Repeat(magic.ID, 4).ToList() }));
        var reply = new ActionList { ePATTERN = EPATTERN.NOMAL, PROB = 10, MAGICIDs = new List<EMAGICID> { magic.ID } };
        _game.enemyMaster.ENEMYs.Add(Fill(new Enemy { ID = EENEMYID.EN_TURTLE, HP = 50, ActionList = new List<ActionList> { reply } }));
        _game.dungeonMaster.DGs.Add(new DUN.Dungeon());
        _game.questMaster.Quests.Add(new QUEST.Quest());
        _game.guildMaster.Guilds.Add(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL });

        // A new game's save, in a dungeon run past the tutorials, with the starting character in the party.
        _save = new GameObject("SaveData").AddComponent<SaveData>();
        MainScene.Set(_game, "_saveData", _save);
        _save.Initialized();
        var tutorials = Enum.GetValues(typeof(TUT.TUTORIALID)).Cast<TUT.TUTORIALID>();
        _game.tutorialMaster.Tutorials.AddRange(tutorials.Select(id => new TUT.Tutorial { ID = id }));
        _save.tutorials.AddRange(tutorials.Select(id => new SaveData.TutorialState { ID = id, Read = true }));
        _save.tmpQuestData = new TempQuestData { Difficulty = new DIFF.Difficulty() };
        _save.charaDatas = new List<CharaData> { _save.PlayableCharacters[0] };
        UtilityManager.Ins.CharaInit(_save.charaDatas);

        // The BDUI screen with a panel for each EUIOBJ, and the party's status panel as the dungeon adds it.
        var bdui = Inactive("ScreenBDUI");
        var panels = (System.Collections.IList)typeof(BDUIManager).GetField("_uiObjects", Any).GetValue(bdui.AddComponent<BDUIManager>());
        var entry = typeof(BDUIManager).GetNestedType("UIObject", BindingFlags.NonPublic);
        foreach (EUIOBJ id in Enum.GetValues(typeof(EUIOBJ)).Cast<EUIOBJ>().Skip(1))
        {
            var ui = Activator.CreateInstance(entry);
            entry.GetField("eUIOBJ").SetValue(ui, id);
            entry.GetField("OBJ").SetValue(ui, Part(id.ToString(), bdui.transform));
            panels.Add(ui);
        }
        GameObject Panel(EUIOBJ id) => bdui.transform.Find(id.ToString()).gameObject;
        Attach<BDUIItemManager>(Panel(EUIOBJ.ITEM)); Attach<BUIWaveCountManager>(Panel(EUIOBJ.WAVECOUNTER));
        Attach<BUIHitCounterManager>(Panel(EUIOBJ.HITCOUNTER)); Attach<BUIActionOrderList>(Panel(EUIOBJ.OUDERLIST));
        Attach<NAVI.BDUINavigateManager>(Panel(EUIOBJ.NAVI));
        MainScene.Set(_game, "_screenBDUIPrefab", Asset(bdui, "ScreenBDUI"));
        _game.OpenBDUIScreen();
        var status = Prefab<BDUIStatusManager>("BDUIStatus", m => { On<BDUIMpManager>(m, "_uiMpGridLayout"); On<GridLayoutGroup>(m, "_baffDebuffIconArea"); });
        var statusPanel = Object.Instantiate(status.gameObject, BDUIManager.Ins.GetUIObject(EUIOBJ.CHARASTATUS).transform);
        BDUIManager.Ins.GetBDUIStatusPrefabs().Add(statusPanel);
        statusPanel.GetComponent<BDUIStatusManager>().Init(QUEST.EQUESTTYPE.SOLO, _save.charaDatas[0]);

        // The dungeon screen the battle hands back to.
        _dungeon = Inactive("ScreenDungeon");
        MainScene.Set(_dungeon.AddComponent<DUNGEON.DungeonManager>(), "AccseceUIOBJs", new List<EUIOBJ>());
        _dungeon.SetActive(true);
        MainScene.Set(_game, "_screenDungeon", _dungeon);

        // The battle screen: the fighter prefab, the effect, message, number and panel prefabs, the command panel.
        var fighter = Inactive("BChar");
        fighter.AddComponent<SpriteRenderer>(); fighter.AddComponent<Animator>(); fighter.AddComponent<Trail2D.SpriteTrail>();
        Attach<BattleActionManager>(fighter); Attach<BattleEnemyManager>(fighter); Attach<BattleTargetManager>(fighter);
        Asset(fighter, "BChar");
        var battle = Prefab<BattleManager>("ScreenBattle", m =>
        {
            MainScene.Set(m, "BcharPrefab", fighter);
            PrefabFor<FadeManager>(m, "FadePrefab");
            PrefabFor<ShadowManager>(m, "ShadowPrefab").gameObject.AddComponent<SpriteRenderer>();
            PrefabFor<MessageBattleInfoManager>(m, "_messageBattleinfoPrefab");
            foreach (var message in new[] { "_messageBattleActionPrefab", "_messageAssistActionPrefab", "_messageBattleActionEnemyPrefab" })
                PrefabFor<MessageManager>(m, message);
            foreach (var number in new[] { "numberPrefab", "numberInjuryPrefab", "TextPrefab", "TextPrefabUI" })
                PrefabFor<DamageNumbersPro.DamageNumber>(m, number);
            PrefabFor<BehaviorPredictionPanelManager>(PrefabFor<BUIEnemyStatusPanelManager>(m, "_bUIEnemyStatusPanelPrefab"), "_behaviorPredictionPanelPrefab");
            var command = PrefabFor<BUICommandManager>(m, "_bUiBattleCommandPrefab");
            Attach<MagicIconData>(PrefabFor<MagicCommandManager>(command, "MagicIconPrefab").gameObject);
        });
        MainScene.Set(_game, "_screenBattlePrefab", battle.gameObject);
    }

    // As an enemy room of the dungeon opens it: the group's waves (one enemy each), the three endings, and the
    // dungeon put away while the battle runs. Returns the battle's data once the enemies are in.
    TempBattleData Open(int enemyHp, int waves = 1)
    {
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

    // The party's turn: the first card of the hand, the action button, then the attack clip's two events (the hit
    // and the end), which the Animator stand-in does not play.
    void PlayerAttacks()
    {
        var command = Object.FindObjectOfType<BUICommandManager>();
        Assert.NotNull(command);
        BattleManager.Ins.OnMagicCommand(_save.charaDatas[0].PlayerData.HandCard.First(card => !card.EmptyFlg));
        FrameLoop.Run(10);
        ((GameObject)typeof(BUICommandManager).GetField("_uiActionButton", Any).GetValue(command)).GetComponent<Button>().onClick.Invoke();
        FrameLoop.Run(60);
        var fighter = BattleManager.Ins.BCHARs[0].GetComponent<BattleActionManager>();
        fighter.Event_Effect();
        FrameLoop.Run(20);
        fighter.Event_NextAction();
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
        var temp = Open(enemyHp: 30, waves: 2);
        PlayerAttacks();
        FrameLoop.Run(400);
        Assert.Null(_ended);
        Assert.Equal(2, temp.WaveCount);
        Assert.Equal(30, temp.EnemyDatas.Single().charaData.currentHp);

        PlayerAttacks();
        FrameLoop.Run(400);

        Assert.Equal(2, temp.TotalEnemyCount);
        AssertHandedBackToTheDungeon("WIN");
    }

    // A placeholder part: the UI parts the screens read through a GameObject field. A prefab is an asset of its own.
    static GameObject Part(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent);
        go.AddComponent<CanvasGroup>(); go.AddComponent<Canvas>(); go.AddComponent<Image>();
        go.AddComponent<TMPro.TextMeshProUGUI>(); go.AddComponent<Button>(); go.AddComponent<CustomButton>();
        go.AddComponent<ParticleSystem>();
        return go;
    }

    static GameObject Inactive(string name) => Part(name, null, false);

    static GameObject Asset(GameObject go, string name)
    {
        AssetRegistry.Register("Assets/Test/" + name + ".prefab", go);
        go.SetActive(true);
        return go;
    }

    static T Attach<T>(GameObject go) where T : Component => Fill(go.AddComponent<T>());

    static T Prefab<T>(string name, Action<T> set = null) where T : Component
    {
        var part = Attach<T>(Inactive(name));
        set?.Invoke(part);
        Asset(part.gameObject, name);
        return part;
    }

    static T PrefabFor<T>(Component owner, string field) where T : Component
    {
        var part = Prefab<T>(field);
        var info = owner.GetType().GetField(field, Any);
        info.SetValue(owner, info.FieldType == typeof(GameObject) ? part.gameObject : part);
        return part;
    }

    // The component T on the part of a GameObject field that the manager reads through GetComponent<T>.
    static void On<T>(Component owner, string field) where T : Component =>
        Attach<T>((GameObject)owner.GetType().GetField(field, Any).GetValue(owner));

    // Each serialized field as the scene or the serializer leaves it: a string, list or array empty, a serializable
    // class filled; on a manager a GameObject field gets a part, a component field a child with that component. With
    // fx, the master's effect prefabs: each unset GameObject field of it and of its entries gets fx.
    static T Fill<T>(T owner, int depth = 0, GameObject fx = null)
    {
        var stops = new[] { typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Component), typeof(object) };
        for (var type = owner.GetType(); !stops.Contains(type); type = type.BaseType)
            foreach (var info in type.GetFields(Any | BindingFlags.DeclaredOnly))
            {
                if (!(info.IsPublic || info.IsDefined(typeof(SerializeField))) || info.IsInitOnly) continue;
                var (t, value, parent) = (info.FieldType, info.GetValue(owner), (owner as Component)?.transform);
                bool data = depth < 6 && t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(System.Collections.IEnumerable).IsAssignableFrom(t);
                if (value != null) { if (fx != null && data) Fill(value, depth + 1, fx); }
                else if (t == typeof(string)) info.SetValue(owner, "");
                else if (t.IsArray) info.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) info.SetValue(owner, Activator.CreateInstance(t));
                else if (t == typeof(GameObject)) info.SetValue(owner, parent != null ? Part(info.Name, parent) : fx);
                else if (parent != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && depth < 4)
                {
                    var go = Part(info.Name, parent);
                    var part = Array.Find(go.GetComponents<Component>(), t.IsInstanceOfType)
                        ?? (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(t).Invoke(go, null);
                    info.SetValue(owner, Fill(part, depth + 1));
                }
                else if (data && t.GetConstructor(Type.EmptyTypes) != null) info.SetValue(owner, Fill(Activator.CreateInstance(t), depth + 1, fx));
            }
        return owner;
    }
}
