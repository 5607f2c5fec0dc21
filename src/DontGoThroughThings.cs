using UnityEngine;

/// <summary>
/// Anti-tunnelling for a fast body: when the body moved further than its own size in one physics
/// step, a ray along that move finds what it passed through and puts the body back against it.
/// </summary>
public class DontGoThroughThings : MonoBehaviour
{
    public LayerMask layerMask = -1;
    public float skinWidth = 0.1f;

    Rigidbody rb;
    Vector3 previousPosition;
    float minimumExtent;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        Collider col = GetComponent<Collider>();
        if (col != null)
        {
            Vector3 e = col.bounds.extents;
            minimumExtent = Mathf.Min(e.x, e.y);
        }
        previousPosition = rb.position;
    }

    void FixedUpdate()
    {
        Vector3 move = rb.position - previousPosition;
        float distance = move.magnitude;
        if (!rb.isKinematic && distance > minimumExtent)
        {
            RaycastHit hit;
            if (Physics.Raycast(previousPosition, move / distance, out hit, distance, layerMask, QueryTriggerInteraction.Ignore)
                && hit.collider.transform.root != transform.root)
            {
                rb.position = hit.point - (move / distance) * (minimumExtent * (1f - skinWidth));
            }
        }
        previousPosition = rb.position;
    }

    /// <summary>
    /// Forgets the last position, so a teleport (pose alignment) is not taken for a tunnel.
    /// </summary>
    public void ResetDontGoThroughThings()
    {
        if (rb == null) rb = GetComponent<Rigidbody>();
        previousPosition = rb.position;
    }
}
