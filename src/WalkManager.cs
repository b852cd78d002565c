using UnityEngine;

/// <summary>
/// The scene-wide walk settings, curves over 0..1: turnCurve shapes the turn on the spot,
/// pathTime a walk from standing (normalised time to normalised distance) and isWalkingPathTime
/// a walk already under way.
/// </summary>
public class WalkManager : MonoBehaviour
{
    public AnimationCurve turnCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public AnimationCurve pathTime = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public AnimationCurve isWalkingPathTime = AnimationCurve.Linear(0, 0, 1, 1);
}
