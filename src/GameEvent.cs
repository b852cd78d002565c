using UnityEngine;

/// <summary>
/// Base of the scene events that a Sequence plays from its child objects.
/// </summary>
public class GameEvent : MonoBehaviour
{
    public virtual void Reload()
    {
    }

    public virtual void Play()
    {
    }

    public virtual void UpdateState()
    {
    }

    public virtual void Stop()
    {
    }
}
