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
}
