/*
 * Makes a character follow targetObject by steering a NavMeshAgent that sits on the NPC
 * controller's probe object. While the game is not paused, Update re-targets the agent at most
 * about once a second when the target is beyond followDistance. It also raises speed past
 * speedIncreaseDistance and lowers it again under 90% of that distance, and Invoke timers re-open
 * the checks. When the game pauses during a follow, the agent's speed is saved and the agent
 * halted; the next unpaused frame restores that speed and re-targets. FollowStop and
 * InstantlyStopWalking end the follow through PathFromCurveController.
 */
using UnityEngine;
[AddComponentMenu ("Vexaro Games/Character Components/Follow Behavior")]
public class FollowBehavior : MonoBehaviour
{
	public Transform targetObject;
	public float followDistance = 2f;
	public float stoppingDistance = 2f;
	public float speedIncreaseDistance = 5f;
	public Vector3 distanceVector;
	/// <summary>
	/// Ensures the speed increase is applied once before the matching decrease.
	/// </summary>
	private bool speedIncreased;
	public float speedIncreaseIncrement = 1.1f;
	public float speedDecreaseIncrement = 0.9f;
	public GameObject xaitProbeObj;
	public float initialSpeed = 1f;
	public NavMeshAgent xaitMoveComponent;
	public float currentVelocity;
	public bool followPaused = false;
	private bool speedCheckAllowed = true;
	private bool recalculateAllowed = true;
	public float recalculateInterval = 1f;
	/// <summary>
	/// While true, the next re-target warps the agent to the character and restarts the follow
	/// animation.
	/// </summary>
	public bool stoppedMoving = true;

	public void Start ()
	{
		if (this.GetComponent<NPCNavMeshController> () != null) {
			xaitProbeObj = this.GetComponent<NPCNavMeshController> ().xaitProbeObj;
			xaitMoveComponent = this.GetComponent<NPCNavMeshController> ().xaitProbeObj.GetComponent<NavMeshAgent> ();
			initialSpeed = this.GetComponent<NPCNavMeshController> ().motionGroup1Speed;
		}
	}

	public void Update ()
	{
		// The follow logic runs while the game is not paused; on pause the else branch stores the
		// speed and halts the agent, and followPaused resumes it afterwards.
		if (!PosGuiLayers.IsPaused ()) {
            // Assigns the agent from the NPC controller if Start did not; this needs that
            // controller on the same object.
            if (this.xaitMoveComponent == null) {
				xaitProbeObj = this.GetComponent<NPCNavMeshController> ().xaitProbeObj;
                xaitMoveComponent = this.GetComponent<NPCNavMeshController>().xaitProbeObj.GetComponent<NavMeshAgent>();
                initialSpeed = this.GetComponent<NPCNavMeshController>().motionGroup1Speed;
			}
            if (targetObject == null)
            {
                return;
            }
            if (followPaused) {
				followPaused = false;
				// Resume uses an acceleration of three times the saved speed; for example, a speed
				// of 2 gives 6.
				xaitMoveComponent.acceleration = currentVelocity * 3f;
				xaitMoveComponent.speed = currentVelocity;
				recalculateAllowed = false;
				xaitMoveComponent.SetDestination (targetObject.position);
				this.GetComponent<PathFromCurveController> ().FollowReStart (0.5f);
				this.Invoke ("ResetCalculator", 1f);
			} else {
				distanceVector = (targetObject.position - xaitProbeObj.transform.position);
				if (distanceVector.magnitude > followDistance && recalculateAllowed) {
					recalculateAllowed = false;
					if (stoppedMoving) {
                        // Warping puts the probe's agent at the character's current position
                        // before it starts moving again.
                        this.xaitMoveComponent.Warp (this.transform.position);
                        this.xaitMoveComponent.speed = this.initialSpeed;
                        this.GetComponent<PathFromCurveController>().FollowStart(0.5f);
                        stoppedMoving = false;
					}
                    this.xaitMoveComponent.SetDestination (this.targetObject.position);
                    // Acceleration is v²/(2·followDistance), so the agent reaches its speed over
                    // followDistance; speed 1 with distance 2 gives 0.25.
                    xaitMoveComponent.acceleration = xaitMoveComponent.speed * xaitMoveComponent.speed / (2f * this.followDistance);
					this.GetComponent<LegAnimator> ().enableLegParking = true;
					this.Invoke ("ResetCalculator", 1f);
				} 
				// The thresholds keep speed from flip-flopping: raise past 5, lower under 4.5.
				// With the default multipliers, one raise and one lower leave 1.1 × 0.9 = 0.99 of
				// the speed.
				if (distanceVector.magnitude > speedIncreaseDistance && !this.speedIncreased && this.speedCheckAllowed) {
					this.speedIncreased = true;
					this.xaitMoveComponent.speed = this.xaitMoveComponent.speed * this.speedIncreaseIncrement;
					this.xaitMoveComponent.acceleration = this.xaitMoveComponent.acceleration * this.speedIncreaseIncrement;
					this.speedCheckAllowed = false;
					this.Invoke ("CanCheckSpeeds", 1f);
				}
				if (distanceVector.magnitude < this.speedIncreaseDistance * 0.9f && this.speedIncreased && this.speedCheckAllowed) {
					this.speedIncreased = false;
					this.xaitMoveComponent.speed = this.xaitMoveComponent.speed * this.speedDecreaseIncrement;
					this.xaitMoveComponent.acceleration = this.xaitMoveComponent.acceleration * this.speedDecreaseIncrement;
					this.speedCheckAllowed = false;
					this.Invoke ("CanCheckSpeeds", 1f);
				}
				// Inside stoppingDistance this only schedules CanCheckSpeeds after
				// recalculateInterval; it does not stop the agent.
				if (distanceVector.magnitude < this.stoppingDistance && !this.stoppedMoving) {
					this.Invoke ("CanCheckSpeeds", this.recalculateInterval);
				}
			}
		} else if (this.GetComponent<PathFromCurveController> ().isFollowing) {
			this.GetComponent<LegAnimator> ().enableLegParking = false;
			currentVelocity = xaitMoveComponent.speed;
			xaitMoveComponent.Stop ();
			this.GetComponent<PathFromCurveController> ().isWalking = false;
			this.GetComponent<PathFromCurveController> ().isFollowing = false;
			followPaused = true;
		}
	}

	/// <summary>
	/// Setting stoppedMoving makes the next re-target warp the agent and restart the follow.
	/// </summary>
	public void FollowStop ()
	{
		this.GetComponent<PathFromCurveController> ().FollowStop ();
		this.speedIncreased = false;
		stoppedMoving = true;
	}

	private void CanCheckSpeeds ()
	{
		this.speedCheckAllowed = true;
	}

	private void ResetCalculator ()
	{
		this.recalculateAllowed = true;
	}

	public void LateUpdate ()
	{

	}

	/// <summary>
	/// Halts the agent if there is one and clears the walking flags, but leaves stoppedMoving
	/// unchanged.
	/// </summary>
	public void InstantlyStopWalking ()
	{

		if (this.xaitMoveComponent != null) {
			this.xaitMoveComponent.Stop ();
		}
		this.gameObject.GetComponent<PathFromCurveController> ().isWalking = false;
		this.gameObject.GetComponent<PathFromCurveController> ().isFollowing = false;
	}

	/// <summary>
	/// Records the agent's current speed as the value the pause-resume branch applies.
	/// </summary>
	public void SetToMaxSpeed ()
	{
		currentVelocity = xaitMoveComponent.speed;
	}
}
