// The main scene's prefabs for the guild and the screens opened from it (the art is not shipped: placeholders holding the parts the code reads).
using System.Collections.Generic;
using System.Linq;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ScenePrefabs;

public static class GuildScreens
{
    public static void Build(GameManager game)
    {
        MainScene.Set(game, "_screenGuildPrefab", ScenePrefabs.Prefab<GuildManager>("ScreenGuild", m => Add<GridLayoutGroup>(m, "_menuContent")).gameObject);
        MainScene.Set(game, "_screenQuestBoardPrefab", QuestBoard());
        MainScene.Set(game, "_screenQuestOrderPrefab", ScenePrefabs.Prefab<QuestOrderManager>("ScreenQuestOrder", m => Add<Image>(m, "_imagePaper")).gameObject);
        MainScene.Set(game, "_screenSelectGuildPrefab", SelectGuild());
        MainScene.Set(game, "_screenCharaInfoPrefab", CharaInfo());
        MainScene.Set(game, "_screenBookShelfPrefab", BookShelf());
        var amuletIcon = AmuletIcon();
        MainScene.Set(game, "_screenAmuletInfoPrefab", ScenePrefabs.Prefab<AMULET.AmuletInfoManager>("ScreenAmuletInfo",
            m => MainScene.Set(m, "_amuletIconPrefab", amuletIcon)).gameObject);
        MainScene.Set(game, "_screenlibraryPrefab", Library());
        MainScene.Set(game, "_screenAchievePrefab", Achieve());
        MainScene.Set(game, "_screenLogPrefab", Log());
        MainScene.Set(game, "_screenRankBonusPrefab", RankBonus());
        MainScene.Set(game, "_screenInfomationPrefab", Infomation());
        // The system master's prefabs that these screens instantiate: the amulet icon a notice shows, an achievement's
        // stars and the log's difficulty stars (shared with other screens: the first that builds one sets it).
        var shared = game.systemVariableMaster.generalPrefab;
        shared.AmuletIcon ??= amuletIcon;
        shared.AchiveStar ??= ScenePrefabs.Prefab<AchiveStarManager>("AchiveStar").gameObject;
        shared.Star ??= ScenePrefabs.Prefab<Image>("Star").gameObject;
        // The question mark the library's enemy panel shows for an enemy not yet met (a blank sprite).
        game.systemVariableMaster.SystemImage.ImageQuestion ??= new Sprite { texture = new Texture2D() };
    }

    // An icon, bar or slot entry: a button with a select hook and an image.
    static void Entry(Component m)
    {
        m.gameObject.AddComponent<Button>();
        m.gameObject.AddComponent<CustomButton>();
        m.gameObject.AddComponent<Image>();
    }

    // The quest board and the posters it pins, one per quest taken on.
    static GameObject QuestBoard()
    {
        var poster = ScenePrefabs.Prefab<Image>("QuestPoster", b => b.gameObject.AddComponent<Button>());
        return ScenePrefabs.Prefab<QuestBoardManager>("ScreenQuestBoard", m => MainScene.Set(m, "_questPosterPrefab", poster.gameObject)).gameObject;
    }

    // The guild select and its guild buttons (icon and name); its back entry is a button prompt.
    static GameObject SelectGuild()
    {
        var button = ScenePrefabs.Prefab<GUILDBUTTAN.GiludButtanManager>("GuildButton", m =>
        {
            m.gameObject.AddComponent<Button>();
            Add<Image>(m, "_imageIcon");
        });
        return ScenePrefabs.Prefab<SelectGuildManager>("ScreenSelectGuild", m =>
        {
            MainScene.Set(m, "_guildButtonPrefab", button.gameObject);
            Indicator<ButtonIndicatorController>(Part(m, "_buttonBack"));
        }).gameObject;
    }

    // The character info and its character buttons (face image, name, button).
    static GameObject CharaInfo()
    {
        var charaButton = ScenePrefabs.Prefab<Image>("CharaButton", b => b.gameObject.AddComponent<TextMeshProUGUI>().gameObject.AddComponent<Button>());
        return ScenePrefabs.Prefab<CHARAINFO.CharaInfoManager>("ScreenCharaInfo",
            m => MainScene.Set(m, "_charaButtonPrefab", charaButton.gameObject)).gameObject;
    }

