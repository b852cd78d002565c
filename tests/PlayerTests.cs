/*
 * Checks the Player's click-to-walk control and the behaviours around it. A ground click walks
 * there, a double click teleports, and clicks are ignored while a sequence keeps the GUI busy. Key
 * commands toggle helpers, and the watcher keeps the Player upright and reports duplicate main
 * cameras. Clicks are given by command as screen coordinates, and time advances through Run.
 */
using UnityEngine;
using Xunit;

// Screen 478 378 is the ground at (3, 0, 3) on the mesh; 700 300 is the ground at (11.55, 0, 0),
// off the mesh; 790 300 misses the ground.
public class PlayerTests : SceneTest
{
    /// <summary>
    /// Where the Player stands when the scene is built; tests compare against it to show that
    /// nothing moved.
    /// </summary>
    static readonly Vector3 Standing = new Vector3(0, 0, -4);

    [Fact]
    public void AClickOnTheGroundWalksThereAndAMissMovesNothing()
    {
        ExampleScene.Command("click 790 300");
        Run(2);
        AssertNear(Standing, Find("Player").transform.position, 0);
        Assert.Null(Part<Animation>("Player").playing);

        ExampleScene.Command("click 700 300");
        Run(1);
        Assert.Equal("MotionGroup1", Part<Animation>("Player").playing);
        Run(13);
        // The click off the mesh still ends with the Player at the clicked point after 14 seconds.
        AssertNear(new Vector3(11.55f, 0, 0), Find("Player").transform.position);
    }

    [Fact]
    public void ADoubleClickTeleportsToTheNearestMeshPointFacingAwayFromWhereItStoodWhateverIsClickedDuringTheFade()
    {
        ExampleScene.Command("click 700 300");
        ExampleScene.Command("click 700 300");
        Assert.Contains("Double click", Log);
        ExampleScene.Command("click 790 300");
        Run(1);
        Transform player = Find("Player").transform;
        // Two clicks with no time between them make a double click, so the Player teleports to (8,
        // 0, 0), and the miss clicked afterwards changes nothing.
        AssertNear(new Vector3(8, 0, 0), player.position, 0.001f);
        // Facing away from the start (0, 0, -4) gives the direction (8, 0, 4), whose yaw atan2(8,
        // 4) is 63.43 degrees.
        Assert.Equal(63.43f, player.eulerAngles.y, 1);
        Assert.True(Part<LegAnimator>("Player").enabled);
        Run(2);
        AssertNear(new Vector3(8, 0, 0), player.position, 0.001f);
    }

    [Fact]
    public void NoTeleportingAndClicksMoreThan03SecondsApartDoNotTeleport()
    {
        PosGuiLayers.NoTeleporting = true;
        ExampleScene.Command("click 700 300");
        ExampleScene.Command("click 700 300");
        Run(1);
        PosGuiLayers.NoTeleporting = false;
        ExampleScene.Command("click 478 378");
        // 0.32 seconds lies beyond the 0.3 seconds named in the test, so these two clicks count as
        // separate.
        Run(0.32f);
        ExampleScene.Command("click 478 378");
        Run(1);
        Assert.DoesNotContain("Double click", Log);
        Assert.Null(Find("ScreenWipeManager"));
    }

    [Fact]
    public void ClicksDoNothingWhileASequencePlaysUntilKeyBResetsTheBusyCounters()
    {
        ExampleScene.Command("play WalkerToMarker");
        Run(0.5f);
        ExampleScene.Command("click 478 378");
        Run(1);
        AssertNear(Standing, Find("Player").transform.position, 0);

        // Resetting the busy counters frees clicks again, so the same click now starts a walk.
        ExampleScene.Command("key b");
        Assert.False(PosGuiLayers.IsBusy);
        ExampleScene.Command("click 478 378");
        Run(1);
        Assert.True(Part<PathFromCurveController>("Player").isWalking);
    }

    [Fact]
    public void KeyZTogglesTheFpsCounter()
    {
        ExampleScene.Command("key z");
        Assert.NotNull(Find("FPSCounter"));
        ExampleScene.Command("key z");
        Assert.Null(Find("FPSCounter"));
    }

    [Fact]
    public void TheWatcherMakesCheatmodeAndLogsEachMainCameraWhenThereAreSeveral()
    {
        Assert.NotNull(Find("CHEATMODE"));
        Assert.DoesNotContain("tagged MainCamera", Log);
        new GameObject("Second Camera") { tag = "MainCamera" };
        // Start is called again by hand so the watcher sees the second camera, which was added
        // after the scene's first frame.
        Part<GabrielWatcher>("Player").Start();
        Assert.Contains("There are multiple objects in this scene tagged MainCamera", Log);
        Assert.Contains("Main Camera is tagged MainCamera", Log);
        Assert.Contains("Second Camera is tagged MainCamera", Log);
    }

    [Fact]
    public void ThePlayerIsKeptUprightAndItsControllerKeepsTheNpcUpkeep()
    {
        ClickCharacterNavMeshController player = Part<ClickCharacterNavMeshController>("Player");
        player.useCustomStoppingDistance = true;
        player.customStoppingDistance = 2;
        player.transform.eulerAngles = new Vector3(20, 45, 10);
        Part<GabrielWatcher>("Player").LateUpdate();
        Assert.Equal(0, player.transform.eulerAngles.x);
        Assert.Equal(0, player.transform.eulerAngles.z);
        player.transform.eulerAngles = new Vector3(20, 45, 10);
        // A zero-second frame shows that the upright rule also holds through the normal update,
        // and that the custom stopping distance reaches the agent.
        Run(0);
        Assert.Equal(0, player.transform.eulerAngles.x);
        Assert.Equal(0, player.transform.eulerAngles.z);
        Assert.Equal(2, player.xaitMoveComponent.stoppingDistance);
    }

    [Fact]
    public void PlayerToMarkerStopsTheMovingProbeFirst()
    {
        ClickCharacterNavMeshController player = Part<ClickCharacterNavMeshController>("Player");
        ExampleScene.Command("click 400 300");
        Run(1);
        Assert.NotEqual(0, player.distanceChanged);
        PosScript.GlobalContext.Set("AutoWalkMarker", "MarkerA");
        ExampleScene.Command("play PlayerToMarker");
        Run(0);
        Vector3 probe = player.xaitProbeObj.transform.position;
        Run(0.1f);
        // Once the sequence starts, the probe stays put over 0.1 seconds and distanceChanged is
        // back to zero.
        AssertNear(probe, player.xaitProbeObj.transform.position, 0);
        Assert.Equal(0, player.distanceChanged);
    }
}
