using UnityEngine;

/// <summary>
/// Base of the characters' watchers; the click controller hands each click to WalkCharacter.
/// </summary>
public class CharacterWatcher : MonoBehaviour
{
    public virtual void WalkCharacter()
    {
    }
}
