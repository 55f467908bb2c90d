using System.Collections.Generic;
using System.Linq;
using CALBETEC;
using Common;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CommonTest : SceneTest
{
    class TitleArgs : Common.SceneManager.ISceneArgs { }

    // A scene's controller, as the loaded scene holds it.
    class TitleController : SceneControllerBase
    {
        public override SceneNames sceneName => SceneNames.Title;
    }

    [Fact]
    public void AnAddedSceneRegistersItsControllerAndLeavesAfterItsUnload()
    {
        var scenes = Common.SceneManager.Ins;
        var added = new List<SceneNames>();
        var removed = new List<SceneNames>();
        scenes.onAddScene.Subscribe(added.Add);
        scenes.onRemoveScene.Subscribe(removed.Add);
        var args = new TitleArgs();
        var ready = 0;

        var loader = scenes.AddScene(SceneNames.Title, args);
        Assert.Null(scenes.AddScene(SceneNames.Title));
        scenes.AddOnReadyAction(SceneNames.Title, () => ready++);
        FrameLoop.Run(2);
        Assert.True(loader.isDone);
        var controller = new GameObject("Title").AddComponent<TitleController>();

        Assert.Equal(new[] { SceneNames.Title }, added);
        Assert.Equal(1, ready);
        Assert.Same(controller, scenes.GetSceneController<TitleController>());
        Assert.Same(args, scenes.GetArgs<TitleArgs>(SceneNames.Title));

        // Unloading destroys the scene's objects, then the scene leaves the table.
        Object.Destroy(controller.gameObject);
        FrameLoop.Run(1);
        scenes.RemoveScene(SceneNames.Title);
        Assert.True(scenes.ContainsScene(SceneNames.Title));
        FrameLoop.Run(3);

        Assert.Equal(new[] { SceneNames.Title }, removed);
        Assert.False(scenes.ContainsScene(SceneNames.Title));
        Assert.Null(FrameLoop.LastException);
    }

    // Rows of three (Chunk): a shorter row is reached at its last item, and Repeat wraps the rows.
    [Fact]
    public void AGridOfSevenInRowsOfThreeLinksTheShortRowAndWraps()
    {
        var buttons = Enumerable.Range(0, 7).Select(i => new GameObject("Amulet" + i).AddComponent<Button>()).ToList();

        buttons.SetGridNavigationSideToSide(3, SelectableUtility.SelectionWrapMode.Repeat);

        Assert.Same(buttons[4], buttons[1].navigation.selectOnDown);
        Assert.Same(buttons[6], buttons[5].navigation.selectOnDown);
        Assert.Same(buttons[6], buttons[1].navigation.selectOnUp);
        Assert.Same(buttons[0], buttons[6].navigation.selectOnDown);
        Assert.Same(buttons[2], buttons[3].navigation.selectOnLeft);
    }

    // The option screen opens the frame-rate switch at the current rate, or at the first option
    // when the rate is none of them.
    [Theory]
    [InlineData(60, 1)]
    [InlineData(144, 0)]
    public void TheIndexOfTheCurrentFrameRateFallsBackToTheFirst(int rate, int index)
    {
        Assert.Equal(index, new[] { 30, 60, 120 }.IndexOfAsEnumerable(x => x == rate));
    }

    // Enter and exit callbacks sit on one EventTrigger, each under its own event type.
    [Fact]
    public void ADescriptionListenerRunsEnterAndExitSeparately()
    {
        var icon = new GameObject("Icon");
        var log = new List<string>();
        UtilityManager.Ins.AddEventListenerOnDescription(icon, _ => log.Add("enter"), _ => log.Add("exit"));

        ExecuteEvents.Execute(icon, new PointerEventData(null), ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(icon, new PointerEventData(null), ExecuteEvents.pointerExitHandler);

        Assert.Equal(new[] { "enter", "exit" }, log);
        Assert.Equal(2, icon.GetComponent<EventTrigger>().triggers.Count);
    }
}
