// The main scene's prefabs for the cut scene screen (the art is not shipped: placeholders holding the parts the code reads).
using System.Collections.Generic;
using System.Reflection;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.UI;
using static ScenePrefabs;

public static class CutScreens
{
    public static void Build(GameManager game)
    {
        MainScene.Set(game, "_screenCutScenePrefab", CutScenePrefab());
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
        // The character select makes its character buttons of the actors on stage.
        actor.gameObject.AddComponent<CustomButton>();
        actor.gameObject.AddComponent<Button>();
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
            // The hold-to-skip and next prompts answer through the buttons they sit on.
            MainScene.Set(m, "_buttonNextCut_C", Indicator<ButtonIndicatorHoldController>(ScenePrefabs.Part(m, "_buttonNextCut")));
            MainScene.Set(m, "_buttonEvent_C", Indicator<ButtonIndicatorController>(ScenePrefabs.Part(m, "_buttonEvent")));
            Indicator<ButtonIndicatorController>(ScenePrefabs.Part(m, "_skipButton_C"));
            Add<SpriteRenderer>(m, "_blackPanel");
            // The BDUI panels that stay in use while the bonfire or the shop is open, and while the shop's detail view is.
            MainScene.Set(m, "ShopAccseceUIOBJs", new List<EUIOBJ> { EUIOBJ.ITEM, EUIOBJ.MENU, EUIOBJ.NAVI });
            MainScene.Set(m, "_accseceDetailScreenUIOBJs", new List<EUIOBJ> { EUIOBJ.ITEM, EUIOBJ.MENU, EUIOBJ.NAVI });
            // The bonfire's menu: its animated buttons, the lantern's hold button and its gauge.
            Add<Animator>(m, "_buttonBonfireRest", "_buttonBonfireEnhance", "_buttonBonfireRemove", "_buttonBonfireTalk");
            Add<Image>(m, "_buttonRest");
            Indicator<ButtonIndicatorHoldController>(ScenePrefabs.Part(m, "_buttonBonfirebuttonLantern"));
            // The choice buttons of an event and its timing button: a base image, an icon, a cost icon, and the gauge.
            foreach (var prefab in new[] { "_qaButtonPrefab", "_qaButtonTimingPrefab" })
            {
                Add<Image>(ScenePrefabs.Attach<CutButtonManager>(ScenePrefabs.Part(m, prefab)), "_imageButtonBase", "_imageIcon", "_imageCost");
                ScenePrefabs.Part(m, prefab).AddComponent<Animator>();
            }
            // A shop's ware (with the one magic card icon, which shows a spell on sale) and its name and description panel.
            var ware = ScenePrefabs.Attach<CutShopButtonManager>(ScenePrefabs.Part(m, "_buttonCutSceneShop"));
            Add<Image>(ware, "_imageIcon", "_imageCost");
            Object.DestroyImmediate(ScenePrefabs.Part(ware, "_magicCommand"));
            MainScene.Set(ware, "_magicCommand", SelectScreens.MagicCommand("_magicCommand", ware.transform));
            ScenePrefabs.Attach<CutShopTextManager>(ScenePrefabs.Part(m, "_shopTextPrefab"));
            // The credit lines, the closing roll and the comic frame it rolls in.
            Add<Image>(ScenePrefabs.Attach<CREDIT.CreditUIManager>(ScenePrefabs.Part(m, "_CreditUIPrefab")), "_imageLogo");
            ScenePrefabs.Attach<CREDIT.EndCreditUIManager>(ScenePrefabs.Part(m, "_EndCreditUIPrefab"));
            ScenePrefabs.Attach<ComicFrameManager>(ScenePrefabs.Part(m, "_ComicFramePrefab"));
            // The talk balloon and the cut-in, each drawn on a canvas of its own.
            ScenePrefabs.Attach<FukidashiManager>(ScenePrefabs.Part(m, "_fukidashiPrefab")).gameObject.AddComponent<Canvas>();
            Add<Canvas>(m, "CUTIN");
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
