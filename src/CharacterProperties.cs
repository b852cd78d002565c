using UnityEngine;

/// <summary>
/// Per-character settings; currentLocomotionGroup names the motion group its walks play.
/// </summary>
public class CharacterProperties : MonoBehaviour
{
    public string currentLocomotionGroup = "MotionGroup1";
}
