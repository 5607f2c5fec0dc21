// Stand-in for UnityEngine (engine not available here): rigid bodies moved by velocity, gravity and forces.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    /// <summary>
    /// Unlike Unity, this enum has no combined FreezePosition, FreezeRotation or FreezeAll members,
    /// so those cases need the single flags joined.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        // Made kinematic, a body stops, as PhysX puts it to sleep: made dynamic again, it starts at rest.
        public bool isKinematic
        {
            get { return kinematic; }
            set { if (value && !kinematic) velocity = angularVelocity = Vector3.zero; kinematic = value; }
        }
        bool kinematic;
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        /// <summary>
        /// Setting this moves the transform at once in this stub, unlike Unity, where the transform
        /// follows only after the next physics step.
        /// </summary>
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        // Velocity changes of the Force and Acceleration mode forces and torques, applied in the next step.
        Vector3 pendingVelocity, pendingAngular;

        // Outside force and torque received during the current step (for joint breaking).
        internal Vector3 appliedForce;
        internal Vector3 appliedTorque;

        /// <summary>
        /// The body jumps to the target at once here, unlike Unity, which moves it during the next
        /// physics step and interpolates a kinematic body.
        /// </summary>
        public void MovePosition(Vector3 p)
        {
            transform.position = p;
        }

        static float Step { get { return Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : 0.02f; } }

        // Velocity change for a force in the given mode, and the force it stands for.
        Vector3 Change(Vector3 f, ForceMode mode, float m, out Vector3 asForce)
        {
            float dt = Step;
            switch (mode)
            {
                case ForceMode.Impulse:
                    asForce = f / dt;
                    return f / m;
                case ForceMode.VelocityChange:
                    asForce = f * m / dt;
                    return f;
                case ForceMode.Acceleration:
                    asForce = f * m;
                    return f * dt;
                default:
                    asForce = f;
                    return f * (dt / m);
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            Vector3 f, dv = Change(force, mode, Math.Max(mass, 1e-6f), out f);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) pendingVelocity += dv;
            else velocity += dv;
            appliedForce += f;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            Vector3 t, dw = Change(torque, mode, Inertia(), out t);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) pendingAngular += dw;
            else angularVelocity += dw;
            appliedTorque += t;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = transform.position - from;
            float dist = (transform.position - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
            {
                return;
            }
            float k = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up) * (explosionForce * k), mode);
        }

        // Scalar moment of inertia from the collider's size (a box about its center).
        float Inertia()
        {
            Collider c = GetComponentInChildren<Collider>();
            float m = Math.Max(mass, 1e-6f);
            if (c == null)
            {
                return m;
            }
            Vector3 e = c.bounds.extents;
            return Math.Max(m * (e.x * e.x + e.y * e.y) / 3f, 1e-4f);
        }

        internal float InverseMass { get { return isKinematic ? 0f : 1f / Math.Max(mass, 1e-6f); } }

        // A joint's correction: a move and a velocity change, on the axes that are not frozen.
        internal void Shift(Vector3 move, Vector3 dv)
        {
            RigidbodyConstraints k = constraints;
            Vector3 free = new Vector3((k & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : 1f,
                (k & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : 1f, (k & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : 1f);
            transform.position += Vector3.Scale(move, free);
            velocity += Vector3.Scale(dv, free);
        }

        internal void Integrate(float dt)
        {
            Vector3 v = velocity + pendingVelocity, w = angularVelocity + pendingAngular;
            pendingVelocity = pendingAngular = Vector3.zero;
            if (isKinematic)
            {
                return;
            }
            if (useGravity)
            {
                v += Physics.gravity * dt;
            }
            v *= Math.Max(0f, 1f - drag * dt);
            w *= Math.Max(0f, 1f - angularDrag * dt);
            if (w.magnitude > maxAngularVelocity)
            {
                w = w.normalized * maxAngularVelocity;
            }
            RigidbodyConstraints k = constraints;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            velocity = v;
            angularVelocity = w;
            transform.position += v * dt;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(angle, w.normalized) * transform.rotation;
            }
        }
    }
}
