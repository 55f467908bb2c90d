using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world: no objects, fresh time, and its own save folder.
public abstract class SceneTest
{
    protected SceneTest()
    {
        FrameLoop.Reset();
        AssetRegistry.Clear();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("am-test").FullName;
    }

    // The masters' tables emptied of the shipped entries (the system variables kept), for a test that adds its own.
    protected static GameManager OwnEntries(GameManager game)
    {
        foreach (var master in typeof(GameManager).GetFields())
            if (master.GetValue(game) is ScriptableObject asset && !(asset is SYS.SystemVariableMaster))
                foreach (var table in asset.GetType().GetFields())
                    (table.GetValue(asset) as System.Collections.IList)?.Clear();
        return game;
    }

    // The input action of a button's prompt, enabled as a bound device's.
    protected static UnityEngine.InputSystem.InputAction Key(GameObject button)
    {
        var key = ((UnityEngine.InputSystem.InputActionReference)typeof(CALBETEC.UI.ButtonIndicatorControllerBase)
            .GetField("_inputActionRef", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(button.GetComponent<CALBETEC.UI.ButtonIndicatorControllerBase>())).action;
        key.Enable();
        return key;
    }

    // The party's turn: the card pressed by its slot's input action, then the action button's key held; the member's
    // clip plays the action.
    protected static void PlayCard(GameManager game, COMDATA.COMMANDID slot)
    {
        var slots = game.systemVariableMaster.ScreenBattle.BUICommandPrefab;
        var press = (slot switch
        {
            COMDATA.COMMANDID.TOP => slots.IAR_TOP, COMDATA.COMMANDID.RIGHT => slots.IAR_RIGHT, COMDATA.COMMANDID.BOTTOM => slots.IAR_BOTTOM, _ => slots.IAR_LEFT,
        }).action;
        press.Enable();
        press.SetValue(1f);
        FrameLoop.Run(2);
        press.SetValue(0f);
        FrameLoop.Run(10);
        Hold(ScenePrefabs.Part(Object.FindObjectOfType<BUICommandManager>(), "_uiActionButton"));
        FrameLoop.Run(120);
    }

    // A hold prompt's key held for the prompt's hold time, then let go.
    protected static void Hold(GameObject button)
    {
        var key = Key(button);
        key.SetValue(1f);
        FrameLoop.Run((int)(button.GetComponent<CALBETEC.UI.ButtonIndicatorHoldController>().holdTime / FrameLoop.DeltaTime) + 2);
        key.SetValue(0f);
    }
}
