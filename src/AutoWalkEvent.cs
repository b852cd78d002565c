/*
 * Walks a character to a destination object as one step of a parent Sequence, holding that
 * Sequence paused until the walk finishes. Play resolves the destination (from global context keys
 * or the stored name) and the character (by name, else the player), picks a NavMeshAgent, starts
 * the controller's walk, schedules StuckTeleporter after timeoutDuration and pauses the Sequence.
 * UpdateState re-measures the distance on each call and, once the character has arrived or been
 * interrupted and has stopped walking, plays the Sequence again. Stop cancels the timeout,
 * restores walking speed, snaps the character onto the destination and can hold the Sequence for
 * one second while it turns to face the destination. The flags walkStarted, done, sequenceUnpaused
 * and walkInterrupted carry the walk's progress between these calls.
 */
using System;
using UnityEngine;
public class AutoWalkEvent : GameEvent
{

	/// <summary>
	/// When true, Start, the walk in Play, UpdateState and the cleanup in Stop are all skipped;
	/// only the base Play and Stop still run.
	/// </summary>
	public bool muteEvent;
	/// <summary>
	/// When set, Play takes the destination name from the global context key "AutoWalkMarker", and
	/// Stop does not re-find the destination by destinationName.
	/// </summary>
	public bool useMarkerVariable;
	public GameObject obj;
	public GameObject destination;
	private bool walkStarted = false;
	public bool ignoreTimeout;
	/// <summary>
	/// Names used with GameObject.Find to resolve obj and destination at runtime; Reload copies
	/// them from the assigned objects.
	/// </summary>
	public string objName;
    public string destinationName;
	/// <summary>
	/// Play uses a member's ToString name, such as "EventArg3", as a global context key that holds
	/// the destination name; None turns that lookup off.
	/// </summary>
	public enum argsEnum
	{
		None = 0,
        EventArg1 = 1,
        EventArg2 = 2,
        EventArg3 = 3,
        EventArg4 = 4,
        EventArg5 = 5,
        EventArg6 = 6,
        EventArg7 = 7,
        EventArg8 = 8,
        EventArg9 = 9,
        EventArg10 = 10,
        EventArg11 = 11,
        EventArg12 = 12,
        EventArg13 = 13,
        EventArg14 = 14,
        EventArg15 = 15
	}

	public argsEnum destinationMarkerArgument;
	public bool running;
	public bool immediateRotate;
	public bool preview;
	public float timeoutDuration = 10f;
	public bool matchRotationOfDestination = true;
	/// <summary>
	/// Set by UpdateState once arrival is confirmed; Stop snaps the character only when it is set,
	/// and StuckTeleporter reads it together with ignoreTimeout.
	/// </summary>
	private bool done;
	/// <summary>
	/// Distance below which UpdateState treats the character as arrived; Start lowers it to 0.15
	/// for events that are not muted.
	/// </summary>
	public float teleportDistance = 0.3f;
	/// <summary>
	/// Set once UpdateState or StuckTeleporter has released the Sequence, so that Play does not
	/// start the walk again and the Sequence is not resumed twice.
	/// </summary>
	private bool sequenceUnpaused = false;
	public float distanceToDestination;
    private float destinationYCoordinate;
    private NavMeshAgent xaitMoveComponent;
    /// <summary>
    /// Copied from PathFromCurveController.walkInterupted in UpdateState; it makes Play skip the
    /// walk until Stop clears it.
    /// </summary>
    private bool walkInterrupted = false;
    private Vector3 targetPosition;
	/// <summary>
	/// Keeps the stored names in step with the assigned objects; a missing object or an unchanged
	/// name leaves the field as it is.
	/// </summary>
	public override void Reload()
	{
		if (obj && obj.name != null && obj.name != objName) {
			objName = obj.name;
		}
		if (destination && destination.name != null && destination.name != destinationName) {
            destinationName = destination.name;
		}
	}

