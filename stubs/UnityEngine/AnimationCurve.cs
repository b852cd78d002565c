// Stand-in for Unity's AnimationCurve and Keyframe: keys with slopes, evaluated as a cubic
// between neighbouring keys and clamped outside them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0, 0) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        private readonly List<Keyframe> list;

        public AnimationCurve(params Keyframe[] keys) { list = new List<Keyframe>(keys); }

        public Keyframe[] keys { get { return list.ToArray(); } }
        public int length { get { return list.Count; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        // The new key and its neighbours take the slope between their own neighbours, so a
        // straight stretch stays straight. A key already at that time is left and -1 returned.
        public int AddKey(float time, float value)
        {
            if (list.Exists(k => k.time == time)) return -1;
            int index = list.FindIndex(k => k.time > time);
            if (index < 0) index = list.Count;
            list.Insert(index, new Keyframe(time, value));
            for (int i = Math.Max(0, index - 1); i <= Math.Min(list.Count - 1, index + 1); i++)
            {
                Keyframe before = list[Math.Max(0, i - 1)], after = list[Math.Min(list.Count - 1, i + 1)], key = list[i];
                key.inTangent = key.outTangent = after.time > before.time ? (after.value - before.value) / (after.time - before.time) : 0;
                list[i] = key;
            }
            return index;
        }

        public float Evaluate(float time)
        {
            if (list.Count == 0) return 0;
            if (time <= list[0].time) return list[0].value;
            if (time >= list[list.Count - 1].time) return list[list.Count - 1].value;
            int next = list.FindIndex(k => k.time > time);
            Keyframe a = list[next - 1], b = list[next];
            float span = b.time - a.time, s = (time - a.time) / span, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * span * a.outTangent
                + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * span * b.inTangent;
        }
    }
}
