// The main scene's prefabs for the BDUI and dungeon screens (the art is not shipped: placeholders holding the parts the code reads).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Coffee.UIExtensions;
using DUNGEON;
using UnityEngine;
using UnityEngine.UI;
using static ScenePrefabs;

public static class DungeonScreens
{
    public static void Build(GameManager game)
    {
        MainScene.Set(game, "_screenBDUIPrefab", BDUIPrefab());
        MainScene.Set(game, "_screenDungeonPrefab", DungeonPrefab());
        // The system master's hint boards, which the dungeon's reward screen shows (the mini one for the replacing card).
        var shared = game.systemVariableMaster.generalPrefab;
        shared.TipsBoard ??= TipsBoard("TipsBoard");
        shared.TipsBoardMini ??= TipsBoard("TipsBoardMini");
    }

    // A hint board: its title, text and face, faded in as a whole.
    static GameObject TipsBoard(string name) => ScenePrefabs.Prefab<TBOARD.TipsBoardManager>(name, m =>
    {
        m.gameObject.AddComponent<CanvasGroup>();
        Add<TMPro.TextMeshProUGUI>(m, "_textTitle", "_textDesc");
        Add<Image>(m, "_imageFace");
    }).gameObject;

    // The BDUI panels with input on the dungeon screen (the screen takes it from them while another screen is up), and those
    // of them that take none while the detail mode walks over the amulets.
    static readonly EUIOBJ[] Accessed =
        { EUIOBJ.ITEM, EUIOBJ.MENU, EUIOBJ.AMULET, EUIOBJ.CHARASTATUS, EUIOBJ.NAVI, EUIOBJ.CAMERA, EUIOBJ.LANTERN, EUIOBJ.HELP };
    static readonly EUIOBJ[] AccessedInDetail =
        { EUIOBJ.ITEM, EUIOBJ.MENU, EUIOBJ.CHARASTATUS, EUIOBJ.CAMERA, EUIOBJ.LANTERN, EUIOBJ.HELP };

    // The panels whose sorting order BDUIManager sets: each has its own Canvas.
    static readonly EUIOBJ[] Sorted =
    {
        EUIOBJ.HITCOUNTER, EUIOBJ.DUNGEONINFO, EUIOBJ.AMULET, EUIOBJ.MENU, EUIOBJ.OUDERLIST, EUIOBJ.WAVECOUNTER, EUIOBJ.BLACKOUT,
        EUIOBJ.CHARASTATUS, EUIOBJ.ITEM, EUIOBJ.LACRIMA, EUIOBJ.SYSTEMMESSAGE, EUIOBJ.LANTERN, EUIOBJ.REWARD,
    };

    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // The BDUI screen: a panel for each EUIOBJ, with the manager that the code asks of it.
    public static GameObject BDUIPrefab() => ScenePrefabs.Prefab<BDUIManager>("ScreenBDUI", bdui =>
    {
        MainScene.Set(bdui, "_itemDescriptionBoxPrefab", ScenePrefabs.Prefab<BDUIDescriptionBoxManager>("BDUIDescriptionBox").gameObject);
        var panels = (IList)typeof(BDUIManager).GetField("_uiObjects", Any).GetValue(bdui);
        var entryType = typeof(BDUIManager).GetNestedType("UIObject", Any);
        foreach (EUIOBJ id in System.Enum.GetValues(typeof(EUIOBJ)))
        {
            if (id == EUIOBJ.NONE) continue;
            var entry = System.Activator.CreateInstance(entryType);
            MainScene.Set(entry, "eUIOBJ", id);
            MainScene.Set(entry, "OBJ", Panel(bdui, id));
            panels.Add(entry);
        }
    }).gameObject;

    static GameObject Panel(BDUIManager bdui, EUIOBJ id)
    {
        var panel = new GameObject(id.ToString());
        panel.transform.SetParent(bdui.transform);
        panel.AddComponent<CanvasGroup>();
        if (System.Array.IndexOf(Sorted, id) != -1) panel.AddComponent<Canvas>();
        switch (id)
        {
            case EUIOBJ.ITEM: ItemBag(panel); break;
            case EUIOBJ.AMULET:
                MainScene.Set(ScenePrefabs.Attach<BDUIAmuletManager>(panel), "_amuletIconPrefab", GuildScreens.AmuletIcon());
                break;
            case EUIOBJ.SYSTEMMESSAGE: ScenePrefabs.Attach<BDUISystemMessage>(panel); break;
            case EUIOBJ.NAVI: ScenePrefabs.Attach<NAVI.BDUINavigateManager>(panel); break;
            case EUIOBJ.LACRIMA: ScenePrefabs.Attach<BDUILacrimaManager>(panel); break;
            case EUIOBJ.DUNGEONINFO: ScenePrefabs.Attach<BDUI.BDUIDungeonInfoManager>(panel); break;
            case EUIOBJ.LANTERN: ScenePrefabs.Attach<LANTAN.BDUILantanManager>(panel); break;
            case EUIOBJ.CAMERA: ScenePrefabs.Attach<CAM.BDUICameraControlManager>(panel); break;
            case EUIOBJ.WAVECOUNTER: ScenePrefabs.Attach<BUIWaveCountManager>(panel); break;
            case EUIOBJ.HITCOUNTER: ScenePrefabs.Attach<BUIHitCounterManager>(panel); break;
            case EUIOBJ.OUDERLIST:
                var order = ScenePrefabs.Attach<BUIActionOrderList>(panel);
                MainScene.Set(order, "_orderObjectPrefab", ScenePrefabs.Prefab<Image>("BUIActionOrder").gameObject);
                break;
            case EUIOBJ.MENU:
                // The book menu: its button opens the party's book, its animator opens and closes it.
                panel.AddComponent<Button>();
                panel.AddComponent<Animator>();
                ScenePrefabs.Attach<BDUIBookMenuManager>(panel);
                break;
            case EUIOBJ.BLACKOUT: panel.AddComponent<Button>(); break;
            case EUIOBJ.HELP:
                // The help button, pressed by its shortcut's input action too.
                var help = panel.AddComponent<Button>();
                MainScene.Set(ScenePrefabs.Attach<CALBETEC.UI.ButtonIndicatorController>(panel), "_button", help);
                break;
        }
        return panel;
    }

