/*
 * Serializable group of idle animation names, clips, and current clip index.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IdleManagerIdleGroup
{
 public List < string > idleNames;
 public List<AnimationClip> clipsToLoad;
 public int currentClip = 0;
}
