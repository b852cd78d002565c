using UnityEngine;

/// <summary>
/// Plays the GameEvents on its child objects in child order. An event may pause the sequence while
/// it runs (an AutoWalk until its character arrives); the next event comes once it is unpaused.
/// A playing sequence keeps the GUI busy.
/// </summary>
public class Sequence : MonoBehaviour
{
    public bool isStopped = true;
    public bool isPaused;
    public int currentEvent;
    private bool currentPlayed;

    public void Play()
    {
        if (isStopped)
        {
            isStopped = false;
            currentEvent = 0;
            currentPlayed = false;
            PosGuiLayers.BusySequenceCounter++;
        }
        isPaused = false;
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Stop()
    {
        if (isStopped)
        {
            return;
        }
        bool played = currentPlayed;
        Finish();
        if (played)
        {
            EventAt(currentEvent).Stop();
        }
    }

    void Update()
    {
        if (isStopped)
        {
            return;
        }
        if (currentPlayed)
        {
            EventAt(currentEvent).UpdateState();
        }
        while (!isStopped && !isPaused)
        {
            if (currentPlayed)
            {
                currentPlayed = false;
                EventAt(currentEvent++).Stop();
            }
            else if (currentEvent >= transform.childCount)
            {
                Finish();
            }
            else
            {
                currentPlayed = true;
                EventAt(currentEvent).Reload();
                EventAt(currentEvent).Play();
            }
        }
    }

    GameEvent EventAt(int index)
    {
        return transform.GetChild(index).GetComponent<GameEvent>();
    }

    void Finish()
    {
        isStopped = true;
        currentPlayed = false;
        if (PosGuiLayers.BusySequenceCounter > 0)
        {
            PosGuiLayers.BusySequenceCounter--;
        }
    }
}