    // The bookshelf (its sorting canvas read by the book detail) and its memory slots, one per stored book: the
    // cover images and the star effect a new cover plays; the book detail's card objects (a deck's most, 20), which
    // the cover choice hooks. The cover view locks the screen's group, so the cards and the cover view's buttons have
    // groups that ignore their parents'. The detail prompt presses its own button, where the screen listens.
    static GameObject BookShelf()
    {
        var slot = ScenePrefabs.Prefab<BookShelfMemoryManager>("MemorySlot", m =>
        {
            m.gameObject.AddComponent<Button>();
            m.gameObject.AddComponent<CustomButton>();
            Add<Image>(m, "_imageBookIcon", "_magicIcon", "_enchantIcon");
            Add<ParticleSystem>(m, "_starFxPrefab");
        });
        return ScenePrefabs.Prefab<BookShelfManager>("ScreenBookShelf", m =>
        {
            m.gameObject.AddComponent<Canvas>();
            Indicator<ButtonIndicatorController>(Part(m, "_buttonDetail_C"));
            MainScene.Set(m, "_bookShelfPrefab", slot.gameObject);
            MainScene.Set(m, "_magicCommands", Enumerable.Range(0, 20)
                .Select(i => SelectScreens.MagicCommand("MagicCommand" + i, Part(m, "_imageMagicPanel").transform))
                .Select(card => card.AddComponent<UnityEngine.EventSystems.EventTrigger>().gameObject).ToList());
            foreach (var part in m.GetComponentsInChildren<CanvasGroup>(true))
                part.ignoreParentGroups = part.name.StartsWith("MagicCommand") || part.name is "_button_Cancel" or "_button_CoverSet" or "_button_CoverClear";
        }).gameObject;
    }

    // An amulet icon as the amulet info, the notices and the BDUI's amulet panel show it: its images, and the canvases
    // that sort them (one prefab, made once).
    public static GameObject AmuletIcon()
    {
        var made = AssetRegistry.Get<GameObject>("Assets/Resource/Prefab/AmuletInfoIcon.prefab");
        if (made != null) return made;
        var icon = ScenePrefabs.Prefab<AMURETICON.AmuletIconManager>("AmuletInfoIcon", Entry);
        Add<Image>(icon, "_imageAbilityIcon", "_imageBase", "_imageMagi", "_imageMagiBack", "_imageAmuletIcon_Sub");
        Add<Canvas>(icon, "_imageAbilityIcon", "_imageMagi", "_imageMagiBack", "_imageAmuletIcon_Sub");
        return icon.gameObject;
    }

    // The library and its record tables (items, magic, enemies): each a tab button on the tab panel and a scroll view
    // with its scrollbar, whose rows hold one slot each; the enemy panel shows a chosen enemy (a blank sprite).
    static GameObject Library()
    {
        var item = LibraryRow("LibraryRow", slot =>
        {
            Entry(ScenePrefabs.Attach<ITEM.ItemObjManager>(slot));
            ScenePrefabs.Part(slot.GetComponent<ITEM.ItemObjManager>(), "_imageItemIcon").AddComponent<Image>().gameObject.AddComponent<ClipRectToTarget>();
        });
        var magic = LibraryRow("LibraryMagicRow", slot =>
            Add<ClipRectToTarget>(slot.GetComponent<MagicCommandManager>(), "_imageMagicIcon", "_imageMagicTypeIcon", "_imageMagicTypeIcon_SUB_A", "_imageMagicTypeIcon_SUB_B"), true);
        var enemy = LibraryRow("LibraryEnemyRow", slot =>
        {
            slot.AddComponent<Button>();
            slot.AddComponent<CustomButton>();
            ScenePrefabs.Attach<LIB.LibEnemyNamePanelManager>(slot);
        });
        return ScenePrefabs.Prefab<LIB.LibraryManager>("ScreenLibrary", m =>
        {
            m.gameObject.AddComponent<CALBETEC.UI.Scroll.Controller>();
            var panel = ScenePrefabs.Attach<LIB.LibEnemyPanel>(Part(m, "_EnemyPanel"));
            Add<Animator>(panel, "_Imange");
            Add<SpriteRenderer>(panel, "_Imange");
            Part(panel, "_Imange").GetComponent<SpriteRenderer>().sprite = new Sprite { texture = new Texture2D() };
            MainScene.Set(m, "_libraryTables", new List<LIB.LibraryTable>
            {
                LibraryTable(m, LIB.ETABLE_TYPE.Item, item), LibraryTable(m, LIB.ETABLE_TYPE.Magic, magic), LibraryTable(m, LIB.ETABLE_TYPE.Enemy, enemy),
            });
        }).gameObject;
    }

