/*
 * Drives an NPC's walk: it turns the character in place toward a destination, computes a path
 * around walls, and hands the path to the PathFromCurveController on the same object as X, Y and Z
 * animation curves. Start must run first, since it finds or creates the probe objects whose
 * NavMeshAgents the later calls use, and it links the path probe's curve generator back to this
 * character. A walk request goes startWalkEvent → PrepareToWalk → GeneratePath →
 * PathWaitForCompletion → PathFromCurveXAITCurveGenerator.GeneratePath, and midway through the
 * turn StartWalking or StartChangingDirection starts or redirects motion. Coordination relies on
 * flags shared with PathFromCurveController, such as isStopping, isWalking, useEndRotation and
 * pathGenerationAuthorized. endWalkEvent separately eases the character toward a final facing.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Phoenix Studios/Locomotion/NPC Controller")]
public class NPCNavMeshController : MonoBehaviour
{
    /// <summary>
    /// Agent on the path probe. GeneratePath warps it to the start point and sets its destination,
    /// and its corners become the walk curves. Its speed also feeds StartWalking.
    /// </summary>
    public NavMeshAgent xaitMoveComponent;
    /// <summary>
    /// Probe object that carries the path agent and the curve generator. Start finds it by name or
    /// instantiates it.
    /// </summary>
    public GameObject xaitProbeObj;
    /// <summary>
    /// Agent on the second, magenta probe. GeneratePath warps it to the same start point as the
    /// path agent.
    /// </summary>
    public NavMeshAgent clickXaitMoveComponent;
    public GameObject clickXaitProbeObj;
    public bool allowAutowalkOutsideWalkingArea = true;
    public bool allowClickingOutsideWalkingArea;
    public bool clickLocationValid;
    /// <summary>
    /// When set, Update draws the path agent's corners as red debug lines every frame.
    /// </summary>
    public bool pathShow;
    public NavMeshPathStatus pathErrorCode;
    public NavMeshPathStatus clickPathErrorCode;
    /// <summary>
    /// Reset to zero at the start of each turn in PrepareToWalk.
    /// </summary>
    public int pathRetryCounter;
    /// <summary>
    /// Applied to the path agent's radius once, in Start, and only when useCustomXaitProbeRadius is
    /// set.
    /// </summary>
    public float customXaitProbeRadius = 0.2f;
    /// <summary>
    /// Read every Update to switch the path agent between high-quality and no obstacle avoidance.
    /// </summary>
    public bool enableXAITCollision;
    public bool useCustomXaitProbeRadius;
    /// <summary>
    /// Both values are reapplied to the path agent in every Update while the flag is set.
    /// </summary>
    public bool useCustomStoppingDistance;
    public float customStoppingDistance;
    /// <summary>
    /// Empty marker placed above the walk destination as the head-look target. It is reused by name
    /// across walks.
    /// </summary>
    GameObject headTargetObject;
    private Vector3 headTargetPosition;
    public bool useWalkManagerSettings = true;
    public GameObject walkManagerObj;
    public Vector3 target;
    /// <summary>
    /// Set by PrepareToWalk when the target is within reach. It then makes walking start at once
    /// instead of midway through the turn, caps the speed at 0.25 and skips RotationStart.
    /// </summary>
    bool targetDistanceTooClose;
    /// <summary>
    /// Below this distance the turn target counts as coincident with the character, so the
    /// character keeps its current or requested facing.
    /// </summary>
    private float targetDistanceThreshold = 0.0001f;
    /// <summary>
    /// Start and end facings of the pre-walk turn, as Euler angles. Only the y component is used.
    /// </summary>
    public Vector3 turnStartRotation;
    public Vector3 turnEndRotation;
    /// <summary>
    /// Two markers: the first sits on the character and is aimed with LookAt so that its
    /// eulerAngles give the target heading, and the second holds the point being aimed at.
    /// </summary>
    public GameObject turnEndTarget;
    public GameObject turnEndTarget2;
    public Vector3 tempTurnRotation;
    /// <summary>
    /// Either 0, +360 or -360. In a legacy turn it shifts the end yaw so that interpolating from
    /// the start yaw crosses the 0/360 seam the short way.
    /// </summary>
    public float finalRotationOffset;
    /// <summary>
    /// Degrees to turn. It is signed for head-look turns and a positive magnitude for legacy turns.
    /// </summary>
    public float turnAngle;
    /// <summary>
    /// Scales turn duration: totalTime = |turnAngle| / 180 * multiplier, tripled while walking.
    /// </summary>
    public float turnSpeedMultiplier = 1f;
    /// <summary>
    /// Shapes the turn over normalized time. Start replaces it with the WalkManager's curve when
    /// useWalkManagerSettings is set.
    /// </summary>
    public AnimationCurve turnCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public float walkSpeed = 1f;
    /// <summary>
    /// Turn duration in seconds, recomputed on every PrepareToWalk.
    /// </summary>
    public float totalTime = 5f;
    public float rotationTimeOffset = 0.1f;
    /// <summary>
    /// Guards the walk start so that StartWalking or StartChangingDirection runs once per turn.
    /// </summary>
    public bool walkingTriggered;
    /// <summary>
    /// True when the turn takes the shortest way round. False when the head-look controller's
    /// current direction forces a left or right turn.
    /// </summary>
    public bool legacyTurn;
    public float currentTime;
    public float previousTime;
    public float normalizedTime;
    public float rotationNormalizedTime;
    /// <summary>
    /// Only the sign matters for direction. The magnitude 2.5 sets how fast FinalNavRotation closes
    /// the gap.
    /// </summary>
    float finalRotationMultiplier = 1f;
    /// <summary>
    /// Remaining angle in FinalNavRotation. It also scales each step, so the turn slows as it nears
    /// the target.
    /// </summary>
    float rotationSlower = 30f;
    private Quaternion initialRotation;
    private float turnTime;
    /// <summary>
    /// Seconds per FinalNavRotation step, used both as the wait and as the rotation scale.
    /// </summary>
    float timeStep = 0.03f;
    /// <summary>
    /// Yaw before and after the final turn, and their shortest signed difference from
    /// Mathf.DeltaAngle.
    /// </summary>
    private float finalStartingRotation;
    private float finalDesiredRotation;
    private float finalRotationDifference;
    /// <summary>
    /// Used as the path agent's speed in Start and as the speed for a change of direction.
    /// </summary>
    public float motionGroup1Speed = 1;
    public float motionGroup2Speed = 1.5f;
    private float distanceToTarget;

    void Awake()
    {

    }
	// Use Nav Mesh Component
	void Start()
    {

        //Create the object.
        if (GameObject.Find(name + "_XAITProbe"))
        {
            // Reuses a probe already renamed by an earlier Start, so calling Start again does not
            // spawn a second path probe.
            xaitProbeObj = GameObject.Find(name + "_XAITProbe");
        }
        else
        {
            // The as cast yields null if the loaded asset is not a GameObject, which leaves the
            // setup below skipped.
            xaitProbeObj = Instantiate(Resources.Load("DynamicLoad/Tools/XAITProbe"), transform.position, transform.rotation) as GameObject;

        }

        if (xaitProbeObj)
        {
            xaitMoveComponent = xaitProbeObj.GetComponent<NavMeshAgent>();
            // Acceleration is fixed at 10 for both probes.
            xaitMoveComponent.acceleration = 10f;

            if (useCustomXaitProbeRadius)
            {
                xaitMoveComponent.radius = customXaitProbeRadius;
            }
            //Start the XAIT Curve Generator
            xaitProbeObj.GetComponent<PathFromCurveXAITCurveGenerator>().obj = transform.gameObject; //Set it up so that it meters the game object.
            // Renaming is what lets the GameObject.Find above match on later runs.
            xaitProbeObj.name = name + "_XAITProbe";
            // The probe becomes a sibling of the character, so it does not move with the
            // character's transform.
            xaitProbeObj.transform.parent = transform.parent;
        }





        // Reuses the click probe renamed to name + "Click_XAITProbe" further down, so that calling
        // Start again does not spawn a second one.
        if (GameObject.Find(name + "Click_XAITProbe"))
        {
            clickXaitProbeObj = GameObject.Find(name + "Click_XAITProbe");
        }
        else
        {
            clickXaitProbeObj = Instantiate(Resources.Load("DynamicLoad/Tools/XAITProbeClick"), transform.position, transform.rotation) as GameObject;

        }

        if (clickXaitProbeObj)
        {
            clickXaitMoveComponent = clickXaitProbeObj.GetComponent<NavMeshAgent>();
            clickXaitMoveComponent.acceleration = 10f;

            clickXaitProbeObj.name = name + "Click_XAITProbe";
            clickXaitProbeObj.transform.parent = transform.parent;
            // Renderer.material makes a per-object material copy, so only this probe turns
            // magenta.
            clickXaitProbeObj.GetComponent<Renderer>().material.color = Color.magenta;
            // Half scale, which keeps the click probe visually distinct from the path probe.
            clickXaitProbeObj.transform.localScale = new Vector3(.5f, .5f, .5f);
        }

        // StartWalking later reads this agent speed back as the walk speed.
        xaitMoveComponent.speed = motionGroup1Speed;

        if (useWalkManagerSettings)
        {
            // WalkManager is a single scene object found by name. It is created from Resources
            // only when none exists.
            walkManagerObj = GameObject.Find("WalkManager");

            if (GameObject.Find("WalkManager") == null)
            {
                walkManagerObj = Instantiate(Resources.Load("DynamicLoad/Tools/WalkManager")) as GameObject;
                walkManagerObj.name = "WalkManager";
            }

            // The shared turn curve overrides the inspector value on this component.
            turnCurve = walkManagerObj.GetComponent<WalkManager>().turnCurve;
            
        }

    }

    protected virtual void Update()
    {
        //Disallow Z or X Rotation
        if (transform.eulerAngles.x != 0 || transform.eulerAngles.z != 0)
        {
            // Keeps only the y and w components of the rotation and zeroes x and z, which removes
            // pitch and roll so the character stays upright.
            transform.rotation = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);
        }

        //Draw Path
        if (xaitMoveComponent && pathShow)
        {
            // Each segment joins corner i to corner i+1, hence Length - 1. A path with zero or one
            // corner draws nothing.
            for (int i = 0; i < xaitMoveComponent.path.corners.Length - 1; i++)
            {
                Debug.DrawLine(xaitMoveComponent.path.corners[i], xaitMoveComponent.path.corners[i + 1], Color.red);
            }
        }

        //Check if/if not to enable XAIT Collision
        if (xaitMoveComponent)
        {
            // Set every frame, so changing enableXAITCollision at runtime takes effect on the next
            // Update.
            if (enableXAITCollision)
            {
                xaitMoveComponent.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
            }
            else
            {
                xaitMoveComponent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
            }



            if (useCustomStoppingDistance)
            {
                xaitMoveComponent.stoppingDistance = customStoppingDistance;
            }
        }


    }


    public void startWalkEvent(Vector3 walkDestination)
    {

        // Stopping by name matches only coroutines started by name, as PrepareToWalk is. Only the
        // latest destination keeps being prepared.
        StopCoroutine("PrepareToWalk");


        // The plain overload clears useEndRotation so that a final facing from an earlier request
        // is not reused.
        GetComponent<PathFromCurveController>().useEndRotation = false;


        StartCoroutine("PrepareToWalk", walkDestination);
    }

    public void startWalkEvent(Vector3 walkDestination, Vector3 walkDestinationRotation)
    {

        StopCoroutine("PrepareToWalk");



        // The Euler facing is stored for PrepareToWalk, which applies and consumes it only when
        // the destination is too close to need a path.
        GetComponent<PathFromCurveController>().endRotation = walkDestinationRotation;
        GetComponent<PathFromCurveController>().useEndRotation = true;
        StartCoroutine("PrepareToWalk", walkDestination);
    }

    public void endWalkEvent(GameObject destinationObject)
    {

        // Flattens the rotation to yaw before reading eulerAngles.y.
        transform.rotation = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);


        finalStartingRotation = transform.eulerAngles.y;
        finalDesiredRotation = destinationObject.transform.eulerAngles.y;

        // DeltaAngle gives the shortest signed difference in [-180, 180]. For example, a start of
        // 350 and a target of 10 give +20, so the turn goes positive through 0.
        finalRotationDifference = Mathf.DeltaAngle(finalStartingRotation, finalDesiredRotation);

        if (finalRotationDifference < 0)
        {
            finalRotationMultiplier = -2.5f;
        }
        else
        {
            finalRotationMultiplier = 2.5f;
        }

        // Differences of 3 degrees or less are left alone and no final turn runs.
        if (finalRotationDifference > 3 || finalRotationDifference < -3)
        {
            StartCoroutine(FinalNavRotation(destinationObject));
        }
    }

    /// <summary>
    /// Sequence: wait out any deceleration, decide whether the current walk must stop before
    /// redirecting, point the head at the destination, pause, compute a turn angle and duration,
    /// then rotate frame by frame and trigger the walk partway through.
    /// </summary>
    IEnumerator PrepareToWalk(Vector3 walkDestination)
    {
        //Prevent other coroutines from running while Prepare To Walk runs
        GetComponent<PathFromCurveController>().newWalkInitializing = true;
        //The target Distance isn't too close to trigger it off yet.
        targetDistanceTooClose = false;

        //Tell the Path from Curve Controller where we stand.
        GetComponent<PathFromCurveController>().endPosition = walkDestination;



        //Stop the currently executing route
        if (GetComponent<PathFromCurveController>().isStopping)
        {
            //Waits for the last walk to be completed - in case we can't cut a corner.
            while (GetComponent<PathFromCurveController>().isStopping)
            {
                // Polls every 15 ms until PathFromCurveController clears isStopping. Only then is
                // the new path generated, from where the character ended up.
                yield return new WaitForSeconds(.015f);
            }
            //Generates a new path for the NPC to follow after deceleration is finished.
            GeneratePath(walkDestination);
        }
        //The dude isn't stopping?  
        if (!GetComponent<PathFromCurveController>().isStopping)
        {
            //The dude isn't stopping but is walking?
            if (GetComponent<PathFromCurveController>().isWalking)
            {
                // A new heading more than 60 degrees off the current one sets isStopping, so the
                // walk decelerates and the block below waits and then builds the path. Smaller
                // angles generate no path here, and StartChangingDirection builds it later.
                float newWaypointAngle = Mathf.Abs(GetComponent<PathFromCurveController>().getAngle(walkDestination));
                //Elaborate cut - slow to completely stop for a big cut
                if (newWaypointAngle > 160)
                {
                    GetComponent<PathFromCurveController>().isStopping = true;

                }
                else if (newWaypointAngle > 60)//Default to cutting after a certain point
                {
                    GetComponent<PathFromCurveController>().isStopping = true;
                }
            }
            else
            {
                // An idle character gets its path at once, so the turn below can aim at the path's
                // first waypoint.
                GeneratePath(walkDestination);
            }
        }



        // Catches the stop requested just above, and waits for it just as at the start.
        if (GetComponent<PathFromCurveController>().isStopping)
        {
            //Waits for the last walk to be completed - in case we can't cut a corner.
            while (GetComponent<PathFromCurveController>().isStopping)
            {
                yield return new WaitForSeconds(.015f);
            }
            //Generates a new path for the NPC to follow after deceleration is finished.
            GeneratePath(walkDestination);
        }


        //Tell the new walk we're not ready to start turning
        GetComponent<PathFromCurveController>().rotationReady = false;

        //Advance the id
        GetComponent<PathFromCurveController>().walkID += 1;
        //If we have a head look controller...
        //(Further - only set status to "targeting" if it's not already targeting)
        if (GetComponent<HeadLookControllerAdvanced>() != null)
        {

            // Head targeting starts only for destinations more than 0.5 away, and only if the head
            // is not already targeting.
            if (Vector3.Distance(transform.position, walkDestination) > .5f && !GetComponent<HeadLookControllerAdvanced>().isStatusTargeting())
            {
                GetComponent<HeadLookControllerAdvanced>().setStatusWalkTargeting();

                // The marker is created only when none exists by name. Otherwise it is looked up
                // once and then kept in the field.
                if (!GameObject.Find(name + "_WalkTargetMarker"))
                {
                    headTargetObject = new GameObject(name + "_WalkTargetMarker");

                }
                else if (headTargetObject == null)
                {
                    headTargetObject = GameObject.Find(name + "_WalkTargetMarker");
                }

                headTargetPosition = walkDestination;
                // Raises the look point 1.5 units above the destination.
                headTargetPosition.y = walkDestination.y + 1.5f;
                headTargetObject.transform.position = headTargetPosition;

                GetComponent<HeadLookControllerAdvanced>().useTargetObject = true;
                GetComponent<HeadLookControllerAdvanced>().targetObject = headTargetObject;
            }
        }
        // A quarter-second pause before the turn. Another startWalkEvent during it cancels this
        // coroutine.
        yield return new WaitForSeconds(.25f);

        currentTime = 0;
        normalizedTime = 0;
        walkingTriggered = false;
        GetComponent<PathFromCurveController>().newWalkInitializing = true;
        // finalRotationStarted must be false or the turn loop below exits at once.
        GetComponent<PathFromCurveController>().finalRotationStarted = false;

        // Captured after the pause, so it reflects any movement or deceleration that happened
        // meanwhile.
        turnStartRotation = transform.eulerAngles;

        //Generate our rotation targets
        if (!GameObject.Find(name + "_TurnTargetMarker"))
        {
            // Both markers are only created when the first one is missing; otherwise both are found
            // by name.
            turnEndTarget = new GameObject(name + "_TurnTargetMarker");
            // Both markers are created together, so the presence of the first implies the second.
            turnEndTarget2 = new GameObject(name + "_TurnTargetMarker2");
        }
        else if (turnEndTarget == null)
        {
            turnEndTarget = GameObject.Find(name + "_TurnTargetMarker");
            turnEndTarget2 = GameObject.Find(name + "_TurnTargetMarker2");
        }


        // The marker is placed on the character before LookAt, so its resulting eulerAngles are
        // the heading from the character to the aim point.
        turnEndTarget.transform.position = transform.position;



        if (GetComponent<PathFromCurveController>().isWalking)
        {
            GetComponent<PathFromCurveController>().rotationReady = false;
            // While walking, the turn aims straight at the destination.
            turnEndTarget2.transform.position = walkDestination;
            turnEndTarget.transform.LookAt(walkDestination);

        }
        else
        {

            if (GetComponent<PathFromCurveController>().newPathTrnX.length > 0)
            {
                // When idle, the turn aims at the first waypoint of the freshly generated path,
                // which may differ from the destination when walls intervene.
                turnEndTarget2.transform.position = GetComponent<PathFromCurveController>().getFirstNewWaypoint();
            }
            else
            {
                turnEndTarget2.transform.position = walkDestination;
            }
            turnEndTarget.transform.LookAt(turnEndTarget2.transform.position);
        }
        // A target closer than 0.0001 gives no usable heading, so the else branch keeps the
        // current or requested facing.
        if (Vector3.Distance(transform.position, turnEndTarget2.transform.position) > targetDistanceThreshold)
        {
            if (Vector3.Distance(transform.position, turnEndTarget2.transform.position) < .5f)
            {

                // Under 0.5 units, GeneratePath builds a straight curve whose duration is the
                // distance plus 0.01. A distance of 0.3 gives 0.31, which is below 0.5, so the
                // target counts as too close. Any distance under 0.49 does the same.
                GeneratePath(walkDestination);
                if (GetComponent<PathFromCurveController>().newTotalTime < .5f)
                {
                    targetDistanceTooClose = true;

                }
            }
            if (targetDistanceTooClose)
            {
                if (GetComponent<PathFromCurveController>().useEndRotation)
                {
                    // A requested end facing is used for short moves and consumed, so it does not
                    // carry over to the next walk.
                    turnEndRotation = GetComponent<PathFromCurveController>().endRotation;
                    GetComponent<PathFromCurveController>().useEndRotation = false;
                }
                else
                {
                    turnEndRotation = turnEndTarget.transform.eulerAngles;
                }
            }
            else
            {
                turnEndRotation = turnEndTarget.transform.eulerAngles;
            }
        }
        else
        {
            // The character is already at the target, so it either turns to the requested facing
            // or stays as it is.
            targetDistanceTooClose = true;
            //If there's no useful target rotation, use the current rotation
            if (GetComponent<PathFromCurveController>().useEndRotation)
            {
                turnEndRotation = GetComponent<PathFromCurveController>().endRotation;
                GetComponent<PathFromCurveController>().useEndRotation = false;
            }
            else
            {
                turnEndRotation = transform.eulerAngles;
            }
        }



        // The condition is constant, so the block always runs.
        if (true)//Debugging toggle
        //Enough preface, let's get started.
        {


            pathRetryCounter = 0;


            tempTurnRotation = turnStartRotation;


            //How many degrees do we need to rotate?

            //Determine whether we're on a motion group that likes to rotate left or right vs. on a motion group that can turn only by shortest angle
            if (GetComponent<HeadLookControllerAdvanced>() != null)
            {
                //Since we have head look - it's motion group #1
                float currentTurnDirection = GetComponent<HeadLookControllerAdvanced>().currentDir;

                // Forced left turn: it goes negative. A start of 120 and an end of 90 give -30. A
                // start of 90 and an end of 120 give -330, which exceeds 200, so the turn switches
                // to the right: 30.
                if (currentTurnDirection < 0)//If we only turn left...
                {
                    legacyTurn = false;


                    if (turnEndRotation.y > turnStartRotation.y)
                    {
                        turnAngle = (turnEndRotation.y - 360) - turnStartRotation.y;
                    }
                    else
                    {
                        turnAngle = turnEndRotation.y - turnStartRotation.y;
                    }

                    //If too big for original, correction
                    if (Mathf.Abs(turnAngle) > 200f)
                    {
                        currentTurnDirection = 1;

                        if (turnEndRotation.y < turnStartRotation.y)
                        {
                            turnAngle = (turnEndRotation.y + 360) - turnStartRotation.y;
                        }
                        else
                        {
                            turnAngle = turnEndRotation.y - turnStartRotation.y;
                        }
                    }
                }
                else if (currentTurnDirection > 0)
                {
                    legacyTurn = false;

                    // Forced right turn: it goes positive. A start of 120 and an end of 90 give
                    // 330, which exceeds 200, so the turn falls back to the left: -30.
                    if (turnEndRotation.y < turnStartRotation.y)
                    {
                        turnAngle = (turnEndRotation.y + 360) - turnStartRotation.y;
                    }
                    else
                    {
                        turnAngle = turnEndRotation.y - turnStartRotation.y;
                    }

                    //If too big for original, correction
                    if (Mathf.Abs(turnAngle) > 200f)
                    {


                        if (turnEndRotation.y > turnStartRotation.y)
                        {
                            turnAngle = (turnEndRotation.y - 360) - turnStartRotation.y;
                        }
                        else
                        {
                            turnAngle = turnEndRotation.y - turnStartRotation.y;
                        }
                    }
                }
                else
                {
                    // Shortest-way turn. A start of 350 and an end of 10 give 340, which is larger
                    // than its complement 20, so turnAngle becomes 20 with offset +360. The
                    // interpolation then runs 350 → 370.
                    legacyTurn = true;
                    if (turnEndRotation.y < turnStartRotation.y)
                    {
                        turnAngle = (turnStartRotation.y) - turnEndRotation.y;
                        if (turnAngle > 360 - turnAngle)
                        {
                            finalRotationOffset = 360f;
                            turnAngle = (360 - turnAngle);

                        }
                        else
                        {
                            finalRotationOffset = 0f;
                        }
                    }
                    else
                    {
                        turnAngle = turnEndRotation.y - turnStartRotation.y;
                        if (turnAngle > 360 - turnAngle)
                        {
                            finalRotationOffset = -360f;
                            turnAngle = (360 - turnAngle);
                        }
                        else
                        {
                            finalRotationOffset = 0f;
                        }
                    }
                }
            }
            else
            {


                // Without head look, every turn takes the shortest way, with the same offset rules
                // as above.
                legacyTurn = true;
                if (turnEndRotation.y < turnStartRotation.y)
                {
                    turnAngle = (turnStartRotation.y) - turnEndRotation.y;
                    if (turnAngle > 360 - turnAngle)
                    {
                        finalRotationOffset = 360f;
                        turnAngle = (360 - turnAngle);

                    }
                    else
                    {
                        finalRotationOffset = 0f;
                    }
                }
                else
                {
                    turnAngle = turnEndRotation.y - turnStartRotation.y;
                    if (turnAngle > 360 - turnAngle)
                    {
                        finalRotationOffset = -360f;
                        turnAngle = (360 - turnAngle);
                    }
                    else
                    {
                        finalRotationOffset = 0f;
                    }
                }

            }



            //Mix in the total time



            if (GetComponent<PathFromCurveController>().isWalking)
            {
                // While walking, the turn is three times slower. At 90 degrees and a multiplier of
                // 1, it takes 0.5 s standing and 1.5 s walking.
                totalTime = (((turnAngle / 180) * turnSpeedMultiplier) * 3);



            }
            else
            {
                totalTime = (((turnAngle / 180) * turnSpeedMultiplier));


            }

            if (totalTime < 0)
            {
                // Forced left turns give negative angles, so the duration is made positive.
                totalTime *= -1;
            }






            if (totalTime == 0)
            {
                // Avoids dividing by zero below. A zero-degree turn completes on its first step.
                totalTime = totalTime + .01f;
            }

            //Now we turn - or pivot if you want to call it that.
            while (normalizedTime < 1 && totalTime > 0 && !GetComponent<PathFromCurveController>().finalRotationStarted)
            {
                //Get the normalized time
                currentTime = currentTime + Time.deltaTime;
                // normalizedTime can pass 1 on the last step, which ends the loop.
                normalizedTime = currentTime / totalTime;


                //Set the new rotation
                if (legacyTurn)
                {
                    // The legacy turn interpolates toward the offset-adjusted end yaw, so crossing
                    // 0/360 takes the short way.
                    tempTurnRotation.y = turnStartRotation.y + (((turnEndRotation.y + finalRotationOffset) - turnStartRotation.y) * (turnCurve.Evaluate(normalizedTime)));
                }
                else
                {
                    // A forced-direction turn adds the signed turnAngle scaled by the curve.
                    tempTurnRotation.y = turnStartRotation.y + ((turnAngle) * (turnCurve.Evaluate(normalizedTime)));
                }

                transform.eulerAngles = tempTurnRotation;

                // Each turn step waits 15 ms.
                yield return new WaitForSeconds(.015f);

                //Re-adjusted to point of walk triggering to be midway through turn.
                if (normalizedTime > .5f && !walkingTriggered || targetDistanceTooClose == true && !walkingTriggered)
                {
                    // The walk starts halfway through the turn, or immediately when the target is
                    // too close, so movement overlaps the end of the pivot.
                    walkingTriggered = true;
                    //If we have a head look controller...
                    //(Further - only set status to "idle" if it's not already targeting - gives quick level shift through level controller)
                    if (GetComponent<HeadLookControllerAdvanced>() != null)
                    {
                        if (!GetComponent<HeadLookControllerAdvanced>().isStatusTargeting())
                        {
                            // Returns the head to idle unless it is already targeting, which the
                            // walk-target setup above usually made it.
                            GetComponent<HeadLookControllerAdvanced>().setStatusIdle();
                        }
                    }

                    if (GetComponent<PathFromCurveController>().isWalking)
                    {
                        // A moving character is redirected onto a new path. A standing one starts
                        // the path generated earlier.
                        StartChangingDirection(walkDestination);
                    }
                    else
                    {
                        StartWalking(walkDestination);

                    }

                }
            }

            //Trigger start of Rotation
            if (targetDistanceTooClose == false)
            {
                // Short moves skip the controller's rotation phase.
                GetComponent<PathFromCurveController>().RotationStart();

            }

            yield return new WaitForSeconds(.015f);
        }
    }

    //This one forces the path to regenerate

    public void GeneratePath(Vector3 walkDestination)
    {
        // Each call resets the invalid-destination flag and the time extension, so values from a
        // previous walk never leak in.
        bool startNotOnNavMesh = false;
        Vector3 closestStartPosition = Vector3.zero;
        Vector3 closestEndPosition = Vector3.zero;
        GetComponent<PathFromCurveController>().walkDestinationInvalid = false;
        GetComponent<PathFromCurveController>().postPathTimeExtension = 0; //Reset post-path time extension amount - we want zero change, if it's warping in, there are alternative methodologies!


        // Under 0.5 units, it skips the NavMesh entirely and builds a straight two-key curve per
        // axis. The extra 0.01 keeps the two keys apart when the distance is zero.
        if (Vector3.Distance(transform.position, walkDestination) < .5)
        {
            float newTotalTime = Vector3.Distance(transform.position, walkDestination) + .01f;
            GetComponent<PathFromCurveController>().newPathTrnX = new AnimationCurve(new Keyframe(0, transform.position.x), new Keyframe(newTotalTime, walkDestination.x));
            GetComponent<PathFromCurveController>().newPathTrnY = new AnimationCurve(new Keyframe(0, transform.position.y), new Keyframe(newTotalTime, walkDestination.y));
            GetComponent<PathFromCurveController>().newPathTrnZ = new AnimationCurve(new Keyframe(0, transform.position.z), new Keyframe(newTotalTime, walkDestination.z));

            GetComponent<PathFromCurveController>().newTotalTime = newTotalTime;
            // A new curve is built from the WalkManager's keys, so later changes to this path's
            // timing do not alter the shared curve.
            GetComponent<PathFromCurveController>().pathTime = new AnimationCurve(GetComponent<PathFromCurveController>().walkManagerObj.GetComponent<WalkManager>().pathTime.keys);
        }
        else
        {


            //Zero out an offset if it exists
            GetComponent<PathFromCurveController>().pathGenerationOffset = 0;

            //Zero out startOffset
            GetComponent<PathFromCurveController>().pathGenerationStartOffset = 0;

            //1. Start a nav mesh agent walking - we use this to pre-compute a path that avoids walls.
            NavMeshHit tempNavMeshHit;
            // A 0.1-unit sample tests whether the character stands on the NavMesh.
            bool tempNavMeshHitOffMeshStart = NavMesh.SamplePosition(transform.position, out tempNavMeshHit, .1f, NavMesh.AllAreas);





            if (tempNavMeshHitOffMeshStart == false)
            {
                startNotOnNavMesh = true;

                //Querry the nearest closest hit.
                bool found = false;
                // The search radius doubles after each miss: 2, 4, 8 … 512, which is nine tries.
                // It stops once the radius reaches 1024. If nothing is found, closestStartPosition
                // keeps its initial Vector3.zero.
                float sampleRadius = 2;

                do
                {
                    found = NavMesh.SamplePosition(transform.position, out tempNavMeshHit, sampleRadius, NavMesh.AllAreas);
                    sampleRadius = sampleRadius * 2;

                } while (!found && sampleRadius < 1000);

                if (found)
                {
                    closestStartPosition = tempNavMeshHit.position;

                }

            }


            if (startNotOnNavMesh)
            {
                // The click probe is moved to the same start point as the path probe.
                clickXaitMoveComponent.Warp(closestStartPosition);
            }
            else
            {
                clickXaitMoveComponent.Warp(transform.position);
            }




            NavMeshHit tempNavMeshHitOffMeshEndHit;
            // A destination within 1 unit of the mesh is used as given.
            bool tempNavMeshHitOffMeshEnd = NavMesh.SamplePosition(walkDestination, out tempNavMeshHitOffMeshEndHit, 1f, NavMesh.AllAreas);

            if (!tempNavMeshHitOffMeshEnd)
            {
                // Otherwise the nearest mesh point within 100 units becomes the agent's target.
                // The gap to the requested point is stored as a time extension, and
                // walkDestination keeps the requested x and z at the mesh point's height so that
                // the generator can append it as a final key.
                if (NavMesh.SamplePosition(walkDestination, out tempNavMeshHit, 100f, NavMesh.AllAreas))
                {
                    closestEndPosition = tempNavMeshHit.position;
                    GetComponent<PathFromCurveController>().walkDestinationInvalid = true;
                    //Add in extra genration time based on the distance!


                    GetComponent<PathFromCurveController>().postPathTimeExtension = Vector3.Distance (closestEndPosition, walkDestination);

                    GetComponent<PathFromCurveController>().walkDestination = new Vector3(walkDestination.x, closestEndPosition.y, walkDestination.z);
                    GetComponent<PathFromCurveController>().endPosition = closestEndPosition;
                    // Only the local copy changes, so the agent below heads to the reachable
                    // point.
                    walkDestination = closestEndPosition;

                }
            }

            if (startNotOnNavMesh)
            {
                //First, add the exact distance to the closest end position as a substitute start curve
                GetComponent<PathFromCurveController>().pathGenerationOffset = Vector3.Distance(transform.position, closestStartPosition);
                GetComponent<PathFromCurveController>().pathGenerationStartOffset = Vector3.Distance(transform.position, closestStartPosition);

                //Create Path Curves to reach the new starting pathway


                GetComponent<PathFromCurveController>().newPathTrnX = new AnimationCurve();
                GetComponent<PathFromCurveController>().newPathTrnY = new AnimationCurve();
                GetComponent<PathFromCurveController>().newPathTrnZ = new AnimationCurve();

                GetComponent<PathFromCurveController>().newPathTrnX.AddKey(0, transform.position.x);
                GetComponent<PathFromCurveController>().newPathTrnY.AddKey(0, transform.position.y);
                GetComponent<PathFromCurveController>().newPathTrnZ.AddKey(0, transform.position.z);


                // The path agent starts from the mesh point, because it cannot plan from off the
                // mesh.
                xaitMoveComponent.Warp(closestStartPosition);

                //The path is right on to destination thanks to the auto-correct code, so we don't need to do anything there.

            }
            else
            {
                xaitMoveComponent.Warp(transform.position);

            }


            // The generator clears this flag, so each request builds curves at most once.
            GetComponent<PathFromCurveController>().pathGenerationAuthorized = true;
            // The generator shifts corner heights by startYValue minus the first corner's y, so
            // the curves follow the character's real height rather than the baked mesh surface.
            GetComponent<PathFromCurveController>().startYValue = transform.position.y;
            // SetDestination plans asynchronously. The corners are ready only once pathPending
            // turns false.
            xaitMoveComponent.SetDestination(walkDestination);



            //2. Wait for the path to return - via coroutine
            StartCoroutine("PathWaitForCompletion");
        }
    }


    IEnumerator PathWaitForCompletion()
    {



        // Polls every 15 ms until the agent finishes planning, then builds the curves from the
        // finished corners.
        while (xaitMoveComponent.pathPending)
        {
            yield return new WaitForSeconds(.015f);
        }

        //3. Generate the path using sophisticated curve generation
        xaitMoveComponent.GetComponent<PathFromCurveXAITCurveGenerator>().GeneratePath();

        yield return new WaitForSeconds(.015f);


    }

    public void StartWalking(Vector3 walkDestination)
    {
        // Restarts the head-range watch for the new destination.
        StopCoroutine("HeadControllerRangeCheck");
        StartCoroutine("HeadControllerRangeCheck", walkDestination);

        //Figure out what the walk speed is
        walkSpeed = xaitMoveComponent.speed;

        if (targetDistanceTooClose)
        {
            // Short moves use a fixed slow speed of 0.25.
            walkSpeed = .25f;
        }

        //This is how you prevent us starting walking when we shouldn't.  I prefer this to resulting to 0 speed.
        if (GetComponent<PathFromCurveController>().newPathTrnX.length > 0)
        {
            //Fire off Pathing
            GetComponent<PathFromCurveController>().WalkStart(walkSpeed);
        }
        else
        {
            // With an empty curve, no walk starts and only a warning is logged.
            Debug.LogWarning("Could not start walk, path had a length of " + GetComponent<PathFromCurveController>().newPathTrnX.length);
        }
    }

    /// <summary>
    /// Changes direction mid-walk. It sets the speed first, then generates the path. Because
    /// isWalking is true, the curve generator calls WalkStart itself once the path is ready.
    /// </summary>
    public void StartChangingDirection(Vector3 walkDestination)
    {
        StopCoroutine("HeadControllerRangeCheck");
        StartCoroutine("HeadControllerRangeCheck", walkDestination);

        //Figure out what the walk speed is
        walkSpeed = motionGroup1Speed;





        if (targetDistanceTooClose)
        {
            walkSpeed = .25f;
        }

        GetComponent<PathFromCurveController>().SetWalkSpeed(walkSpeed);

        //Get the walk destination path
        GeneratePath(walkDestination);
    }


    /// <summary>
    /// Waits until the character is within 0.5 units of the destination, then returns the head to
    /// its default target unless it is still targeting.
    /// </summary>
    IEnumerator HeadControllerRangeCheck(Vector3 walkDestination)
    {
        //Reset the head target to look in the walk direction
        if (GetComponent<HeadLookControllerAdvanced>())
        {
            //Wait for the rotation to finish


            while (Vector3.Distance(transform.position, walkDestination) > .5f)
            {

                // Polls every 15 ms. The loop runs for as long as the character stays more than
                // 0.5 units away.
                yield return new WaitForSeconds(.015f);
            }
            //Double negative time - this if statement says - if it's not (isNotTargeting == false)

            if (!GetComponent<HeadLookControllerAdvanced>().isStatusTargeting())
            {
                GetComponent<HeadLookControllerAdvanced>().targetObject = GetComponent<HeadLookControllerAdvanced>().defaultTargetObject;
            }


        }
        yield return new WaitForSeconds(.015f);
    }

    /// <summary>
    /// Waits while the target stays within 5 units. It then sets the character's cut object to
    /// UNCUT, destroys that object and sets a global context flag.
    /// </summary>
    IEnumerator WalkRestartRangeCheck(GameObject rangeTarget)
    {

        Debug.Log("Entering Loop.  In theory range from " + rangeTarget.name + " to " + gameObject.name + " is " + Vector3.Distance(rangeTarget.transform.position, transform.position));
        while (Vector3.Distance(rangeTarget.transform.position, transform.position) < 5)
        {
            Debug.Log("Range from " + rangeTarget.name + " to " + gameObject.name + " is " + Vector3.Distance(rangeTarget.transform.position, transform.position));
            yield return new WaitForSeconds(.015f);
        }

        Debug.Log("Turning off " + name + "_XAITCut");
        // The state is set before Destroy, and the object is looked up by name both times.
        GameObject.Find(name + "_XAITCut").GetComponent<XaitCutComponent>().State = XaitCutComponent.CutState.UNCUT;
        Object.Destroy(GameObject.Find(name + "_XAITCut"));
        PosScript.GlobalContext.Set("JacksonSquare_Park_PedestrianMaleWalking", true);
        yield return new WaitForSeconds(.015f);

    }

    /// <summary>
    /// Each step rotates by 2.5 × 0.03 = 7.5% of the remaining angle, so the turn eases out. With
    /// 40 degrees left, the first step turns 3 degrees. The loop ends once 0.5 degrees or less
    /// remain.
    /// </summary>
    public IEnumerator FinalNavRotation(GameObject destinationObject)
    {
        // Seeded above 0.5 so that the loop body runs at least once.
        rotationSlower = 30f;

        while (rotationSlower > .5f)
        {
            // The remaining angle is re-measured each step. The fixed sign from endWalkEvent sets
            // the direction.
            rotationSlower = Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, finalDesiredRotation));
            transform.Rotate(finalRotationMultiplier * Vector3.up * timeStep * rotationSlower);
            turnTime = turnTime + timeStep;
            yield return new WaitForSeconds(timeStep);
        }
        yield break;
    }

    public void StopWalking()
    {

        if (xaitMoveComponent != null)
        {
            // Halts the path agent and clears the controller's walking and following flags.
            // Nothing happens when there is no path agent.
            xaitMoveComponent.Stop();
            gameObject.GetComponent<PathFromCurveController>().isWalking = false;
            gameObject.GetComponent<PathFromCurveController>().isFollowing = false;
        }
    }


}
