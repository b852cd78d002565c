/*
 * WalkStart takes the curve objects that the new* fields name at that moment, plus newTotalTime,
 * as the walk's own, so assigning fresh curves to those fields leaves a running walk on its old
 * ones. Each Update then checks three states in order: following copies the controller's probe
 * position, walking advances a clock and samples the curves, and otherwise a pending end turn
 * rotates toward endRotation. Setting isStopping turns Walk into a slowdown, and WalkStop clears
 * every motion flag at once. Facing follows the direction of travel on a walk only after
 * RotationStart has set rotationReady.
 */
using UnityEngine;

/// <summary>
/// Moves its character along the curves that NPCNavMeshController and
/// PathFromCurveXAITCurveGenerator fill. The curves' keys are distances along the path: a walk
/// covers newTotalTime of them at walkSpeed units a second, shaped by pathTime. In follow mode the
/// character keeps to its controller's probe instead.
/// </summary>
public class PathFromCurveController : MonoBehaviour
{
    public AnimationCurve newPathTrnX = new AnimationCurve();
    public AnimationCurve newPathTrnY = new AnimationCurve();
    public AnimationCurve newPathTrnZ = new AnimationCurve();
    public AnimationCurve pathTime = new AnimationCurve();
    /// <summary>
    /// Length of the path in the keys' units; 6 at walkSpeed 2 takes 3 seconds.
    /// </summary>
    public float newTotalTime;
    public GameObject walkManagerObj;
    public float walkSpeed = 1f;
    public bool isWalking;
    public bool isFollowing;
    public bool isStopping;
    public bool pathGenerationAuthorized;
    public float pathGenerationOffset;
    public float pathGenerationStartOffset;
    public float startYValue;
    public Vector3 walkDestination;
    public bool walkDestinationInvalid;
    public float postPathTimeExtension;
    public Vector3 endPosition;
    public Vector3 endRotation;
    public bool useEndRotation;
    public bool rotationReady;
    public int walkID;
    public bool newWalkInitializing;
    public bool finalRotationStarted;
    public bool walkInterupted;
    public bool isAutowalk;
    // Seconds from walkSpeed to rest once isStopping is set, and degrees a second of the end turn.
    public float stoppingTime = 0.5f;
    public float finalRotationSpeed = 180f;

    private AnimationCurve walkX, walkY, walkZ, walkTime;
    private float walkLength;
    /// <summary>
    /// Seconds since WalkStart, scaled so that walkClock * walkSpeed / walkLength is the share of
    /// time elapsed.
    /// </summary>
    private float walkClock;
    /// <summary>
    /// Current position along the path, the time at which the three position curves are sampled.
    /// </summary>
    private float walkDistance;
    private float stoppingSpeed;
    private bool slowing;
    private bool finalTurning;

    void Start()
    {
        // The first controller to start loads the prefab and renames it, so later ones find that
        // object by name.
        walkManagerObj = GameObject.Find("WalkManager");
        if (walkManagerObj == null)
        {
            walkManagerObj = Instantiate(Resources.Load("DynamicLoad/Tools/WalkManager")) as GameObject;
            walkManagerObj.name = "WalkManager";
        }
    }

    public void WalkStart(float speed)
    {
        walkX = newPathTrnX;
        walkY = newPathTrnY;
        walkZ = newPathTrnZ;
        walkTime = pathTime;
        walkLength = newTotalTime;
        walkSpeed = speed;
        walkClock = 0;
        slowing = false;
        finalTurning = false;
        isStopping = false;
        newWalkInitializing = false;
        isWalking = true;
    }

    // The walk goes on from the share of it already done.
    public void SetWalkSpeed(float speed)
    {
        // Keeps walkClock * walkSpeed unchanged, so the share stays put: clock 2 at speed 1
        // becomes clock 1 at speed 2.
        walkClock = walkClock * walkSpeed / speed;
        walkSpeed = speed;
    }

    public void WalkStop(bool interrupted)
    {
        isWalking = false;
        isStopping = false;
        isFollowing = false;
        slowing = false;
        finalTurning = false;
        walkInterupted = interrupted;
    }

    public void RotationStart()
    {
        rotationReady = true;
    }

