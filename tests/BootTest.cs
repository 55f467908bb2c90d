/*
 * Builds the main scene, runs 120 frames, then checks that no frame threw and that the title
 * screen alone is open.
 */
using COMDATA;
using UnityEngine;
using Xunit;

public class BootTest : SceneTest
{
    [Fact]
    public void MainSceneOpensTheTitleAndRunsFrames()
    {
        var game = MainScene.Build();
        FrameLoop.Run(120);

        Assert.Null(FrameLoop.LastException);
        Assert.Equal(new[] { ESCREEN.TITLE }, game.CURRENT_SCREENs);
        Assert.NotNull(Object.FindObjectOfType<TitleManager>());
    }
}
