// Stand-in for UnityEngine (engine not available here): keyframed float curve.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Keyframe, this has no weights, weighted mode or tangent mode, so every
    /// segment is evaluated as unweighted Hermite.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] k;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])k.Clone(); }
            set
            {
                k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
            }
        }

        public int length { get { return k.Length; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }

        // Clamped outside the keys; cubic Hermite between keys (linear keys have slope tangents,
        // an infinite tangent holds the left key's value).
        public float Evaluate(float time)
        {
            if (k.Length == 0)
            {
                return 0f;
            }
            // This curve has no preWrapMode or postWrapMode, so times outside the keys always
            // clamp, whereas Unity can also loop or ping-pong them.
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            int last = k.Length - 1;
            if (time >= k[last].time)
            {
                return k[last].value;
            }
            int i = 0;
            while (k[i + 1].time < time)
            {
                i++;
            }
            Keyframe a = k[i];
            Keyframe b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
