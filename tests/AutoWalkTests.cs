/*
 * Checks how characters in the example scene walk on their own. Each test either plays a sequence
 * through ExampleScene.Command or calls NPCNavMeshController directly, advances game time with
 * Run, and then asserts positions, headings, sequence and GUI state, log text or the keys of the
 * generated path curves. Destinations come from marker objects, from the globals AutoWalkMarker
 * and EventArg1 on PosScript.GlobalContext, or from an AutoWalkEvent's destinationName, and the
 * tests fix which of these wins. Every global or event field that a test relies on is set before
 * the play command that reads it.
 */
using UnityEngine;
using Xunit;

public class AutoWalkTests : SceneTest
{
    /// <summary>
    /// The positions the walkers must end at when sent to the objects named MarkerA and MarkerB.
    /// </summary>
    static readonly Vector3 MarkerA = new Vector3(-1, 0, 0), MarkerB = new Vector3(-5, 0, 2);

    [Fact]
    public void WalkerToMarkerHoldsTheSequenceUntilArrivalAndEndsFacingTheMarker()
    {
        Sequence sequence = Part<Sequence>("WalkerToMarker");
        ExampleScene.Command("play WalkerToMarker");
        Run(2);
        // Two seconds in, the walk must still hold the sequence paused and keep the GUI layers
        // busy.
        Assert.True(sequence.isPaused && PosGuiLayers.IsBusy);
        Assert.True(Part<PathFromCurveController>("Walker").isWalking);
        Assert.Equal("MotionGroup1", Part<Animation>("Walker").playing);
        Run(5);
        Assert.True(sequence.isStopped);
        Assert.False(PosGuiLayers.IsBusy);
        AssertNear(MarkerA, Find("Walker").transform.position);
        // The stub's yaw is atan2(forward.x, forward.z), so 90 means facing +x. With precision 1,
        // both values are rounded to one decimal place before comparing.
        Assert.Equal(90, Find("Walker").transform.eulerAngles.y, 1);
    }

    [Fact]
    public void PlayerToMarkerWalksToTheMarkerTheGlobalNames()
    {
        // The global names the marker object, so the walk must end at MarkerB's position.
        PosScript.GlobalContext.Set("AutoWalkMarker", "MarkerB");
        ExampleScene.Command("play PlayerToMarker");
        Run(10);
        AssertNear(MarkerB, Find("Player").transform.position);
        Assert.True(Part<Sequence>("PlayerToMarker").isStopped);
    }

    [Fact]
    public void AMissingMarkerFallsBackToTheDestinationNameElseIsLoggedAndTheSequenceEnds()
    {
        PosScript.GlobalContext.Set("AutoWalkMarker", "Nowhere");
        ExampleScene.Command("play PlayerToMarker");
        Run(1);
        // An unknown marker name must log both the exception and the no-destination message, stop
        // the sequence and leave the player at (0, 0, -4).
        Assert.Contains("NullReferenceException", Log);
        Assert.Contains("PlayerToMarker has no destination", Log);
        Assert.True(Part<Sequence>("PlayerToMarker").isStopped);
        AssertNear(new Vector3(0, 0, -4), Find("Player").transform.position);

        // With the global still naming "Nowhere", the event's destinationName gives the fallback,
        // so the second play must reach MarkerA.
        Find("PlayerToMarker_AutoWalk").GetComponent<AutoWalkEvent>().destinationName = "MarkerA";
        ExampleScene.Command("play PlayerToMarker");
        Run(10);
        AssertNear(MarkerA, Find("Player").transform.position);
    }

    [Fact]
    public void AnAgentCharacterWithNoDestinationNameEndsItsWalkWithOnlyAWarning()
    {
        // With a NavMeshAgent on Walker, a walk given only by EventArg1 must warn about the
        // missing destination name, log no exception and still reach MarkerB.
        Find("Walker").AddComponent<NavMeshAgent>();
        PosScript.GlobalContext.Set("EventArg1", "MarkerB");
        ExampleScene.Command("play WalkerByArgument");
        Run(10);
        Assert.Contains("WalkerByArgument has no destination", Log);
        Assert.DoesNotContain("Exception", Log);
        AssertNear(MarkerB, Find("Walker").transform.position);
    }

    [Fact]
    public void AnNPCSharingAnotherOnesNameWalksToo()
    {
        Part<NPCNavMeshController>("Walker").startWalkEvent(MarkerA);
        Run(1);
        GameObject follower = Find("Follower");
        // With its target cleared and its name changed to Walker while the real Walker is walking,
        // the follower shares that name and must still reach (4, 0, 2).
        follower.GetComponent<FollowBehavior>().targetObject = null;
        follower.name = "Walker";
        follower.GetComponent<NPCNavMeshController>().startWalkEvent(new Vector3(4, 0, 2));
        Run(8);
        AssertNear(new Vector3(4, 0, 2), follower.transform.position);
    }

