// The main scene's prefabs for the character, amulet and magic select screens, the reward, rest and result screens (the art is not shipped: placeholders holding the parts the code reads).
using System;
using System.Reflection;
using AMURETICON;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.UI;
using static ScenePrefabs;

public static class SelectScreens
{
    public static void Build(GameManager game)
    {
        var amuletIcon = AmuletIcon();
        var magicCommand = MagicCommand("MagicCommand");
        MainScene.Set(game, "_screenCharaSelectPrefab", CharaSelect());
        MainScene.Set(game, "_screenAmuletSelectPrefab", ScenePrefabs.Prefab<AmuletSelectManager>("ScreenAmuletSelect", m =>
        {
            MainScene.Set(m, "_amuletIconPrefab", amuletIcon);
            Add<GridLayoutGroup>(m, "_amluletScrollContent");
            Add<Image>(m, "_bgSpdungeonBG", "_bgSpdungeonLabel");
        }).gameObject);
        MainScene.Set(game, "_screenSelectMagicPrefab", SelectMagic());
        MainScene.Set(game, "_screenRewardPrefab", Reward(magicCommand));
        MainScene.Set(game, "_screenRestPrefab", Rest(amuletIcon));
        MainScene.Set(game, "_screenResultPrefab", Result(amuletIcon));
    }

