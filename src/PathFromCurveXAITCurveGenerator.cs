using UnityEngine;

public class PathFromCurveXAITCurveGenerator : MonoBehaviour {

    public NavMeshPath xaitMove;
    public GameObject obj;

	// Use this for initialization
	public void Start () {

    }
    /// <summary>
    /// Converts the agent's NavMesh corners into x, y and z curves keyed by cumulative distance, so
    /// that distance acts as time along the path.
    /// </summary>
    public void GeneratePath()
    {
        //Declare important variables
        int startCorner = 0;
        int cornerIterator = 0;
        Vector3 oldCorner = Vector3.zero;
        float tempTotalDistance = 0;

        //Start in on stuff
        xaitMove = GetComponent<NavMeshAgent>().path;
        //Variable approach
        //Add the corners to rawpath
        float tempOffsetY = 0.05f;
        // The y shift lines the first corner up with the character's real height, because NavMesh
        // corners sit on the baked mesh surface. The earlier 0.05 value is overwritten whenever
        // the path has corners; an empty path (none found) makes empty curves below.
        if (xaitMove.corners.Length > 0)
        {
            tempOffsetY = obj.GetComponent<PathFromCurveController>().startYValue - xaitMove.corners[0].y;
            oldCorner = xaitMove.corners[startCorner];
        }


        // Only runs when GeneratePath has authorised it and the character is not following a path.
        // The flag is cleared at once so each request produces one set of curves.
        if (!obj.GetComponent<PathFromCurveController>().isFollowing && obj.GetComponent<PathFromCurveController>().pathGenerationAuthorized)
        {
            obj.GetComponent<PathFromCurveController>().pathGenerationAuthorized = false;
            // When there is a start offset, the curves already hold the off-mesh start key, so
            // they are kept instead of replaced.
            if (obj.GetComponent<PathFromCurveController>().pathGenerationOffset <= 0f)
            {
                //Reset Paths
                obj.GetComponent<PathFromCurveController>().newPathTrnX = new AnimationCurve();
                obj.GetComponent<PathFromCurveController>().newPathTrnY = new AnimationCurve();
                obj.GetComponent<PathFromCurveController>().newPathTrnZ = new AnimationCurve();
            }
            // The first corner gets distance 0 plus the offset. For example, an offset of 1.2 with
            // corners 3 units apart gives keys at 1.2 and 4.2.
            for (cornerIterator = startCorner; cornerIterator < xaitMove.corners.Length; cornerIterator++)
            {
                tempTotalDistance = Vector3.Distance(xaitMove.corners[cornerIterator], oldCorner) + tempTotalDistance;
                //Accounts for the start offset that has to happen
                obj.GetComponent<PathFromCurveController>().newPathTrnX.AddKey(tempTotalDistance + obj.GetComponent<PathFromCurveController>().pathGenerationOffset, xaitMove.corners[cornerIterator].x);
                obj.GetComponent<PathFromCurveController>().newPathTrnY.AddKey(tempTotalDistance + obj.GetComponent<PathFromCurveController>().pathGenerationOffset, xaitMove.corners[cornerIterator].y + tempOffsetY);
                obj.GetComponent<PathFromCurveController>().newPathTrnZ.AddKey(tempTotalDistance + obj.GetComponent<PathFromCurveController>().pathGenerationOffset, xaitMove.corners[cornerIterator].z);
                oldCorner = xaitMove.corners[cornerIterator];
            }



            //Patch to fake valid walk position in.

            if (obj.GetComponent<PathFromCurveController>().walkDestinationInvalid)
            {
                // Appends the original off-mesh destination after the last corner so the walk ends
                // there and not at the snapped mesh point.
                tempTotalDistance = Vector3.Distance(obj.GetComponent<PathFromCurveController>().walkDestination, oldCorner) + tempTotalDistance;
                obj.GetComponent<PathFromCurveController>().newPathTrnX.AddKey(tempTotalDistance + obj.GetComponent<PathFromCurveController>().pathGenerationOffset, obj.GetComponent<PathFromCurveController>().walkDestination.x);
                obj.GetComponent<PathFromCurveController>().newPathTrnY.AddKey(tempTotalDistance + obj.GetComponent<PathFromCurveController>().pathGenerationOffset, obj.GetComponent<PathFromCurveController>().walkDestination.y);
                obj.GetComponent<PathFromCurveController>().newPathTrnZ.AddKey(tempTotalDistance + obj.GetComponent<PathFromCurveController>().pathGenerationOffset, obj.GetComponent<PathFromCurveController>().walkDestination.z);

            }

            //If from a different path curve, base it on an "isWalking" or "isStanding" startedge.
            if (obj.GetComponent<PathFromCurveController>().isWalking)
            {

                obj.GetComponent<PathFromCurveController>().pathTime = new AnimationCurve(obj.GetComponent<PathFromCurveController>().walkManagerObj.GetComponent<WalkManager>().isWalkingPathTime.keys);
                //Uses an animation curve and the added global offset
                obj.GetComponent<PathFromCurveController>().newTotalTime = tempTotalDistance + obj.GetComponent<PathFromCurveController>().pathGenerationOffset;

                // If the character is already walking, the walk restarts on the new curves
                // straight away. When standing, PrepareToWalk starts the walk instead.
                obj.GetComponent<PathFromCurveController>().WalkStart(obj.GetComponent<PathFromCurveController>().walkSpeed);
            }
            else
            {
                obj.GetComponent<PathFromCurveController>().pathTime = new AnimationCurve(obj.GetComponent<PathFromCurveController>().walkManagerObj.GetComponent<WalkManager>().pathTime.keys);
                //Uses an animation curve and the added global offset
                obj.GetComponent<PathFromCurveController>().newTotalTime = tempTotalDistance + obj.GetComponent<PathFromCurveController>().pathGenerationOffset;

            }

        }
    }
}
