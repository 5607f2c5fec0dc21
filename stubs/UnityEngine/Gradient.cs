// Stand-in for UnityEngine (engine not available here): color gradient over color and alpha keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are plain fields, so editing an element changes this gradient; Unity's colorKeys
        /// and alphaKeys return copies that must be reassigned.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        // Linear blend between the keys around t; clamped to the first and last key.
        public Color Evaluate(float t)
        {
            Color c = Color.white;
            int n = colorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n - 1 && colorKeys[i + 1].time < t)
                {
                    i++;
                }
                GradientColorKey a = colorKeys[i];
                GradientColorKey b = colorKeys[Math.Min(i + 1, n - 1)];
                c = b.time > a.time ? Color.Lerp(a.color, b.color, (t - a.time) / (b.time - a.time)) : (t <= a.time ? a.color : b.color);
            }
            int m = alphaKeys.Length;
            float alpha = 1f;
            if (m > 0)
            {
                int i = 0;
                while (i < m - 1 && alphaKeys[i + 1].time < t)
                {
                    i++;
                }
                GradientAlphaKey a = alphaKeys[i];
                GradientAlphaKey b = alphaKeys[Math.Min(i + 1, m - 1)];
                alpha = b.time > a.time ? Mathf.Lerp(a.alpha, b.alpha, (t - a.time) / (b.time - a.time)) : (t <= a.time ? a.alpha : b.alpha);
            }
            c.a = alpha;
            return c;
        }
    }
}
