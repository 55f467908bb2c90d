// The main scene's prefabs for the cut scene screen (the art is not shipped: placeholders holding the parts the code reads).
using System.Reflection;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.UI;

public static class CutScreens
{
    public static void Build(GameManager game)
    {
        MainScene.Set(game, "_screenCutScenePrefab", CutScenePrefab());
    }

    // The component T on each named placeholder part of owner.
    static void Add<T>(Component owner, params string[] parts) where T : Component
    {
        foreach (var part in parts) ScenePrefabs.Part(owner, part).AddComponent<T>();
    }

    // A button prompt on the placeholder part, answering through that part's own button.
    static T Indicator<T>(GameObject part) where T : ButtonIndicatorControllerBase
    {
        var indicator = ScenePrefabs.Attach<T>(part);
        MainScene.Set(indicator, "_button", part.GetComponent<Button>());
        return indicator;
    }

    // The cut scene screen (the story cuts, the title cut, the bonfire, the shop, the events and the credits): its fade,
    // the actors and shadows it places on stage, its cut-in banner and background, the choice buttons of an event, the
    // shop's wares and texts, the credit lines, the talk balloon, and the bonfire's menu.
    static GameObject CutScenePrefab()
    {
        var fade = ScenePrefabs.Prefab<FadeManager>("Fade");
        var actor = ScenePrefabs.Prefab<CAM.CutSceneActionManager>("BChar");
        actor.gameObject.AddComponent<Animator>();
        actor.gameObject.AddComponent<SpriteRenderer>();
        actor.gameObject.AddComponent<Image>();
        Add<ParticleSystem>(actor, "_redEyePrefab");
        var shadow = ScenePrefabs.Prefab<CutSceneShadowManager>("Shadow");
        shadow.gameObject.AddComponent<SpriteRenderer>();
        var banner = ScenePrefabs.Prefab<CutInTextManager>("CutInText");
        Add<Image>(banner, "_imageBG");
        return ScenePrefabs.Prefab<CutSceneManager>("ScreenCutScene", m =>
        {
            m.FadePrefab = fade.gameObject;
            m.ShadowPrefab = shadow.gameObject;
            MainScene.Set(m, "BcharPrefab", actor.gameObject);
            MainScene.Set(m, "_cutInTextPrefab", banner.gameObject);
            // The scrolling background, one layer.
            var back = ScenePrefabs.Part(m, "_scrollBackPanel").AddComponent<ParallaxBackgroundManager>();
            var layer = new GameObject("Layer").AddComponent<SpriteRenderer>();
            layer.transform.SetParent(back.transform);
            var entry = System.Activator.CreateInstance(typeof(ParallaxBackgroundManager).GetNestedType("Layer", BindingFlags.NonPublic));
            MainScene.Set(entry, "RENDERER", layer);
            MainScene.Set(entry, "FACTOR", 1f);
            ((System.Collections.IList)typeof(ParallaxBackgroundManager).GetField("_layers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(back)).Add(entry);
        }).gameObject;
    }
}