    // Each button prompt field "X_C" sits on its button "X" and presses that button, as the screens
    // read it there (GetComponent on the button) and through the prompt's button.
    static void Indicators(Component owner)
    {
        foreach (var info in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            var button = owner.GetType().GetField(info.Name.Substring(0, Math.Max(0, info.Name.Length - 2)), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (!typeof(ButtonIndicatorControllerBase).IsAssignableFrom(info.FieldType) || !info.Name.EndsWith("_C") || button?.FieldType != typeof(GameObject)) continue;
            var go = (GameObject)button.GetValue(owner);
            info.SetValue(owner, Indicator(go, info.FieldType));
        }
    }

    // An effect prefab: a particle system.
    static GameObject Fx(string name) => ScenePrefabs.Prefab<ParticleSystem>(name).gameObject;

    static GameObject CharaSelect()
    {
        var icon = ScenePrefabs.Prefab<DungeonIconManager>("DungeonIcon", m => m.gameObject.AddComponent<Button>().gameObject.AddComponent<CustomButton>());
        var slot = ScenePrefabs.Prefab<CharaSelectAmuletSlotManager>("AmuletSlot", m => m.gameObject.AddComponent<Button>().gameObject.AddComponent<CustomButton>());
        Add<Image>(slot, "_imageIcon", "_imageIconSub", "_imageMagi", "_imageMagiBack");
        return ScenePrefabs.Prefab<CharaSelectManager>("ScreenCharaSelect", m =>
        {
            MainScene.Set(m, "_dungeonIconPrefab", icon.gameObject);
            MainScene.Set(m, "_amuletButtonPrefab", slot.gameObject);
            Add<Image>(m, "_bgAmuletInfo", "_bgBaseImage", "_bgMenuLabel");
            // The spotlight on the dungeon start that the first entry's tutorial shows.
            MainScene.Set(m, "_dungeonEntrySpot", new CUT.Tutorial_SpotShow());
            Indicators(m);
            // The deck detail and talk skip prompts have no button beside them: they press their own, where the screen listens.
            Indicator<ButtonIndicatorController>(ScenePrefabs.Part(m, "_buttonCharaDetail_C"));
            Indicator<ButtonIndicatorController>(ScenePrefabs.Part(m, "_buttonCutScreenTalkSkip"));
        }).gameObject;
    }

    // An amulet's icon: selectable, its images, and the canvases its layers sort on.
    static GameObject AmuletIcon()
    {
        var icon = ScenePrefabs.Prefab<AmuletIconManager>("AmuletIcon", m =>
        {
            m.gameObject.AddComponent<Button>().gameObject.AddComponent<CustomButton>().gameObject.AddComponent<Image>();
            Add<Image>(m, "_imageAbilityIcon", "_imageBase", "_imageMagi", "_imageMagiBack", "_imageAmuletIcon_Sub");
            Add<Canvas>(m, "_imageAbilityIcon", "_imageMagi", "_imageMagiBack");
            Add<ParticleSystem>(m, "_openFxPrefab", "_earndFxPrefab", "_activeFxPrefab", "_preActiveFxPrefab", "_starFxPrefab");
        });
        return icon.gameObject;
    }

    // A magic card's icon (the deck list's pool, the reward and select screens, the battle's command panel): selectable,
    // its images and the canvases its layers sort on, and its effects (MagicIconData, the selected-command effect drawn
    // in the icon's order). As a prefab it is made once.
    public static GameObject MagicCommand(string name, Transform parent = null)
    {
        var made = parent == null ? AssetRegistry.Get<GameObject>("Assets/Resource/Prefab/" + name + ".prefab") : null;
        if (made != null) return made;
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent);
        go.AddComponent<RectTransform>();
        go.AddComponent<CanvasGroup>();
        go.AddComponent<Canvas>();
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        go.AddComponent<CustomButton>();
        var data = ScenePrefabs.Attach<MagicIconData>(go);
        ScenePrefabs.Part(data, "FxSelectedCommand").AddComponent<SpriteRenderer>();
        ScenePrefabs.Part(data, "FxSLvUp").AddComponent<ParticleSystem>();
        var m = ScenePrefabs.Attach<MagicCommandManager>(go);
        UnityEngine.Object.DestroyImmediate(go.transform.Find("Button").gameObject);
        m.Button = go.GetComponent<Button>();
        Add<RectTransform>(m, "_ImageEnchantIcon", "_LockOBJ", "_costPanel", "_imageBase", "_imageFrame", "_imageMagicIcon", "_imageMagicIcon_B",
            "_imageMagicIcon_C", "_imageMagicTypeIcon", "_imageMagicTypeIcon_SUB_A", "_magicCost", "_magicValue", "_magicValueSymbol");
        Add<Image>(m, "_imageBase", "_imageFrame", "_imageHold", "_imageMagicIcon", "_imageMagicIcon_B", "_imageMagicIcon_C", "_imageMagicTypeIcon",
            "_imageMagicTypeIcon_SUB_A", "_imageMagicTypeIcon_SUB_B", "_ImageEnchantIcon", "_LockOBJ");
        Add<Canvas>(m, "_imageMagicIcon", "_imageMagicIcon_B", "_imageMagicIcon_C", "_imageMagicTypeIcon", "_imageMagicTypeIcon_SUB_A", "_imageMagicTypeIcon_SUB_B",
            "_ImageEnchantIcon", "_imageStar");
        Add<Coffee.UIExtensions.UIShiny>(m, "_imageBase", "_imageMagicTypeIcon", "_imageMagicTypeIcon_SUB_A");
        Add<ParticleSystem>(m, "_starFxPrefab", "_growFxPrefab", "_comboCHANCE_FXPrefab", "_comboSUCCES_FXPrefab");
        Add<AdjustPosManager>(m, "_comboCHANCE_FXPrefab", "_comboSUCCES_FXPrefab", "_comboSIGNS_FXPrefab");
        if (parent == null) AssetRegistry.Register("Assets/Resource/Prefab/" + name + ".prefab", go);
        go.SetActive(true);
        return go;
    }

