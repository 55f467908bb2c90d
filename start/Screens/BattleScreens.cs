// The main scene's prefabs for the battle screen (the art is not shipped: placeholders holding the parts the code reads).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AM;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static ScenePrefabs;

public static class BattleScreens
{
    public static void Build(GameManager game)
    {
        // The fighters' animator controller, which the characters' entries take: a clip for each ACT that the magic
        // names, whose events are the hit and then the end of the action; the other states are blank.
        var controller = new RuntimeAnimatorController { name = "Fighter" };
        controller.animationClips = game.magicMaster.MAGICs.Select(magic => magic.ACT).Where(act => act != "").Distinct().Select(act => new AnimationClip
        {
            name = act, length = 0.6f,
            events = new[] { new AnimationEvent { functionName = "Event_Effect", time = 0.2f }, new AnimationEvent { functionName = "Event_NextAction", time = 0.6f } },
        }).ToArray();
        foreach (var chara in game.charaMaster.Charas) chara.ANIMATOR_CONTROLLER ??= controller;
        var battle = Prefab<BattleManager>("ScreenBattle", m =>
        {
            // A fighter: its rect, sprite, image, animation and trail, and the managers of either side.
            var fighter = Part(m, "BcharPrefab");
            fighter.AddComponent<RectTransform>(); fighter.AddComponent<SpriteRenderer>(); fighter.AddComponent<Image>();
            fighter.AddComponent<Animator>().runtimeAnimatorController = controller; fighter.AddComponent<Trail2D.SpriteTrail>();
            var action = Attach<BattleActionManager>(fighter); Attach<BattleEnemyManager>(fighter); Attach<BattleTargetManager>(fighter);
            Add<ParticleSystem>(action, "_dash_S_FxPrefab", "_dash_M_FxPrefab", "_dash_M2_FxPrefab", "_dash_L_Fx_Prefab", "_dash_S_FxPrefab_R",
                "_dash_M_FxPrefab_R", "_dash_M2_FxPrefab_R", "_dash_L_Fx_Prefab_R", "_blockFxPrefab", "_blockBreakFxPrefab", "_blockBreakFxPrefabE",
                "_gurdFxPrefab", "_enemyDeathEffect", "EnemyStandbyReadyFx", "_assistEffect");
            Add<RectTransform>(action, "_buttonIndicator");
            Add<Canvas>(action, "_fukidashiPrefab");
            Attach<FukidashiManager>(Part(action, "_fukidashiPrefab"));
            var summon = Attach<SummonManager>(Part(action, "_summonObjPrefab"));
            Summons(summon, game.magicMaster.MAGICs);
            Add<SpriteRenderer>(summon, "objSummon", "objShadow");
            Add<ParticleSystem>(summon, "objFx");
            Attach<FadeManager>(Part(m, "FadePrefab"));
            var shadow = Part(m, "ShadowPrefab");
            shadow.AddComponent<RectTransform>(); shadow.AddComponent<SpriteRenderer>();
            Attach<ShadowManager>(shadow);
            // The battle field: its backgrounds and scrolling panel, the special move effects, the rush gauge.
            Add<Image>(m, "_backGroundFloor", "_backGroundWall", "_imgeBackGround");
            Add<ParallaxBackgroundManager>(m, "_scrollBackPanel");
            Add<ParticleSystem>(m, "_specialNormalfxPrefab", "_specialFadefxPrefab", "_specialFadefxPrefab_FIRE", "_specialFadefxPrefab_ICE",
                "_specialFadefxPrefab_STAR", "_specialFadefxPrefab_WATER", "_specialFadefxPrefab_THUNDER", "_specialFadefxPrefab_SOWRD",
                "_specialFadefxPrefab_WIND", "_specialFadefxPrefab_IRON", "_specialFadefxPrefab_TAKEOVER", "_specialFadefxPrefab_CRUSH",
                "_specialFadefxPrefab_LIGHT", "_specialFadefxPrefab_ENEMY", "_specialFadefxPrefab_ENEMY_D", "_specialFadefxPrefab_ENEMY_Lav");
            Add<ParticleSystem>(m, "AbilityActivateFXPrefab");
            Add<RectTransform>(m, "_bUiRashgGugePrefab");
            Attach<BDUIRashGaugeManager>(Part(m, "_bUiRashgGugePrefab"));
            Attach<MessageBattleInfoManager>(Part(m, "_messageBattleinfoPrefab"));
            foreach (var message in new[] { "_messageBattleActionPrefab", "_messageAssistActionPrefab", "_messageBattleActionEnemyPrefab" })
                Attach<MessageManager>(Part(m, message));
            var status = Attach<BUIEnemyStatusPanelManager>(Part(m, "_bUIEnemyStatusPanelPrefab"));
            status.gameObject.AddComponent<RectTransform>();
            Add<Image>(status, "_targetBoard");
            Attach<BehaviorPredictionPanelManager>(Part(status, "_behaviorPredictionPanelPrefab"));
            var buff = Attach<BuffDebuffIconManager>(Part(status, "_buffDebuffIconPrefab"));
            Add<Image>(buff, "_imageBaseIcon", "_imageSubIcon");
            Add<ParticleSystem>(buff, "_permanenceBuffFx", "_gimmikBuffFx", "_gimmikBuffFxCounter");
            // The command panel and its magic command icons; the selected-command effect is drawn in the icon's order.
            var command = Attach<BUICommandManager>(Part(m, "_bUiBattleCommandPrefab"));
            command.gameObject.AddComponent<RectTransform>();
            Add<ParticleSystem>(command, "_uiActionButton_Change_Attack_Focus_FX");
            Add<Image>(command, "_LockOBJ");
            var skip = Attach<SkipSkillIconManager>(Part(command, "_skipSkillIconPrefab"));
            skip.gameObject.AddComponent<RectTransform>();
            Add<Image>(skip, "iconimage");
            MainScene.Set(command, "MagicIconPrefab", SelectScreens.MagicCommand("MagicCommand"));
            // The action and redraw hold prompts sit on their buttons, and the member change prompts press their own.
            MainScene.Set(command, "_buttonIndicatorAction", Indicator<ButtonIndicatorHoldController>(Part(command, "_uiActionButton")));
            MainScene.Set(command, "_buttonIndicatorReload", Indicator<ButtonIndicatorHoldController>(Part(command, "_uiReloadButton")));
            Indicator<ButtonIndicatorController>(Part(command, "_buttonCharaChange_R"));
            Indicator<ButtonIndicatorController>(Part(command, "_buttonCharaChange_L"));
            // The BDUI panels with input in the battle (BattleScreenControl turns them on while the party's command is
            // awaited and off while actions, the camera pan or the detail mode run), and those that the detail mode
            // shuts: not the status panels, amulets and lantern panel that it walks (OpenBDUINavigate), nor the
            // detail button, which closes it.
            MainScene.Set(m, "AccseceUIOBJs", new List<EUIOBJ> { EUIOBJ.ITEM, EUIOBJ.MENU, EUIOBJ.AMULET, EUIOBJ.CHARASTATUS,
                EUIOBJ.NAVI, EUIOBJ.CAMERA, EUIOBJ.LANTERN, EUIOBJ.HELP });
            MainScene.Set(m, "_accseceDetailScreenUIOBJs", new List<EUIOBJ> { EUIOBJ.ITEM, EUIOBJ.MENU, EUIOBJ.CAMERA, EUIOBJ.HELP });
        });
        MainScene.Set(game, "_screenBattlePrefab", battle.gameObject);
        var fx = Prefab<ParticleSystem>("BattleFx").gameObject;
        Effects(game.systemVariableMaster.ScreenBattle, fx);
        // The shared prefabs that the battle shows: the cut-in banner (UtilityManager's), the ability pop-up (an ability
        // icon as the rest screen's), the ice lock on a card, the cost points, the description effects and the members'
        // victory poses.
        var shared = game.systemVariableMaster.generalPrefab;
        shared.CutinText ??= Part(game.GetComponent<UtilityManager>(), "_CutInTextPrefab");
        shared.AbilityIcon ??= SelectScreens.AbilityIcon("AbilityIconPopUp", null);
        shared.IceCommandLock ??= fx; shared.MagicPoint ??= fx; shared.CommandDescFX ??= fx; shared.BuffTypeiconDescFX ??= fx; shared.BuffTypeiconDescFX_UI ??= fx;
        shared.NatsuWin ??= fx; shared.GrayWin ??= fx; shared.ErzaWin ??= fx; shared.WendyWin ??= fx; shared.LucyWin ??= fx;
        shared.GajilWin ??= fx; shared.JubiaWin ??= fx; shared.MirajaneWin ??= fx; shared.LaxusWin ??= fx; shared.GildartsWin ??= fx;
    }

