// Stand-in for UnityEngine (engine not available here): joints that hold their bodies together and can break.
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
        Rigidbody body;
        Vector3 anchorPoint;
        public Rigidbody connectedBody { get { return body; } set { body = value; Join(); } }
        public Vector3 anchor { get { return anchorPoint; } set { anchorPoint = value; Join(); } }
        public Vector3 axis { get; set; } = Vector3.right;

        // Auto-configured, the connected anchor is the anchor's point in the connected body's space (in
        // the world without one), taken when the joint is joined or its anchor moves; turning it off
        // keeps the last value.
        Vector3 connected;
        bool autoConfigure = true;
        bool joined;
        public Vector3 connectedAnchor
        {
            get { if (!joined) Join(); return connected; }
            set { connected = value; joined = true; }
        }
        public bool autoConfigureConnectedAnchor
        {
            get { return autoConfigure; }
            set { autoConfigure = value; Join(); }
        }

        void Join()
        {
            if (autoConfigure)
            {
                connected = body != null ? body.transform.InverseTransformPoint(transform.TransformPoint(anchorPoint)) : transform.TransformPoint(anchorPoint);
                joined = true;
            }
        }

        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public bool enablePreprocessing { get; set; } = true;

        bool broken;

        // One pass: pulls the two anchor points together, shared by inverse mass (kinematic bodies and
        // the world do not move), and evens out the bodies' velocities along the pull.
        internal void Solve()
        {
            Rigidbody a = GetComponent<Rigidbody>(), b = body;
            if (broken || a == null || (!ReferenceEquals(b, null) && (b == null || !b.gameObject.activeInHierarchy)))
            {
                return;
            }
            float wa = a.InverseMass, wb = b != null ? b.InverseMass : 0f;
            Vector3 d = (b != null ? b.transform.TransformPoint(connectedAnchor) : connectedAnchor) - transform.TransformPoint(anchorPoint);
            if (wa + wb <= 0f || d.sqrMagnitude < 1e-12f)
            {
                return;
            }
            Vector3 n = d.normalized;
            float s = Vector3.Dot((b != null ? b.velocity : Vector3.zero) - a.velocity, n) / (wa + wb);
            a.Shift(d * (wa / (wa + wb)), n * (s * wa));
            if (b != null)
            {
                b.Shift(d * (-wb / (wa + wb)), n * (-s * wb));
            }
        }

        // No solving of forces: the force a joint carries is estimated from the outside forces (and collision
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
        public JointLimits limits { get; set; }
        public JointSpring spring { get; set; }
    }
}
