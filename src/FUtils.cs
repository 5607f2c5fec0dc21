using UnityEngine;

namespace ValdatixUtils.Common
{
    /// <summary>
    /// Small shared helpers.
    /// </summary>
    public static class FUtils
    {
        /// <summary>
        /// Clamps an angle in degrees into [min, max] going the short way round, so 350 against
        /// (-30, 30) gives -10 and 200 against (-30, 30) gives -30.
        /// </summary>
        public static float ClampAngle(float angle, float min, float max)
        {
            float mid = (min + max) * 0.5f;
            float delta = Mathf.DeltaAngle(mid, angle);
            return mid + Mathf.Clamp(delta, min - mid, max - mid);
        }

        public static T GetRandomFromList<T>(T[] list)
        {
            return list[Random.Range(0, list.Length)];
        }
    }
}
