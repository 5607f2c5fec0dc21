/*
 * Serializable snapshot of a transform's local position, scale and rotation, taken in the
 * constructor and written back onto any target by Apply. A null source leaves the default zero
 * values in place.
 */
using UnityEngine;

[System.Serializable]
public class TransformInfo
{
    public Vector3 localPosition;
    public Vector3 localScale;
    public Quaternion localRotation;

    public TransformInfo(Transform copy)
    {
        if(copy != null)
        {
            localPosition = copy.localPosition;
            localScale = copy.localScale;
            localRotation = copy.localRotation;
        }
    }

    public void Apply(Transform target)
    {
        target.localPosition = localPosition;
        target.localScale = localScale;
        target.localRotation = localRotation;
    }
}
