using UnityEngine;

/// <summary>
/// The GUI state that the locomotion scripts consult: whether the game is busy or paused, the
/// flags that game scripts set to keep the player from walking or teleporting, and the clicks.
/// </summary>
public static class PosGuiLayers
{
    public static int BusySequenceCounter;
    public static int GUIOffCounter;
    public static bool NoWalking;
    public static bool NoTeleporting;
    public static bool CharacterPathClick;
    public static bool Paused;
    public static float doubleClickTime = 0.3f;
    private static int clickCount;
    private static float lastClickTime = float.NegativeInfinity;

    public static bool IsBusy
    {
        get { return BusySequenceCounter > 0 || GUIOffCounter > 0; }
    }

    public static bool IsPaused()
    {
        return Paused;
    }

    public static GameObject FindPlayer()
    {
        return GameObject.FindGameObjectWithTag("Player");
    }

    public static void ResetBusySequenceCounter()
    {
        BusySequenceCounter = 0;
    }

    public static void ResetGUIOffCounter()
    {
        GUIOffCounter = 0;
    }

    // A press within doubleClickTime of the one before counts as a double click.
    public static void CountClick()
    {
        clickCount = Time.time - lastClickTime <= doubleClickTime ? 2 : 1;
        lastClickTime = Time.time;
    }

    public static int GetClickCount()
    {
        return clickCount;
    }
}