    // The deck list: a pool of 20 card icons (a deck's most), set in its prefab.
    static MagicListManager MagicList(Component screen)
    {
        var list = ScenePrefabs.Attach<MagicListManager>(ScenePrefabs.Part(screen, "_MagicList"));
        var pool = (System.Collections.Generic.List<GameObject>)typeof(MagicListManager).GetField("_currentMagicCommand", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
        for (int i = 0; i < 20; i++) pool.Add(MagicCommand("MagicCommand" + i, ScenePrefabs.Part(list, "_magicListPanel").transform));
        Indicators(list);
        return list;
    }

    // The deck edit screen: the deck list, the reward card, the empty slot markers a new card flies
    // to (one per deck place), the enchant choice and its effects.
    static GameObject SelectMagic() => ScenePrefabs.Prefab<MAGICSELECT.MagicSelectManager>("ScreenSelectMagic", m =>
    {
        m.gameObject.AddComponent<Canvas>();
        m.gameObject.AddComponent<GraphicRaycaster>();
        MagicList(m);
        var reward = MagicCommand("_rewardMagicIcon", m.transform);
        MainScene.Set(m, "_rewardMagicIcon", reward);
        var slots = ScenePrefabs.Part(m, "_currentMagicIconBaseDesigne").transform;
        for (int i = 0; i < 20; i++)
        {
            var slot = new GameObject("EmptySlot" + i);
            slot.transform.SetParent(slots);
            slot.AddComponent<CanvasGroup>();
        }
        Add<Image>(m, "_oWCheckImage", "_rerollImageIcon", "_enIcon_L", "_enIcon_R", "_enBotton_L", "_enBotton_R", "_rerollButton");
        // The enchant panel's buttons, by the names its decision reads.
        ScenePrefabs.Part(m, "_enBotton_L").name = "SelectEnchantButton_L";
        ScenePrefabs.Part(m, "_enBotton_R").name = "SelectEnchantButton_R";
        ScenePrefabs.Part(m, "_rerollButton").name = "RerollButton";
        Add<ParticleSystem>(m, "_enFX_L", "_enFX_R", "_magicGetFXPrefab");
    }).gameObject;

    // The reward screen and its panels (one per reward, with their effect and faces).
    static GameObject Reward(GameObject magicCommand)
    {
        var panel = ScenePrefabs.Prefab<RewardPanelManager>("RewardPanel", m =>
        {
            m.gameObject.AddComponent<Button>().gameObject.AddComponent<CustomButton>();
            Add<Image>(m, "_imageItemIcon", "_imageLine", "_imageBackGround", "_facePrefab");
            Add<Canvas>(m, "_panelDescription_sub", "_textDescription_sub");
            Add<ParticleSystem>(m, "_effect");
        });
        return ScenePrefabs.Prefab<RewardManager>("ScreenReward", m =>
        {
            m.gameObject.AddComponent<Canvas>();
            MainScene.Set(m, "_rewardPabelPrefab", panel.gameObject);
            MainScene.Set(m, "_magicCommandPrefab", magicCommand);
            MainScene.Set(m, "_skillPrefab", AbilityIcon("AbilityIcon", null));
            MainScene.Set(m, "_buttonLantern", Indicator(ScenePrefabs.Part(m, "_buttonLantern"), typeof(ButtonIndicatorHoldController)));
            Add<Image>(m, "_imageTitleBase_L_Select", "_imageTitleBase_R_Select", "_imageTitleBase_L_Select_B", "_imageTitleBase_R_Select_B", "_ButtonAllGet");
            Add<GridLayoutGroup>(m, "_layoutReward");
            Add<ParticleSystem>(m, "_rewardTwinkleFXPrefab");
            // The BDUI panels the player may use while the rewards are shown.
            MainScene.Set(m, "AccseceUIOBJs", new System.Collections.Generic.List<EUIOBJ> { EUIOBJ.ITEM, EUIOBJ.CHARASTATUS });
        }).gameObject;
    }

    // An ability icon (a cell of the rest screen's grid, or a reward's skill): its button with a
    // click prompt, its hold-to-learn button, its images and effects.
    public static GameObject AbilityIcon(string name, Transform parent)
    {
        var cell = new GameObject(name);
        cell.SetActive(false);
        cell.transform.SetParent(parent);
        cell.AddComponent<CanvasGroup>();
        cell.AddComponent<Canvas>();
        cell.AddComponent<Button>();
        cell.AddComponent<CustomButton>();
        Indicator(cell, typeof(ButtonIndicatorControllerCustomClick));
        cell.AddComponent<LongPressButtonManager>();
        var icon = ScenePrefabs.Attach<ABILITYICON.AbilityIconManager>(cell);
        Add<Image>(icon, "_imageAbilityIcon", "_imageAbilityIcon_Main", "_imageAbilityIcon_A", "_imageAbilityIcon_B", "_imageAbilityIconBase", "_imageBase", "_imageHold");
        Add<Coffee.UIExtensions.UIShiny>(icon, "_imageAbilityIconBase");
        Add<ParticleSystem>(icon, "_openFxPrefab", "_earndFxPrefab", "_activeFxPrefab", "_preActiveFxPrefab", "_activateFxPrefab");
        Indicator(ScenePrefabs.Part(icon, "_buttonGet"), typeof(ButtonIndicatorHoldController));
        if (parent == null) AssetRegistry.Register("Assets/Resource/Prefab/" + name + ".prefab", cell);
        cell.SetActive(true);
        return cell;
    }

    // The rest screen: its 25-cell ability grid (5 by 5, the centre cell 13), the deck list, the
    // amulet icons, the status panel and effects.
    static GameObject Rest(GameObject amuletIcon) => ScenePrefabs.Prefab<RestManager>("ScreenRest", m =>
    {
        m.gameObject.AddComponent<Canvas>();
        foreach (var button in new[] { "_buttonFocusMagic", "_buttonFocusAbility", "_buttonClose", "_buttonCommit" })
            Indicator(ScenePrefabs.Part(m, button), typeof(ButtonIndicatorController));
        Add<Image>(m, "_buttonStatusTab", "_buttonAbilityTab", "_flexChainCardA", "_flexChainCardB");
        Add<Animator>(m, "_calbetec_book_animation");
        Add<ParticleSystem>(m, "_starFxPrefab");
        MainScene.Set(m, "_amuletPrefab", amuletIcon);
        MainScene.Set(m, "_statusPrefab", DungeonScreens.StatusPrefab());
        // The deck bonus icons, one per bonus entry of a character (three here).
        var bonuses = (System.Collections.Generic.List<GameObject>)typeof(RestManager).GetField("_deckBonusIcons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m);
        for (int i = 0; i < 3; i++)
        {
            var bonus = ScenePrefabs.Attach<DeckBonusIconManager>(new GameObject("DeckBonusIcon" + i));
            bonus.transform.SetParent(ScenePrefabs.Part(m, "_deckBonusIconPanel").transform);
            bonus.gameObject.AddComponent<Button>().gameObject.AddComponent<CustomButton>();
            Add<Image>(bonus, "_imageIcon");
            Add<Coffee.UIExtensions.UIShiny>(bonus, "_imageIcon");
            bonuses.Add(bonus.gameObject);
        }
        var grid = ScenePrefabs.Attach<AbilityMatrixManager>(ScenePrefabs.Part(m, "_abilityMatrix"));
        MainScene.Set(grid, "_abilityIconPrefab", AbilityIcon("AbilityIconEvent", null));
        for (int i = 0; i < 25; i++) grid.GetIcons().Add(AbilityIcon("Cell" + i, ScenePrefabs.Part(grid, "_content").transform));
        MagicList(m);
    }).gameObject;

    // The result screen, its rows and effects, and the OK button's prompt (its input action finishes the result).
    static GameObject Result(GameObject amuletIcon)
    {
        var row = ScenePrefabs.Prefab<ResultTextManager>("ResultText", m => Add<ParticleSystem>(m, "_fx"));
        return ScenePrefabs.Prefab<ResultManager>("ScreenResult", m =>
        {
            MainScene.Set(m, "_resultTextPrefab", row.gameObject);
            MainScene.Set(m, "_rewardGetPrefab", Fx("RewardGetFx"));
            MainScene.Set(m, "_resultLevelUpFxPrefab", Fx("ResultLevelUpFx"));
            MainScene.Set(m, "_amuletIconPrefab", amuletIcon);
            Add<Image>(m, "_image_DialogBody", "_imageRankReward", "_imageRankRewardRankUpPanel", "_imageRankReward_Sub");
            Indicator(ScenePrefabs.Part(m, "_button_OK"), typeof(ButtonIndicatorController));
        }).gameObject;
    }
}
