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
}