	public void Start()
	{
		if (!muteEvent) {
			teleportDistance = 0.15f;
			if (!obj) {
				if (GameObject.Find (objName) != null) {
					obj = GameObject.Find (objName);
				}
			}
			if (!destination) {
				if (GameObject.Find (destinationName) != null) {
					destination = GameObject.Find (destinationName);
				}
			}
		}
	}

	public override void Play()
	{
		// Play starts a walk only when the event is not muted, no interruption is pending and this
		// event has not already resumed the Sequence; base.Play runs in every case.
		if (!(this.muteEvent || walkInterrupted) && !sequenceUnpaused) {
            print("Playing sequence");
            walkInterrupted = false;
            if (useMarkerVariable) {
				// The marker name comes from the global context; a missing or unmatched name
				// leaves destination null, and the lookup by destinationName below fills it.
				destination = GameObject.Find(PosScript.GlobalContext.Get<string>("AutoWalkMarker"));
			}
                // A set argument key overrides the marker result, even when its lookup finds
                // nothing; the destinationName lookup then serves as the last fallback.
                if (destinationMarkerArgument != argsEnum.None)
                {
                    destination = GameObject.Find(PosScript.GlobalContext.Get<string>(destinationMarkerArgument.ToString()));
                }
				if (!destination) {
					this.destination = GameObject.Find (destinationName);
				}
			obj = GameObject.Find(objName);
			if (obj == null) {
				obj = PosGuiLayers.FindPlayer ();
			}
            // Both obj and destination must resolve by this point, because their transforms are
            // read without a null check.
            distanceToDestination = Vector3.Distance (obj.transform.position, destination.transform.position);
			if (distanceToDestination > -0.1f) {
                Debug.Log("Beginning autowalk for " + objName + " in sequence " + this.gameObject.transform.parent.name);
                // A click or NPC controller supplies the agent on its probe object; otherwise the
                // character's own NavMeshAgent is used.
                if (obj.tag == "Player") {
					if (obj.GetComponent<ClickCharacterNavMeshController> ()) {
						this.xaitMoveComponent = obj.GetComponent<ClickCharacterNavMeshController> ().xaitProbeObj.GetComponent<NavMeshAgent> ();
					} else if (obj.GetComponent<NavMeshAgent> ()) {
						this.xaitMoveComponent = obj.GetComponent<NavMeshAgent> ();
					}
				} else if (obj.GetComponent<NPCNavMeshController> ()) {
					this.xaitMoveComponent = obj.GetComponent<NPCNavMeshController> ().xaitProbeObj.GetComponent<NavMeshAgent> ();
				} else if (obj.GetComponent<NavMeshAgent> ()) {
					this.xaitMoveComponent = obj.GetComponent<NavMeshAgent> ();
				}

				// A running walk uses speed 3 and MotionGroup2; Stop sets them back to 2 and
				// MotionGroup1.
				if (running && this.xaitMoveComponent != null) {
					this.xaitMoveComponent.speed = 3f;
					obj.GetComponent<CharacterProperties> ().currentLocomotionGroup = "MotionGroup2";
				}
                obj.GetComponent<PathFromCurveController>().walkInterupted = false;
				obj.GetComponent<Animation> ().CrossFade (obj.GetComponent<CharacterProperties> ().currentLocomotionGroup, 0.5f);
				if (obj.tag == "Player") {
					if (obj.GetComponent<ClickCharacterNavMeshController> () != null) {
						obj.GetComponent<ClickCharacterNavMeshController> ().StopAllCoroutines ();
						// A nonzero distanceChanged on the controller makes the agent stop before
						// the new walk starts.
						if (obj.GetComponent<ClickCharacterNavMeshController> ().distanceChanged != 0f) {
							xaitMoveComponent.Stop ();
						}
						// If the character carries its own NavMeshAgent, only the target position
						// is passed; otherwise the curve walk is flagged as an autowalk and may
						// also receive the destination's rotation.
						if (obj.GetComponent<NavMeshAgent> ()) {
							obj.GetComponent<ClickCharacterNavMeshController> ().startWalkEvent (destination.transform.position);
						} else {
							obj.GetComponent<PathFromCurveController> ().isAutowalk = true;
							if (matchRotationOfDestination) {
								obj.GetComponent<ClickCharacterNavMeshController> ().startWalkEvent (destination.transform.position, destination.transform.eulerAngles);
							} else {
								obj.GetComponent<ClickCharacterNavMeshController> ().startWalkEvent (destination.transform.position);
							}
						}
					}
				} else if (obj.GetComponent<NPCNavMeshController> () != null) {
					obj.GetComponent<NPCNavMeshController> ().StopAllCoroutines ();
					if (obj.GetComponent<NavMeshAgent> ()) {
						obj.GetComponent<NPCNavMeshController> ().startWalkEvent (destination.transform.position);
					} else {
						if (matchRotationOfDestination) {
							obj.GetComponent<NPCNavMeshController> ().startWalkEvent (destination.transform.position, destination.transform.eulerAngles);
						} else {
							obj.GetComponent<NPCNavMeshController> ().startWalkEvent (destination.transform.position);
						}
					}
				}
				this.done = false;
				this.sequenceUnpaused = false;
				this.walkStarted = true;
				// Pausing the parent Sequence holds later events until UpdateState calls Play on
				// it after arrival.
				this.Invoke ("StuckTeleporter", this.timeoutDuration);
				this.transform.parent.GetComponent<Sequence> ().Pause ();
			}
		}
		base.Play ();
	}
	 
