// Stand-in for the third-party XaitCutComponent (a NavMesh cut): its state only, it cuts nothing.
using UnityEngine;

public class XaitCutComponent : MonoBehaviour
{
    public enum CutState { CUT, UNCUT }

    public CutState State;
}