    // A row of a library list, holding one slot (a magic card's icon, or a plain slot that set fills).
    static CellView LibraryRow(string name, System.Action<GameObject> set, bool magic = false) => ScenePrefabs.Prefab<CellView>(name, m =>
    {
        var slot = magic ? SelectScreens.MagicCommand("Slot", m.transform) : new GameObject("Slot");
        slot.transform.SetParent(m.transform);
        if (!magic) slot.AddComponent<CanvasGroup>();
        set(slot);
        MainScene.Set(m, "_slots", new List<GameObject> { slot });
    });

    // A record table: its tab button on the tab panel, and its scroll view (a content and a scrollbar) in the item
    // container.
    static LIB.LibraryTable LibraryTable(LIB.LibraryManager m, LIB.ETABLE_TYPE type, CellView row)
    {
        var tab = new GameObject(type + "Tab");
        tab.transform.SetParent(Part(m, "_panelTab").transform);
        tab.AddComponent<Image>().gameObject.AddComponent<Button>();
        var view = new GameObject(type + "View");
        view.transform.SetParent(Part(m, "_itemContainer").transform);
        view.AddComponent<RectTransform>().gameObject.AddComponent<CanvasGroup>();
        var content = new GameObject("Content");
        content.transform.SetParent(view.transform);
        view.AddComponent<ScrollRect>().content = content.AddComponent<RectTransform>();
        var bar = new GameObject("Scrollbar");
        bar.transform.SetParent(view.transform);
        bar.AddComponent<RectTransform>();
        return new LIB.LibraryTable { eTABLE_TYPE = type, TabButton = tab, ScroollView = view, ReturnCount = 1, cellView = row, scrollbar = bar.AddComponent<Scrollbar>() };
    }

    // The achievements and their bars (trophy image); the cancel and filter entries are button prompts.
    static GameObject Achieve()
    {
        var bar = ScenePrefabs.Prefab<ACH.AchivementBarManager>("AchieveBar", m =>
        {
            Entry(m);
            Add<Image>(m, "_imageToropy");
        });
        return ScenePrefabs.Prefab<ACH.AchieveManager>("ScreenAchieve", m =>
        {
            MainScene.Set(m, "_archivePrefab", bar.gameObject);
            Indicator<ButtonIndicatorController>(Part(m, "_buttonCancel"));
            Indicator<ButtonIndicatorController>(Part(m, "_buttonFiliter"));
            Add<ScrollRect>(m, "_scrollView");
        }).gameObject;
    }

    // The log and its clear records (crown and character images), its tabs, its solo grid and the team record's members.
    static GameObject Log()
    {
        var record = ScenePrefabs.Prefab<RecordManager>("Record", m =>
        {
            m.gameObject.AddComponent<Image>();
            Add<Image>(m, "_imageCrown", "_imageChara");
        });
        return ScenePrefabs.Prefab<LOG.LogManager>("ScreenLog", m =>
        {
            MainScene.Set(m, "_recordPrefab", record.gameObject);
            Add<Image>(m, "_tabPoint", "_tabTime");
            Add<GridLayoutGroup>(m, "_soloContent");
            Add<Animator>(m, "_chara1", "_chara2", "_chara3");
        }).gameObject;
    }

    // The rank bonus and its reward icons; the OK entry is a button prompt.
    static GameObject RankBonus()
    {
        var icon = ScenePrefabs.Prefab<ICON.IconManager>("RankBonusIcon", Entry);
        return ScenePrefabs.Prefab<RankBonusManager>("ScreenRankBonus", m =>
        {
            MainScene.Set(m, "_RankBonusIconPrefab", icon.gameObject);
            Indicator<ButtonIndicatorController>(Part(m, "_button_OK"));
            Add<Image>(m, "_imageRankReward", "_imageRankReward_Sub");
        }).gameObject;
    }

    // The notices: the panel showing what was got, the magic card a got card shows, the effect a notice plays, and the
    // close entry, a button prompt.
    static GameObject Infomation() => ScenePrefabs.Prefab<INFO.InfomationManager>("ScreenInfomation", m =>
    {
        Add<Image>(m, "_panelGet");
        MainScene.Set(m, "_magicCommandPrefab", SelectScreens.MagicCommand("MagicCommand"));
        Add<ParticleSystem>(m, "_fxPrefab", "_fxLost");
        MainScene.Set(m, "_ButtonClose_I", Indicator<ButtonIndicatorController>(Part(m, "_ButtonClose")));
    }).gameObject;
}
