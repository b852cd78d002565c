/*
 * Checks how the Follower chases the Target through the NavMeshAgent it uses as a probe. The
 * Follower starts walking and animating, keeps to the probe, settles near the target, and changes
 * its speed, pause and stop state as the scene runs. Each test moves the Target by command,
 * advances time with Run, and reads the Follower's components.
 */
using UnityEngine;
using Xunit;

// The Follower stands at (4, 0, -4); moving the Target to (0, 0, 4) puts it 8.9 away.
public class FollowTests : SceneTest
{
    /// <summary>
    /// The agent held in the Follower's xaitMoveComponent; the Follower's own position is compared
    /// against it.
    /// </summary>
    static NavMeshAgent Probe { get { return Part<FollowBehavior>("Follower").xaitMoveComponent; } }

    [Fact]
    public void TheFollowerKeepsToItsProbeAndComesToRestNearTheTarget()
    {
        ExampleScene.Command("move Target 0 0 4");
        Run(1);
        PathFromCurveController path = Part<PathFromCurveController>("Follower");
        Assert.True(path.isFollowing && path.isWalking);
        Assert.Equal("MotionGroup1", Part<Animation>("Follower").playing);
        AssertNear(Probe.transform.position, Find("Follower").transform.position);
        Run(9);
        // The third argument is decimal precision, so the resting distance from the target must
        // round to 1.50.
        Assert.Equal(1.5f, Vector3.Distance(new Vector3(0, 0, 4), Find("Follower").transform.position), 2);
    }

    [Fact]
    public void ANewDestinationIsTakenAtMostOnceASecond()
    {
        ExampleScene.Command("move Target 0 0 4");
        Run(0.5f);
        ExampleScene.Command("move Target 6 0 4");
        Run(0.2f);
        // At 0.7 seconds the path still leads to the first destination; by 1.2 seconds it has
        // taken the second.
        AssertNear(new Vector3(0, 0, 4), Probe.path.corners[1], 0);
        Run(0.5f);
        AssertNear(new Vector3(6, 0, 4), Probe.path.corners[1], 0);
    }

    [Fact]
    public void SpeedRisesOnceBeyondSpeedIncreaseDistanceAndFallsBackUnderNineTenthsOfIt()
    {
        ExampleScene.Command("move Target 0 0 4");
        Run(0.1f);
        Assert.Equal(1.1f, Probe.speed, 3);
        Run(1.5f);
        Assert.Equal(1.1f, Probe.speed, 3);
        Run(5);
        // After 6.6 seconds the speed reads 0.99, which is nine tenths of the 1.1 it held while
        // far away.
        Assert.Equal(0.99f, Probe.speed, 3);
    }

    [Fact]
    public void PauseHaltsTheFollowerAndUnpauseResumesAtTheKeptSpeed()
    {
        PathFromCurveController path = Part<PathFromCurveController>("Follower");
        ExampleScene.Command("move Target 0 0 4");
        Run(1);
        ExampleScene.Command("pause on");
        Run(0.1f);
        Assert.False(path.isFollowing);
        // While paused the kept velocity still reads 1.1, and after unpausing the probe is
        // expected back at that speed.
        Assert.Equal(1.1f, Part<FollowBehavior>("Follower").currentVelocity, 3);
        Vector3 halted = Find("Follower").transform.position;
        Run(1);
        AssertNear(halted, Find("Follower").transform.position, 0);

        ExampleScene.Command("pause off");
        Run(0.1f);
        Assert.True(path.isFollowing);
        Assert.Equal(1.1f, Probe.speed, 3);
        Assert.True(Vector3.Distance(halted, Find("Follower").transform.position) > 0.05f);
    }

    [Fact]
    public void SetToMaxSpeedInstantlyStopWalkingAndFollowStopDoWhatTheySay()
    {
        FollowBehavior follow = Part<FollowBehavior>("Follower");
        PathFromCurveController path = Part<PathFromCurveController>("Follower");
        ExampleScene.Command("move Target 0 0 4");
        Run(1.5f);
        follow.SetToMaxSpeed();
        Assert.Equal(Probe.speed, follow.currentVelocity);

        follow.InstantlyStopWalking();
        Assert.False(path.isWalking || path.isFollowing);
        Vector3 probe = Probe.transform.position;
        // A zero-second run still steps one frame, and that frame must leave the stopped probe
        // where it was.
        Run(0);
        AssertNear(probe, Probe.transform.position, 0);

        // Stopped, the follow starts anew from where the Follower stands at the next recalculation.
        follow.FollowStop();
        Run(1);
        Assert.True(path.isFollowing);
    }
}