	public override void UpdateState()
	{
		if (!muteEvent) {
			if (this.obj != null && this.destination != null) {
				this.distanceToDestination = Vector3.Distance (this.obj.transform.position, this.destination.transform.position);
			}
            if (obj.GetComponent<PathFromCurveController>().walkInterupted)
            {
                walkInterrupted = true;
            }
            // Because && binds tighter than ||, an interruption enters this block even when done
            // is already set.
            if (!done && distanceToDestination < teleportDistance || walkInterrupted)
            {
                // If the character has its own agent, reaching the distance is enough; otherwise
                // the walk counts as done only once PathFromCurveController reports isWalking as
                // false.
                if (obj.GetComponent<NavMeshAgent>()) {
					done = true;
				} else {
					if (obj.GetComponent<PathFromCurveController> ()) {
						if (obj.GetComponent<PathFromCurveController> ().isWalking == false) {
							done = true;
						}
					}
				}
				// sequenceUnpaused ensures the Sequence is resumed only once per walk.
				if (!sequenceUnpaused && done) {
					sequenceUnpaused = true;
					if (obj.GetComponent<PathFromCurveController> ()) {
						obj.GetComponent<PathFromCurveController> ().walkInterupted = false;
					}
					print ("Unpausing sequence");
                    print("IsWalking is set to : " + !obj.GetComponent<PathFromCurveController>().isWalking + " and done is : " + done);
					this.transform.parent.GetComponent<Sequence> ().Play ();
				}
			}
		}

	}

	/// <summary>
	/// Runs timeoutDuration seconds after Play. If the walk started and the timeout is honoured, it
	/// stops the agent and then either ends the curve walk or teleports the character onto the
	/// destination. If the timeout is ignored and the walk has not finished, it stops the whole
	/// Sequence and marks it released, so Play will not restart the walk.
	/// </summary>
	private void StuckTeleporter()
	{
		
			print ("StuckInTeleporter Started.  WalkStarted is : " + this.walkStarted + " and ignoreTimeOut is : " + this.ignoreTimeout);
		if (this.walkStarted && this.ignoreTimeout == false) {
			xaitMoveComponent.Stop ();
			if (obj.GetComponent<PathFromCurveController> ()) {
				obj.GetComponent<PathFromCurveController> ().WalkStop (true);
			} else {
				obj.transform.position = destination.transform.position;
			}
		}
		if (this.done == false && this.ignoreTimeout == true) {
			sequenceUnpaused = true;
			this.transform.parent.GetComponent<Sequence> ().Stop ();
		}
	}