    // The item bag: its bag, trash box and lock images, the item buttons and the use box it makes.
    static void ItemBag(GameObject panel)
    {
        var item = ScenePrefabs.Prefab<ITEM.ItemObjManager>("BDUIItem", m =>
        {
            m.gameObject.AddComponent<Image>();
            m.gameObject.AddComponent<Button>();
            m.gameObject.AddComponent<CustomButton>();
            m.gameObject.AddComponent<UIShiny>();
            Add<Image>(m, "_imageItemIcon");
        });
        var selectBox = ScenePrefabs.Prefab<SelectBoxManager>("BDUISelectBox", m => Add<Image>(m, "_panelTop", "_panelBelow"));
        var bag = ScenePrefabs.Attach<BDUIItemManager>(panel);
        MainScene.Set(bag, "_itemObjPrefab", item.gameObject);
        MainScene.Set(bag, "_selectBoxPrefab", selectBox.gameObject);
        Add<Image>(bag, "_imageBackGround", "_imageBag", "_imageTrashBox", "_LockOBJ");
        Add<ParticleSystem>(bag, "_LockOBJ_FX");
    }

    // The dungeon screen: the room tiles it lays out and the party's status panels it adds to the BDUI.
    public static GameObject DungeonPrefab()
    {
        var room = ScenePrefabs.Prefab<DungeonRoomManager>("Room", m =>
        {
            m.gameObject.AddComponent<Button>();
            m.gameObject.AddComponent<CustomButton>();
            Add<Image>(m, "_actionPanel");
            Add<ParticleSystem>(m, "_landing_fx");
        });
        return ScenePrefabs.Prefab<DungeonManager>("ScreenDungeon", m =>
        {
            MainScene.Set(m, "_roomPrefab", room.gameObject);
            MainScene.Set(m, "_bDUIStatusPrefab", StatusPrefab());
            MainScene.Set(m, "AccseceUIOBJs", new List<EUIOBJ>(Accessed));
            MainScene.Set(m, "_accseceDetailScreenUIOBJs", new List<EUIOBJ>(AccessedInDetail));
        }).gameObject;
    }

    // A party member's status panel: face, MP pips, buff icons and the glow effects, on a canvas of its own (the rest
    // screen shows it on its own too; one prefab, made once).
    public static GameObject StatusPrefab()
    {
        var made = AssetRegistry.Get<GameObject>("Assets/Resource/Prefab/BDUIStatus.prefab");
        if (made != null) return made;
        var buff = ScenePrefabs.Prefab<BuffDebuffIconManager>("BuffDebuffIcon", m =>
        {
            m.gameObject.AddComponent<Button>();
            m.gameObject.AddComponent<CustomButton>();
            Add<Image>(m, "_imageBaseIcon", "_imageSubIcon");
        });
        return ScenePrefabs.Prefab<BDUIStatusManager>("BDUIStatus", m =>
        {
            m.gameObject.AddComponent<Canvas>();
            MainScene.Set(m, "_buffDebuffPrefab", buff.gameObject);
            ScenePrefabs.Attach<BDUIMpManager>(ScenePrefabs.Part(m, "_uiMpGridLayout"));
            Add<Image>(m, "_uiCharacterChangePanel", "_imageUiFace", "_imageUiFace_shadow_A", "_imageUiFace_shadow_B", "_SelectedObj", "_uiButton");
            Add<UIGradient>(m, "_imageUiFace");
            Add<GridLayoutGroup>(m, "_baffDebuffIconArea");
            Add<Canvas>(m, "_baffDebuffIconArea");
            Add<ParticleSystem>(m, "_hpGlowFxPrefab", "_hpDownFxPrefab", "_mpGlowFxPrefab", "_blockBreakFx");
        }).gameObject;
    }
}
