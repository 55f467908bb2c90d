// The main scene, built as Unity loads it: objects are made inactive, their serialized fields are set, and then
// they are activated, so Awake sees the scene's references: the scene objects, the screens' prefabs and the masters.
using System.Collections.Generic;
using System.Reflection;
using CALBETEC;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;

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

    // A title entry: a Button with a CustomButton and a label.
    static GameObject TitleEntry(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.AddComponent<Button>();
        go.AddComponent<CustomButton>();
        go.AddComponent<TextMeshProUGUI>();
        return go;
    }

    // The title screen prefab (the art is not shipped: a placeholder with the objects TitleManager reads).
    public static GameObject TitlePrefab()
    {
        var prefab = Inactive("ScreenTitlePrefab");
        prefab.AddComponent<CanvasGroup>();
        var title = prefab.AddComponent<TitleManager>();
        foreach (var entry in new[] { "_buttonNewGame", "_buttonContinue", "_buttonOption", "_buttonLanguage", "_buttonQuit" })
            Set(title, entry, TitleEntry(entry, prefab.transform));
        AssetRegistry.Register("Assets/Resource/Prefab/ScreenTitlePrefab.prefab", prefab);
        prefab.SetActive(true);
        return prefab;
    }

    public static GameManager Build()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var resolutions = new List<Vector2Int> { new Vector2Int(Screen.width, Screen.height) };

        var system = Inactive("SystemSaveDataManager");
        var systemSave = system.AddComponent<SystemSaveDataManager>();
        var optionDefaults = Asset<OptionDataObject>();
        Set(optionDefaults, "_targetResolutions", resolutions);
        Set(optionDefaults, "_ELANGs", new List<COMDATA.ELANG> { default(COMDATA.ELANG) });
        Set(systemSave, "_defaultOptionData", optionDefaults);
        Set(systemSave, "_defaultSystemData", new SystemSaveData());

        var variables = Asset<SYS.SystemVariableMaster>();
        variables.SystemPrm.TargetResolutions = resolutions;

        var root = Inactive("GameManager");
        var game = root.AddComponent<GameManager>();
        ScenePrefabs.Attach<UtilityManager>(root);
        SceneManagers();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasGroup>();
        var easySave = new GameObject("Easy Save 3 Manager");
        easySave.AddComponent<ES3AutoSaveMgr>();
        var mainCamera = Camera("Main Camera");
        var uiCamera = Camera("UI Camera");
        var volumes = mainCamera.AddComponent<PostVolumeManager>();
        Set(volumes, "_volume", mainCamera.GetComponent<Volume>());
        Set(volumes, "_depthVolume", mainCamera.AddComponent<Volume>());

        Set(game, "easySaveObject", easySave);
        Set(game, "_mastarCanvas", canvas);
        Set(game, "_canvasMain", Child("CanvasMain", canvas));
        Set(game, "_canvasSub", Child("CanvasSub", canvas));
        Set(game, "_canvasTutorial", Child("CanvasTutorial", canvas));
        Set(game, "_canvasSubDialog", Child("CanvasSubDialog", canvas));
        var optionButton = Child("OptionButton", canvas);
        optionButton.AddComponent<OptionButtonManager>();
        Set(game, "_optionButton", optionButton);
        Set(game, "mainCameraObject", mainCamera);
        Set(game, "uiCameraObject", uiCamera);
        Set(game, "systemVariableMaster", variables);
        // Every other master, as its asset file holds it when it lists nothing.
        foreach (var field in typeof(GameManager).GetFields())
            if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType) && field.GetValue(game) == null)
                field.SetValue(game, typeof(MainScene).GetMethod("Asset").MakeGenericMethod(field.FieldType).Invoke(null, null));
        Set(game, "_screenTitlePrefab", TitlePrefab());
        TitleScreens.Build(game);
        GuildScreens.Build(game);
        SelectScreens.Build(game);
        DungeonScreens.Build(game);
        BattleScreens.Build(game);
        CutScreens.Build(game);
        Masters.Load(game);

        system.SetActive(true);
        root.SetActive(true);
        return game;
    }

    // The scene's managers beside GameManager, made before it wakes so that Ins finds them: the shortcut prompts, the
    // controller icon sets (with their input actions) that the button prompts read, and the vibration settings that
    // sound effects read.
    static void SceneManagers()
    {
        var icon = ScenePrefabs.Prefab<ShortCutIconManager>("ShortCutIcon");
        ScenePrefabs.SceneObject<CALBETEC.UI.ShortCutUIManager>(m => Set(m, "_shortCutIconPrefab", icon.gameObject));
        foreach (var set in new[] { "Icons_PS4", "Icons_PS5", "Icons_Switch", "Icons_Xbox" })
            AssetRegistry.Register(set, Asset<Controller.GamePadObject>());
        AssetRegistry.Register("Icons_Keyboard", Asset<Controller.KeyboardObject>());
        ScenePrefabs.SceneObject<GameControllerIconsManager>(m => Set(m, "_inputActionAsset", ScriptableObject.CreateInstance<InputActionAsset>()))
            .Load().Forget();
        ScenePrefabs.SceneObject<Common.VibrationManager>(m => Set(m, "_setting", ScriptableObject.CreateInstance<NoVibrations>()));
    }

    // The vibration settings as their asset file holds them with no entries: the (empty) list is there before
    // OnEnable reads it, as when Unity loads the file (Asset fills its fields only after OnEnable).
    class NoVibrations : Common.VibrationSetting
    {
        public NoVibrations()
        {
            var list = typeof(Common.VibrationSetting).GetField("_settingMetaData", BindingFlags.Instance | BindingFlags.NonPublic);
            list.SetValue(this, System.Array.CreateInstance(list.FieldType.GetElementType(), 0));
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