    [Fact]
    public void WithNoNavMeshTheWalkIsRefusedAndItsPathUsedUp()
    {
        Engine.Reset();
        GameObject lone = new GameObject("Lone");
        lone.AddComponent<NPCNavMeshController>();
        lone.AddComponent<PathFromCurveController>();
        Run(0);
        lone.GetComponent<NPCNavMeshController>().startWalkEvent(new Vector3(3, 0, 0));
        Run(2);
        // With only this object in the scene, the walk must be refused with a zero-length path and
        // leave pathGenerationAuthorized false.
        Assert.Contains("Could not start walk, path had a length of 0", Log);
        Assert.False(lone.GetComponent<PathFromCurveController>().pathGenerationAuthorized);
    }

    [Fact]
    public void TheArgumentWinsOverTheDestinationName()
    {
        // Both sources are set, and the walker must end at MarkerB, the one named by the argument.
        Find("WalkerByArgument_AutoWalk").GetComponent<AutoWalkEvent>().destinationName = "MarkerA";
        PosScript.GlobalContext.Set("EventArg1", "MarkerB");
        ExampleScene.Command("play WalkerByArgument");
        Run(10);
        AssertNear(MarkerB, Find("Walker").transform.position);
    }

    [Fact]
    public void ASecondWalkWithin60DegreesTurnsTheWalkAndAWiderOneStopsFirst()
    {
        NPCNavMeshController walker = Part<NPCNavMeshController>("Walker");
        PathFromCurveController path = Part<PathFromCurveController>("Walker");
        walker.startWalkEvent(new Vector3(-4, 0, 5));
        Run(3);
        Vector3 near = new Vector3(-2, 0, 3);
        walker.startWalkEvent(near);
        bool stopped = false;
        // The loop runs up to 300 frames until the walker is within 0.01 of the new target. It
        // records any frame where the walker, not yet there, is stopping or not walking, and the
        // assert requires that no such frame occurs.
        for (int frame = 0; frame < 300 && Vector3.Distance(near, walker.transform.position) > 0.01f; frame++)
        {
            Run(0);
            stopped |= Vector3.Distance(near, walker.transform.position) > 0.01f && (path.isStopping || !path.isWalking);
        }
        Assert.False(stopped);
        AssertNear(near, walker.transform.position);

        walker.startWalkEvent(new Vector3(-4, 0, 5));
        Run(2);
        Vector3 wide = new Vector3(4, 0, -1);
        walker.startWalkEvent(wide);
        // A wide change of direction must put the path into its stopping phase at once, before any
        // frame runs.
        Assert.True(path.isStopping);
        Run(10);
        AssertNear(wide, walker.transform.position);
    }

    [Fact]
    public void ADestinationWithinHalfAUnitIsAStraightTwoKeyCurveWalkedSlowly()
    {
        // The offset (0.3, 0, 0.2) has length √0.13 ≈ 0.36, under half a unit, so the path must be
        // a two-key curve walked at 0.25.
        Vector3 close = Find("Walker").transform.position + new Vector3(0.3f, 0, 0.2f);
        Part<NPCNavMeshController>("Walker").startWalkEvent(close);
        Run(0.3f);
        PathFromCurveController path = Part<PathFromCurveController>("Walker");
        Assert.Equal(2, path.newPathTrnX.length);
        Assert.Equal(0.25f, path.walkSpeed);
        Run(2);
        AssertNear(close, Find("Walker").transform.position, 0.01f);
    }

    [Fact]
    public void ADestinationOffTheMeshIsWalkedToThroughTheMeshEdge()
    {
        Part<NPCNavMeshController>("Walker").startWalkEvent(new Vector3(-11, 0, -4));
        Run(1);
        // The x keys run from the start at -4 through -8 to the off-mesh destination at -11.
        Assert.Equal(new[] { -4f, -8f, -11f }, System.Array.ConvertAll(Part<PathFromCurveController>("Walker").newPathTrnX.keys, k => k.value));
        Run(8);
        AssertNear(new Vector3(-11, 0, -4), Find("Walker").transform.position);
    }

    [Fact]
    public void TheGeneratorKeysCornersByDistanceAfterAnOffMeshStart()
    {
        Find("Walker").transform.position = new Vector3(-10, 0, -4);
        Part<NPCNavMeshController>("Walker").GeneratePath(new Vector3(-4, 0, -4));
        PathFromCurveController path = Part<PathFromCurveController>("Walker");
        // Key times are cumulative distances: from x -10 to -8 is 2, and on to -4 is 4 more,
        // giving 6, which newTotalTime must also equal.
        Assert.Equal(new[] { 0f, 2f, 6f }, System.Array.ConvertAll(path.newPathTrnX.keys, k => k.time));
        Assert.Equal(new[] { -10f, -8f, -4f }, System.Array.ConvertAll(path.newPathTrnX.keys, k => k.value));
        Assert.Equal(6f, path.newTotalTime);
        Assert.False(path.pathGenerationAuthorized);
    }