    // A summon's figures: a blank one for each magic (Lucy's and Wendy's wins show those of the deck that summon).
    static void Summons(SummonManager summon, List<MAGIC.Magic> magic)
    {
        var figures = (System.Collections.IList)typeof(SummonManager).GetField("magicSummonSprites", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(summon);
        var figure = figures.GetType().GetGenericArguments()[0];
        foreach (var entry in magic)
        {
            var blank = System.Activator.CreateInstance(figure);
            figure.GetField("MAGICID").SetValue(blank, entry.ID);
            figures.Add(blank);
        }
    }

    // The battle's effect prefabs in the system variables (the battle, its fighters and its command panel): each gets
    // the placeholder effect, a particle system; the card slots' input actions get an action each.
    static void Effects(object variables, GameObject fx)
    {
        foreach (var info in variables.GetType().GetFields())
        {
            var value = info.GetValue(variables);
            if (info.FieldType == typeof(GameObject) && value == null) info.SetValue(variables, fx);
            else if (info.FieldType == typeof(InputActionReference) && value == null) info.SetValue(variables, InputActionReference.Create(new InputAction(info.Name)));
            else if (value != null && info.FieldType.IsSerializable && info.FieldType.IsClass && !(value is Object) && !(value is System.Collections.IEnumerable))
                Effects(value, fx);
        }
    }
}
