using UnityEngine;

/// <summary>
/// Where the character's head looks. Walk-targeting is the look at a walk's destination;
/// targeting is a look the game chose, which walks leave alone. currentDir is the signed yaw from
/// the character's facing to its target, which PrepareToWalk reads to pick the side to turn to.
/// </summary>
public class HeadLookControllerAdvanced : MonoBehaviour
{
    public enum Status { Idle, WalkTargeting, Targeting }

    public Status status;
    public GameObject targetObject;
    public GameObject defaultTargetObject;
    public bool useTargetObject;
    public float currentDir;

    public void setStatusWalkTargeting()
    {
        status = Status.WalkTargeting;
    }

    public void setStatusIdle()
    {
        status = Status.Idle;
    }

    public bool isStatusTargeting()
    {
        return status == Status.Targeting;
    }

    void Update()
    {
        currentDir = 0;
        if (useTargetObject && targetObject)
        {
            currentDir = GetComponent<PathFromCurveController>().getAngle(targetObject.transform.position);
        }
    }
}
