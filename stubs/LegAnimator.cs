// Stand-in for the third-party LegAnimator locomotion component: its switches only, no leg animation.
using UnityEngine;

public class LegAnimator : MonoBehaviour
{
    public bool enableLegParking;
}