	public override void Stop()
	{
        print("Stopping sequence");
		if (!this.muteEvent) {
			// Cancelling the pending timeout keeps StuckTeleporter from firing after the event has
			// ended.
			this.CancelInvoke ("StuckTeleporter");
			walkStarted = false;
			this.sequenceUnpaused = false;
            print("walkInterrupted is " + walkInterrupted);
            if (!walkInterrupted) {
				Debug.Log ("Stopping autowalk for " + this.objName + " in sequence " + this.gameObject.transform.parent.name);
				if (!this.useMarkerVariable && obj.GetComponent<PathFromCurveController> ().walkInterupted) {
					Debug.Log ("Stopping autowalk for " + this.objName + " in sequence " + this.gameObject.transform.parent.name);
				}
				// A marker-chosen destination is kept, because it has no stored name to look up
				// again.
				if (!useMarkerVariable) {
					this.destination = GameObject.Find (this.destinationName);
				}
				if (!destination) {
					Debug.LogWarning ("The AutoWalk in sequence: " + this.transform.parent.name + " has no destination");
				} else {
					if (this.xaitMoveComponent != null) {
						this.xaitMoveComponent.Stop ();

					}
					if (running) {
						if (this.xaitMoveComponent != null) {
							this.xaitMoveComponent.speed = 2f;
						}
						obj.GetComponent<CharacterProperties> ().currentLocomotionGroup = "MotionGroup1";
					}
				}
				// Snapping happens only after a confirmed arrival. For example, a stop 0.12 from
				// the target (over 0.1) copies position and rotation, with LegAnimator disabled
				// during the jump.
				if (obj.GetComponent<NavMeshAgent> () && done && destination) {
					this.distanceToDestination = Vector3.Distance (this.obj.transform.position, this.destination.transform.position);
					if (distanceToDestination > 0.1f && this.obj && this.destination) {
						if (obj.GetComponent<LegAnimator> () != null) {
							obj.GetComponent<LegAnimator> ().enabled = false;
						}
						obj.transform.position = this.destination.transform.position;
						xaitMoveComponent.Stop ();
						obj.transform.rotation = this.destination.transform.rotation;
						if (obj.GetComponent<LegAnimator> () != null) {
							obj.GetComponent<LegAnimator> ().enabled = true;
						}
					}
                    // The height is always set to the destination's Y, even when the character
                    // stopped within 0.1.
                    obj.transform.position = new Vector3(obj.transform.position.x, destination.transform.position.y, obj.transform.position.z);
                    // Without immediateRotate, the Sequence is held for one second while the
                    // controller's endWalkEvent turns the character, and ResumeSequence then
                    // resumes it; immediateRotate copies the rotation at once instead.
                    if (matchRotationOfDestination && !immediateRotate) {
						this.transform.parent.GetComponent<Sequence> ().Pause ();
						this.Invoke ("ResumeSequence", 1f);
						if (obj.tag == "Player") {
							obj.GetComponent<ClickCharacterNavMeshController> ().endWalkEvent (destination);
						} else {
							obj.GetComponent<NPCNavMeshController> ().endWalkEvent (destination);
						} 
					} else if (immediateRotate && this.obj && this.destination) {
						obj.transform.rotation = this.destination.transform.rotation;
					}
				}
			}
            // Clearing the interruption lets the next Play start a walk.
            walkInterrupted = false;
		}
		base.Stop ();
	}

	/// <summary>
	/// Resumes only if the Sequence was not stopped during the one-second delay, so a Stop in that
	/// window is not overridden.
	/// </summary>
	public void ResumeSequence ()
	{
		if (this.transform.parent.GetComponent<Sequence> ().isStopped == false) {
			this.transform.parent.GetComponent<Sequence> ().Play ();
		}
	}
}
