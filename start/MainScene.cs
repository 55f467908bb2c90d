// The main scene, built as Unity loads it: objects are made inactive, their serialized fields are set, and then
// they are activated, so Awake sees the scene's references: the scene objects, the screens' prefabs and the masters.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CALBETEC;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static ScenePrefabs;

public static class MainScene
{
    // Sets a serialized field, public or private, as the scene file would.
    public static void Set(object target, string field, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) { info.SetValue(target, value); return; }
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    // A master asset as its file holds it when it lists nothing: Unity's serializer leaves no serialized
    // list or [Serializable] class field null.
    public static T Asset<T>() where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        Fill(asset, 0);
        return asset;
    }

    // A master entry as its asset file holds it.
    public static T Filled<T>(T entry)
    {
        Fill(entry, 0);
        return entry;
    }

    // A master asset, made once: assets outlive the scene, so a reload of the scene finds the same masters.
    static ScriptableObject Master(System.Type type)
    {
        var key = "Assets/Resource/Master/" + type.FullName;
        var asset = AssetRegistry.Get<ScriptableObject>(key);
        if (asset == null)
        {
            asset = (ScriptableObject)typeof(MainScene).GetMethod("Asset").MakeGenericMethod(type).Invoke(null, null);
            AssetRegistry.Register(key, asset);
        }
        return asset;
    }

    static void Fill(object target, int depth)
    {
        for (var type = target.GetType(); type != null && type != typeof(ScriptableObject); type = type.BaseType)
            foreach (var info in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (info.IsInitOnly || !(info.IsPublic || info.IsDefined(typeof(SerializeField))) || info.GetValue(target) != null) continue;
                var t = info.FieldType;
                if (t == typeof(string)) info.SetValue(target, "");
                else if (t.IsArray) info.SetValue(target, System.Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) info.SetValue(target, System.Activator.CreateInstance(t));
                else if (depth < 8 && t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(System.Type.EmptyTypes) != null)
                {
                    var value = System.Activator.CreateInstance(t);
                    Fill(value, depth + 1);
                    info.SetValue(target, value);
                }
            }
    }

    static GameObject Inactive(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    // switchBeta: the scene as a beta build holds it (GameManager.SwitchBeta set).
    public static GameManager Build(bool switchBeta = false)
    {
        // The main scene by name: returning to the title reloads it, and the load builds it again.
        UnityEngine.SceneManagement.SceneManager.SetActiveSceneContent("MainScene", () => Build(switchBeta));
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // The target resolutions (16:9) that the options list and fit the screen to.
        var resolutions = new List<Vector2Int> { new Vector2Int(1280, 720), new Vector2Int(1600, 900), new Vector2Int(1920, 1080), new Vector2Int(2560, 1440) };

        var system = Inactive("SystemSaveDataManager");
        var systemSave = system.AddComponent<SystemSaveDataManager>();
        var optionDefaults = Asset<OptionDataObject>();
        Set(optionDefaults, "_targetResolutions", resolutions);
        Set(optionDefaults, "_ELANGs", new List<COMDATA.ELANG> { COMDATA.ELANG.JAPANESE, COMDATA.ELANG.ENGLISH });
        Set(systemSave, "_defaultOptionData", optionDefaults);
        Set(systemSave, "_defaultSystemData", new SystemSaveData());
        // The defaults its inspector sets: no vsync (the list has no vsync row, and the frame rate row works without it).
        optionDefaults.optionSaveData.vsync = false;

        var variables = (SYS.SystemVariableMaster)Master(typeof(SYS.SystemVariableMaster));
        variables.SystemPrm.TargetResolutions = resolutions;

        var root = Inactive("GameManager");
        var game = root.AddComponent<GameManager>();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasGroup>();
        var canvasMain = Child("CanvasMain", canvas);
        var canvasSub = Child("CanvasSub", canvas);
        Utility(ScenePrefabs.Attach<UtilityManager>(root), canvasMain, canvasSub);
        var cinema = SceneManagers(game);
        var easySave = new GameObject("Easy Save 3 Manager");
        easySave.AddComponent<ES3AutoSaveMgr>();
        var mainCamera = Camera("Main Camera");
        var uiCamera = Camera("UI Camera");
        var volumes = mainCamera.AddComponent<PostVolumeManager>();
        Set(volumes, "_volume", mainCamera.GetComponent<Volume>());
        Set(volumes, "_depthVolume", mainCamera.AddComponent<Volume>());

        Set(game, "easySaveObject", easySave);
        Set(game, "SwitchBeta", switchBeta);
        Set(game, "_mastarCanvas", canvas);
        Set(game, "_canvasMain", canvasMain);
        Set(game, "_canvasSub", canvasSub);
        Set(game, "_canvasTutorial", Child("CanvasTutorial", canvas));
        Set(game, "_canvasSubDialog", Child("CanvasSubDialog", canvas));
        // The fades that cut scenes find by name.
        Child("ImageNomalFadeUp", canvas).AddComponent<Image>();
        Child("FxSpecialFade", canvas).AddComponent<ParticleSystem>();
        var optionButton = Child("OptionButton", canvas);
        optionButton.AddComponent<OptionButtonManager>();
        optionButton.AddComponent<Button>().onClick.AddListener(() => game.OpenOptionScreen());
        Set(game, "_optionButton", optionButton);
        Set(game, "mainCameraObject", mainCamera);
        Set(game, "uiCameraObject", uiCamera);
        Set(game, "systemVariableMaster", variables);
        // Every other master, as its asset file holds it when it lists nothing.
        foreach (var field in typeof(GameManager).GetFields())
            if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType) && field.GetValue(game) == null)
                field.SetValue(game, Master(field.FieldType));
        Masters.Load(game);
        TitleScreens.Build(game);
        GuildScreens.Build(game);
        SelectScreens.Build(game);
        DungeonScreens.Build(game);
        BattleScreens.Build(game);
        CutScreens.Build(game);

        system.SetActive(true);
        root.SetActive(true);
        cinema.SetActive(true);
        return game;
    }

    // UtilityManager on the GameManager object: the scene's canvases, and the prefabs it instantiates, each with the
    // parts that the code reads from it (the pointers and the two pop-up texts are the wired placeholder assets).
    static void Utility(UtilityManager utility, GameObject canvasMain, GameObject canvasSub)
    {
        Set(utility, "_canvasMain", canvasMain);
        Set(utility, "_canvasSub", canvasSub);
        Set(utility, "_dungeonPointerPrefab", ScenePrefabs.Prefab<ParticleSystem>("DungeonPointer").gameObject);
        Set(utility, "_descriptionBoardPrefab", DescriptionBoard("DescriptionBoard"));
        Set(utility, "_magicDescriptionBoardPrefab", DescriptionBoard("MagicDescriptionBoard"));
        Set(utility, "_achieveBoardPrefab", ScenePrefabs.Prefab<ABOARD.AchieveBoardManager>("AchieveBoard", m =>
        {
            Add<Image>(m, "_Icon");
            Add<RectTransform>(m, "_Icon");
        }).gameObject);
        Set(utility, "_CutInTextPrefab", ScenePrefabs.Prefab<CutInTextManager>("CutInText", m => Add<Image>(m, "_imageBG")).gameObject);
        Set(utility, "_CutInTextEscapePrefab", ScenePrefabs.Prefab<CutInTextManager>("CutInTextEscape", m => Add<Image>(m, "_imageBG")).gameObject);
        Set(utility, "_CutInVictoryTextPrefab", ScenePrefabs.Prefab<CutInTextManager>("CutInVictoryText", m => Add<Image>(m, "_imageBG")).gameObject);
        Set(utility, "_CutInTextClearPrefab", ScenePrefabs.Prefab<CutInTextClearManager>("CutInTextClear", m => Add<ParticleSystem>(m, "_fxPrefab")).gameObject);
        Set(utility, "_nameBoardPrefab", ScenePrefabs.Prefab<NameBoardManager>("NameBoard").gameObject);
        Set(utility, "_systemPopUIPrefab", ScenePrefabs.Prefab<SelfDestruct>("SystemPopUI").gameObject);
        Set(utility, "_spotPanelPrefab", ScenePrefabs.Prefab<TutorialMaskManager>("SpotPanel").gameObject);
        Set(utility, "_spotMaskPrefab", ScenePrefabs.Prefab<SpotManager>("SpotMask", m =>
        {
            m.gameObject.AddComponent<Image>();
            Add<RectTransform>(m, "_arrowCircle", "_arrowCircle_sub", "_pressNaviIcon");
        }).gameObject);
    }

    // A description board: its layout parts (Canvas, RectTransforms, Images, layout groups), its grade star and the
    // magic card icon its chain and enhance views show.
    static GameObject DescriptionBoard(string name)
    {
        return ScenePrefabs.Prefab<DBOARD.DescriptionBoardManager>(name, m =>
        {
            Set(m, "_magicCommandPrefab", SelectScreens.MagicCommand("MagicCommand"));
            m.gameObject.AddComponent<Canvas>();
            Add<RectTransform>(m, "_imageBoard", "_imageBoardShadow", "_imageLine", "_imageEffect_sub", "_imageTextParent", "_panelGrade",
                "_textDescription", "_textEffect", "_textName");
            Add<Image>(m, "_imageBoard", "_imageBoardShadow", "_imageLine", "_commitButton", "_spriteGrade");
            Add<Coffee.UIExtensions.UIShiny>(m, "_spriteGrade");
            Add<VerticalLayoutGroup>(m, "_imageBoard");
            Add<GridLayoutGroup>(m, "_panelGrade");
        }).gameObject;
    }

    // The scene's managers beside GameManager, made before it wakes so that Ins finds them: the shortcut prompts (the
    // hold prompt's blinker plays), the controller icon sets (with their input actions) that the button prompts read,
    // the vibration settings that sound effects read, the language's locales and the dialog; and the cinema bars and
    // talk, returned inactive: their Awake reads GameManager, so they wake after it.
    static GameObject SceneManagers(GameManager game)
    {
        var icon = ScenePrefabs.Prefab<ShortCutIconManager>("ShortCutIcon", m => Add<ParticleSystem>(m, "_holdBlinker"));
        ScenePrefabs.SceneObject<CALBETEC.UI.ShortCutUIManager>(m => Set(m, "_shortCutIconPrefab", icon.gameObject));
        // Each icon set holds a blank sprite for every action a prompt names (the placeholders name their actions
        // after their fields) and every override key.
        var paths = typeof(GameManager).Assembly.GetTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => f.FieldType == typeof(InputActionReference)).Select(f => f.Name)
            .Concat(System.Enum.GetNames(typeof(Controller.ControllerObjectBase.ActionKeyName))).Distinct().ToList();
        foreach (var set in new[] { "Icons_PS4", "Icons_PS5", "Icons_Switch", "Icons_Xbox" })
            AssetRegistry.Register(set, Icons(Asset<Controller.GamePadObject>(), paths));
        AssetRegistry.Register("Icons_Keyboard", Icons(Asset<Controller.KeyboardObject>(), paths));
        // The UI map's actions, enabled as the input module enables them: a press of any tells the device in use.
        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        var ui = actions.AddActionMap("UI");
        foreach (var action in new[] { "Navigate", "Submit", "Cancel" }) ui.AddAction(action).Enable();
        ScenePrefabs.SceneObject<GameControllerIconsManager>(m => Set(m, "_inputActionAsset", actions));
        ScenePrefabs.SceneObject<Common.VibrationManager>(m => Set(m, "_setting", ScriptableObject.CreateInstance<Vibrations>()));
        ScenePrefabs.SceneObject<LocalizationManager>(m => Locales(m));
        // The dialog's OK and Cancel carry their prompts, which press those buttons.
        game.DialogContainer = ScenePrefabs.SceneObject<DialogContainerManager>(m =>
        {
            Add<Image>(m, "_image_OK", "_image_Cancel");
            foreach (var button in new[] { "_button_OK", "_button_Cancel" })
            {
                var prompt = ScenePrefabs.Indicator<CALBETEC.UI.ButtonIndicatorController>(ScenePrefabs.Part(m, button));
                Set(m, button + "_C", prompt);
                Set(m, button + "_B", prompt.button);
            }
        }).gameObject;
        var cinema = Inactive("CinematicUi");
        cinema.AddComponent<CanvasGroup>();
        var talk = ScenePrefabs.Attach<CINEMA.CinematicUiManager>(cinema);
        Add<Image>(talk, "_faceRight", "_faceLeft");
        Add<Coffee.UIExtensions.UIGradient>(talk, "_faceRight", "_faceLeft");
        Add<RectTransform>(talk, "_topBar", "_bottomBar", "_textStory");
        return cinema;
    }

    // A locale for each language, as the language manager's list holds them.
    static void Locales(LocalizationManager manager)
    {
        var list = (System.Collections.IList)typeof(LocalizationManager).GetField("_locales", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
        foreach (COMDATA.ELANG lang in System.Enum.GetValues(typeof(COMDATA.ELANG)))
        {
            var entry = System.Activator.CreateInstance(typeof(LocalizationManager).GetNestedType("LangLocale", BindingFlags.NonPublic));
            Set(entry, "lang", lang);
            var locale = ScriptableObject.CreateInstance<UnityEngine.Localization.Locale>();
            locale.name = lang.ToString();
            Set(entry, "locale", locale);
            list.Add(entry);
        }
    }

    static Controller.ControllerObjectBase Icons(Controller.ControllerObjectBase set, List<string> paths)
    {
        var icons = (List<Controller.ControllerObjectBase.IconData>)typeof(Controller.ControllerObjectBase).GetField("_icons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(set);
        var blank = new Sprite();
        foreach (var path in paths) icons.Add(new Controller.ControllerObjectBase.IconData { path = path, sprite = blank });
        return set;
    }

    // The vibration settings as their asset file holds them: the vibrations that the game names (the sound effects'
    // and the vibration option's), in the list before OnEnable reads it, as when Unity loads the file (Asset fills
    // its fields only after OnEnable).
    class Vibrations : Common.VibrationSetting
    {
        public Vibrations()
        {
            var list = typeof(Common.VibrationSetting).GetField("_settingMetaData", BindingFlags.Instance | BindingFlags.NonPublic);
            var settings = new[]
            {
                new Settings { name = AudioManager.EVIBERATION.SUPER_LOW.ToString(), power = 0.1f, duration = 0.1f },
                new Settings { name = "System_001", power = 0.5f, duration = 0.5f },
            };
            var entries = System.Array.CreateInstance(list.FieldType.GetElementType(), settings.Length);
            for (int i = 0; i < settings.Length; i++)
            {
                var entry = System.Activator.CreateInstance(list.FieldType.GetElementType(), true);
                Set(entry, "settings", settings[i]);
                entries.SetValue(entry, i);
            }
            list.SetValue(this, entries);
        }
    }

    // A camera with its post-processing volume and the camera follow that the battle and dungeon drive.
    static GameObject Camera(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<UnityEngine.Camera>();
        go.AddComponent<Volume>();
        go.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
        go.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DZoomToFitTargets>();
        return go;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.AddComponent<CanvasGroup>();
        return go;
    }
}