    public void FollowStart(float fade)
    {
        isFollowing = true;
        isWalking = true;
        // Switches the animation to the character's current motion group over fade seconds.
        GetComponent<Animation>().CrossFade(GetComponent<CharacterProperties>().currentLocomotionGroup, fade);
    }

    public void FollowReStart(float fade)
    {
        FollowStart(fade);
    }

    public void FollowStop()
    {
        isFollowing = false;
        isWalking = false;
    }

    // Signed yaw in degrees, -180 to 180, from the character's facing to the position.
    public float getAngle(Vector3 position)
    {
        // Atan2(dx, dz) gives 0 along +z and 90 along +x; facing 0 with the target at +x returns
        // 90, and behind returns about ±180.
        return Mathf.DeltaAngle(transform.eulerAngles.y, Mathf.Atan2(position.x - transform.position.x, position.z - transform.position.z) * Mathf.Rad2Deg);
    }

    public Vector3 getFirstNewWaypoint()
    {
        // Key 0 is where the path starts, so key 1 is the first point ahead; a one-key curve falls
        // back to it.
        int key = newPathTrnX.length > 1 ? 1 : 0;
        return new Vector3(newPathTrnX.keys[key].value, newPathTrnY.keys[key].value, newPathTrnZ.keys[key].value);
    }

    void Update()
    {
        Vector3 previous = transform.position;
        // FollowStart sets isWalking too, so this branch must come first or the curves would drive
        // a following character.
        if (isFollowing)
        {
            transform.position = GetComponent<NPCNavMeshController>().xaitProbeObj.transform.position;
            FaceTravel(previous);
        }
        else if (isWalking)
        {
            Walk();
            transform.position = new Vector3(walkX.Evaluate(walkDistance), walkY.Evaluate(walkDistance), walkZ.Evaluate(walkDistance));
            if (rotationReady)
            {
                FaceTravel(previous);
            }
        }
        else if (finalTurning)
        {
            // Shortest signed turn left: at 350 with endRotation 10 it is +20, not -340.
            float left = Mathf.DeltaAngle(transform.eulerAngles.y, endRotation.y);
            float step = finalRotationSpeed * Time.deltaTime;
            transform.Rotate(Vector3.up * Mathf.Clamp(left, -step, step));
            // With 180 degrees a second and 0.02 s frames each step is 3.6 degrees, so a 90 degree
            // turn takes 25 frames; the last one clamps exactly onto the target.
            finalTurning = Mathf.Abs(left) > step;
        }
    }

    void Walk()
    {
        if (isStopping)
        {
            // Slows to rest over stoppingTime from where the walk is.
            if (!slowing)
            {
                slowing = true;
                stoppingSpeed = walkSpeed;
            }
            // Speed falls by walkSpeed every stoppingTime seconds: at walkSpeed 2 and 0.5 s it
            // drops 4 a second, coming to rest after about half a unit; pathTime is not applied
            // here.
            stoppingSpeed -= walkSpeed * Time.deltaTime / stoppingTime;
            walkDistance = Mathf.Min(walkDistance + stoppingSpeed * Time.deltaTime, walkLength);
            if (stoppingSpeed <= 0 || walkDistance >= walkLength)
            {
                slowing = false;
                isStopping = false;
                isWalking = false;
            }
            return;
        }
        walkClock += Time.deltaTime;
        float share = walkClock * walkSpeed / walkLength;
        // walkTime maps the share of time to the share of distance, so an ease curve starts and
        // ends slowly.
        walkDistance = walkTime.Evaluate(share) * walkLength;
        if (share >= 1)
        {
            // Snaps to the end so no last frame falls short; useEndRotation is consumed here, so
            // each end turn happens once.
            walkDistance = walkLength;
            isWalking = false;
            if (useEndRotation)
            {
                useEndRotation = false;
                finalRotationStarted = true;
                finalTurning = true;
            }
        }
    }

    void FaceTravel(Vector3 previous)
    {
        Vector3 travel = transform.position - previous;
        travel.y = 0;
        // Skips tiny or zero moves, where LookRotation has no direction; y is zeroed so the
        // character never pitches.
        if (travel.magnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(travel);
        }
    }
}
