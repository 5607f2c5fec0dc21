using UnityEngine;

/// <summary>
/// A template for a hinge made at runtime; a struct, so "s = template; s.x = ..." edits a copy.
/// </summary>
[System.Serializable]
public struct HingeJointSettings
{
    public Rigidbody connectedBody;
    public Vector3 anchor;
    public Vector3 axis;
    public bool autoConfigureConnectedAnchor;
    public bool enablePreprocessing;
    public float breakForce;
    public float breakTorque;
}

public static class HingeJointUtils
{
    public static HingeJoint GetJoint(Rigidbody body, HingeJointSettings s)
    {
        HingeJoint h = body.gameObject.AddComponent<HingeJoint>();
        h.axis = s.axis;
        h.anchor = s.anchor;
        h.autoConfigureConnectedAnchor = s.autoConfigureConnectedAnchor;
        h.enablePreprocessing = s.enablePreprocessing;
        h.breakForce = s.breakForce;
        h.breakTorque = s.breakTorque;
        h.connectedBody = s.connectedBody;
        return h;
    }
}