    [Fact]
    public void TheTurnTakesTheSideTheHeadLooksTo()
    {
        HeadLookControllerAdvanced head = Part<HeadLookControllerAdvanced>("Walker");
        NPCNavMeshController walker = Part<NPCNavMeshController>("Walker");
        // The offset (0.1736, -0.9848) has yaw atan2(0.1736, -0.9848) ≈ 170 degrees, so the target
        // lies 1.5 units from (-4, 0, -4), behind and slightly to the right.
        Vector3 behindRight = new Vector3(-4 + 1.5f * 0.1736f, 0, -4 - 1.5f * 0.9848f);
        GameObject look = new GameObject("Look");
        head.status = HeadLookControllerAdvanced.Status.Targeting;
        head.useTargetObject = true;
        head.targetObject = look;

        look.transform.position = new Vector3(-6, 0, -4);
        walker.startWalkEvent(behindRight);
        Run(0.3f);
        // With the head looking to -x, the turn must go left the long way, -190 degrees, rather
        // than right by 170. Precision 0 compares whole degrees.
        Assert.Equal(-190, walker.turnAngle, 0);

        walker.StopAllCoroutines();
        // Stopping the coroutines and zeroing the yaw gives the second turn the same starting
        // heading as the first.
        walker.transform.eulerAngles = Vector3.zero;
        look.transform.position = new Vector3(-2, 0, -4);
        walker.startWalkEvent(behindRight);
        Run(0.3f);
        Assert.Equal(170, walker.turnAngle, 0);
    }

    [Fact]
    public void AWalkThatOutlastsTheTimeoutIsStoppedAndTheSequenceResumes()
    {
        AutoWalkEvent walk = Find("WalkerToMarker_AutoWalk").GetComponent<AutoWalkEvent>();
        // A two-second timeout with 2.1 seconds run must fire the timeout: the teleporter message
        // is logged, the sequence stops and the walk halts more than 1 from MarkerA.
        walk.timeoutDuration = 2;
        ExampleScene.Command("play WalkerToMarker");
        Run(2.1f);
        Assert.Contains("StuckInTeleporter Started", Log);
        Assert.True(Part<Sequence>("WalkerToMarker").isStopped);
        Assert.False(Part<PathFromCurveController>("Walker").isWalking);
        Assert.True(Vector3.Distance(MarkerA, Find("Walker").transform.position) > 1);
    }

    [Fact]
    public void WithIgnoreTimeoutTheSequenceIsStoppedAndTheWalkGoesOn()
    {
        AutoWalkEvent walk = Find("WalkerToMarker_AutoWalk").GetComponent<AutoWalkEvent>();
        walk.timeoutDuration = 2;
        // With ignoreTimeout set, the timeout still stops the sequence, but the walk must go on.
        walk.ignoreTimeout = true;
        ExampleScene.Command("play WalkerToMarker");
        Run(2.1f);
        Assert.True(Part<Sequence>("WalkerToMarker").isStopped);
        Assert.True(Part<PathFromCurveController>("Walker").isWalking);
    }

    [Fact]
    public void ARunningWalkUsesSpeed3AndMotionGroup2UntilStopped()
    {
        Find("WalkerToMarker_AutoWalk").GetComponent<AutoWalkEvent>().running = true;
        ExampleScene.Command("play WalkerToMarker");
        Run(1);
        // The agent read here is checked again after the walk has ended, when its speed must be
        // back at 2 and the locomotion group back at MotionGroup1.
        NavMeshAgent probe = Part<NPCNavMeshController>("Walker").xaitMoveComponent;
        Assert.Equal(3f, Part<PathFromCurveController>("Walker").walkSpeed);
        Assert.Equal("MotionGroup2", Part<Animation>("Walker").playing);
        Run(3);
        Assert.True(Part<Sequence>("WalkerToMarker").isStopped);
        Assert.Equal(2f, probe.speed);
        Assert.Equal("MotionGroup1", Part<CharacterProperties>("Walker").currentLocomotionGroup);
    }

    [Fact]
    public void EndWalkEventTurnsToTheMarkerAndStopWalkingHalts()
    {
        NPCNavMeshController walker = Part<NPCNavMeshController>("Walker");
        walker.endWalkEvent(Find("MarkerB"));
        Run(4);
        // Four seconds after endWalkEvent with MarkerB, the yaw must round to 180 whole degrees.
        Assert.Equal(180, walker.transform.eulerAngles.y, 0);

        walker.startWalkEvent(new Vector3(-4, 0, 5));
        Run(2);
        walker.StopWalking();
        Vector3 halted = walker.transform.position;
        Run(1);
        // After StopWalking, a further second must leave the position unchanged, with a tolerance
        // argument of 0.
        AssertNear(halted, walker.transform.position, 0);
    }
}
