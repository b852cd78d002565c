using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Wipes the screen out and back in around a jump: the callback runs once while it is covered.
/// fadeAmount is how covered the screen is, 0 to 1; the GUI draws it.
/// </summary>
public class ScreenWipeTeleportFade : MonoBehaviour
{
    public float fadeTime = 0.25f;
    public float fadeAmount;

    public void DoFade(Action whileCovered)
    {
        StartCoroutine(Fade(whileCovered));
    }

    IEnumerator Fade(Action whileCovered)
    {
        for (fadeAmount = 0; fadeAmount < 1; fadeAmount += Time.deltaTime / fadeTime)
        {
            yield return null;
        }
        fadeAmount = 1;
        whileCovered();
        for (; fadeAmount > 0; fadeAmount -= Time.deltaTime / fadeTime)
        {
            yield return null;
        }
        fadeAmount = 0;
    }
}
