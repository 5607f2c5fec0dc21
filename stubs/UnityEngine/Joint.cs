// Stand-in for UnityEngine (engine not available here): joints that keep their settings and can break.
using System;

namespace UnityEngine
{
    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;

        // Auto-configured, the connected anchor is the anchor's point in the connected body's space;
        // turning that off keeps the last value.
        Vector3 connected;
        bool autoConfigure = true;
        public Vector3 connectedAnchor
        {
            get { return autoConfigure && connectedBody != null ? connectedBody.transform.InverseTransformPoint(transform.TransformPoint(anchor)) : connected; }
            set { connected = value; }
        }
        public bool autoConfigureConnectedAnchor
        {
            get { return autoConfigure; }
            set { connected = connectedAnchor; autoConfigure = value; }
        }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public bool enableCollision { get; set; }
        public bool enablePreprocessing { get; set; } = true;

        bool broken;

        // No solving: the force a joint carries is estimated from the outside forces (and collision
        // impulses) its two bodies received this step; past breakForce/breakTorque it breaks.
        internal void CheckBreak(float step)
        {
            Rigidbody a = GetComponent<Rigidbody>();
            if (broken || a == null || (float.IsPositiveInfinity(breakForce) && float.IsPositiveInfinity(breakTorque)))
            {
                return;
            }
            Rigidbody b = connectedBody;
            Vector3 f = a.appliedForce, t = a.appliedTorque;
            if (b != null && !b.isKinematic && !a.isKinematic)
            {
                float ma = a.mass, mb = b.mass;
                f = (f * mb - b.appliedForce * ma) / (ma + mb);
                t = (t * mb - b.appliedTorque * ma) / (ma + mb);
            }
            else if (a.isKinematic && b != null)
            {
                f = b.appliedForce;
                t = b.appliedTorque;
            }
            if (f.magnitude > breakForce || t.magnitude > breakTorque)
            {
                broken = true;
                gameObject.SendMessage("OnJointBreak", f.magnitude, SendMessageOptions.DontRequireReceiver);
                Destroy(this);
            }
        }
    }

    public class FixedJoint : Joint
    {
    }

    public class HingeJoint : Joint
    {
        public bool useLimits { get; set; }
        public JointLimits limits { get; set; }
        public bool useSpring { get; set; }
        public JointSpring spring { get; set; }
    }
}
