// The main scene's prefabs for the title, save/load, options, language, tutorial, logo and clear data screens (the art is not shipped: placeholders holding the parts the code reads).
using CALBETEC;
using CALBETEC.Option;
using CALBETEC.Option.Element;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.UI;

public static class TitleScreens
{
    public static void Build(GameManager game)
    {
        MainScene.Set(game, "_screenLogoPrefab", Plain("ScreenLogo"));
        MainScene.Set(game, "_screenTitlePrefab", ScenePrefabs.Prefab<TitleManager>("ScreenTitlePrefab").gameObject);
        MainScene.Set(game, "_screenSaveLoadPrefab", SaveLoad());
        MainScene.Set(game, "_screenOptionPrefab", Option());
        MainScene.Set(game, "_screenLanguageSelectPrefab", ScenePrefabs.Prefab<LanguageSelectManager>("ScreenLanguageSelect",
            m => ScenePrefabs.Attach<CommonButtonController>(ScenePrefabs.Part(m, "_languageUIController/_buttonPrefab"))).gameObject);
        MainScene.Set(game, "_screenTutorialPrefab", ScenePrefabs.Prefab<TUT.TutorialManager>("ScreenTutorial").gameObject);
        MainScene.Set(game, "_screenClearDataPrefab", Plain("ScreenClearData"));
    }

    // A screen the code only places (no manager is read from it).
    static GameObject Plain(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<CanvasGroup>();
        AssetRegistry.Register("Assets/Resource/Prefab/" + name + ".prefab", prefab);
        prefab.SetActive(true);
        return prefab;
    }

    // The save/load screen; its slot entry is a button with a hold-to-delete prompt.
    static GameObject SaveLoad()
    {
        var slot = ScenePrefabs.Prefab<SAVELOAD.SaveLoadSlotManager>("SaveLoadSlot", m =>
        {
            m.gameObject.AddComponent<Button>();
            m.gameObject.AddComponent<CustomButton>();
            ScenePrefabs.Attach<ButtonIndicatorHoldController>(ScenePrefabs.Part(m, "_deleteButton"));
        });
        return ScenePrefabs.Prefab<SAVELOAD.SaveLoadManager>("ScreenSaveLoad", m => MainScene.Set(m, "_slotPleatPrefab", slot.gameObject)).gameObject;
    }

    // A switch row's choices, each naming its text's key.
    static OptionSwitchController.OptionData[] Choices(params COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY[] keys) =>
        System.Array.ConvertAll(keys, key => new OptionSwitchController.OptionData { localizedText = key });

    // The option screen: its list on the screen's own object (the list's dialogs give back the screen's shortcuts and
    // CanvasGroup there), laid out in a scroll view, with the choices its inspector sets (on and off, full screen and
    // window, the frame rates); the debug entry a beta build shows is a button prompt, and the debug screen is on the
    // debug canvas.
    static GameObject Option()
    {
        return ScenePrefabs.Prefab<OptionSceneController>("ScreenOption", m =>
        {
            Object.DestroyImmediate(ScenePrefabs.Part(m, "_optionList"));
            var list = ScenePrefabs.Attach<OptionListController>(m.gameObject);
            MainScene.Set(m, "_optionList", list);
            var content = ScenePrefabs.Part(list, "_content");
            content.AddComponent<VerticalLayoutGroup>();
            ScenePrefabs.Part(list, "_scrollRect").GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            // The switches' choices in the order the code reads them: on then off, full screen then window.
            MainScene.Set(list, "_onOffOptions", Choices(COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_ON, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_OFF));
            MainScene.Set(list, "_windowSizeOptions", Choices(COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_FULLSCREEN, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_WINDOW));
            MainScene.Set(list, "_fpsOptions", new[] { 30, 60, 120 });
            ScenePrefabs.Indicator<ButtonIndicatorController>(ScenePrefabs.Part(m, "_debugEnableButton"));
            MainScene.Set(ScenePrefabs.Attach<DbugOptopnScreenManager>(ScenePrefabs.Part(m, "_debugCanvas")), "_option", m.gameObject);
        }).gameObject;
    }
}
