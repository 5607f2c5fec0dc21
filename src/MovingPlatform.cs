/*
 * Moves a rigidbody platform through a list of waypoints, either looping or back and forth, with
 * easing and a pause at each waypoint. Start converts the local waypoints to world positions.
 * After beforeStartDelay, Update moves the body each frame by the offset that
 * CalculatePlatformMovement returns.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    public Vector3[] localWaypoints;
    Vector3[] globalWaypoints;
    public float speed;
    public bool cyclic;
    public float waitTime;
    public float beforeStartDelay;
    [Range(0, 2)]
    public float easeAmount;

    int fromWaypointIndex;
    float percentBetweenWaypoints;
    float nextMoveTime;
    float beforeStartTime;

    public Rigidbody rb;
    void Start()
    {
        beforeStartTime = Time.time;
        globalWaypoints = new Vector3[localWaypoints.Length];
        for (int i = 0; i < localWaypoints.Length; i++)
        {
            // Waypoints are relative to the start position and fixed from then on.
            globalWaypoints[i] = localWaypoints[i] + transform.position;
        }
    }

    void Update()
    {
        if (Time.time > beforeStartTime + beforeStartDelay)
        {
            Vector3 velocity = CalculatePlatformMovement();
            rb.MovePosition(rb.position + velocity);
        }
    }

    float Ease(float x)
    {
        // Ease maps 0..1 onto an S-curve: easeAmount 0 is linear, and with 1, x = 0.25 gives
        // 0.0625 / (0.0625 + 0.5625) = 0.1.
        float a = easeAmount + 1;
        return Mathf.Pow(x, a) / (Mathf.Pow(x, a) + Mathf.Pow(1 - x, a));
    }

    Vector3 CalculatePlatformMovement()
    {
        if (Time.time < nextMoveTime)
        {
            return Vector3.zero;
        }

        // A cyclic index past the end wraps here, so the last waypoint leads back to the first.
        fromWaypointIndex %= globalWaypoints.Length;
        int toWaypointIndex = (fromWaypointIndex + 1) % globalWaypoints.Length;
        float distanceBetweenWaypoints = Vector3.Distance(globalWaypoints[fromWaypointIndex], globalWaypoints[toWaypointIndex]);
        // Progress grows at speed divided by segment length: speed 2 over 10 units adds 0.2 per
        // second.
        percentBetweenWaypoints += Time.deltaTime * speed / distanceBetweenWaypoints;
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints);
        float easedPercentBetweenWaypoints = Ease(percentBetweenWaypoints);

        Vector3 newPos = Vector3.Lerp(globalWaypoints[fromWaypointIndex], globalWaypoints[toWaypointIndex], easedPercentBetweenWaypoints);

        if (percentBetweenWaypoints >= 1)
        {
            percentBetweenWaypoints = 0;
            fromWaypointIndex++;

            if (!cyclic)
            {
                // A non-cyclic run reverses the waypoint array on reaching the end, so the
                // platform retraces its path from index 0.
                if (fromWaypointIndex >= globalWaypoints.Length - 1)
                {
                    fromWaypointIndex = 0;
                    System.Array.Reverse(globalWaypoints);
                }
            }
            nextMoveTime = Time.time + waitTime;
        }

        // The result is an offset from the current position, which Update adds to rb.position.
        return newPos - transform.position;
    }
    void OnDrawGizmos()
    {
        if (localWaypoints != null)
        {
            Gizmos.color = Color.red;
            float size = .3f;

            for (int i = 0; i < localWaypoints.Length; i++)
            {
                // In play mode the world array is drawn, which may be reversed but holds the same
                // positions.
                Vector3 globalWaypointPos = (Application.isPlaying) ? globalWaypoints[i] : localWaypoints[i] + transform.position;
                Gizmos.DrawLine(globalWaypointPos - Vector3.up * size, globalWaypointPos + Vector3.up * size);
                Gizmos.DrawLine(globalWaypointPos - Vector3.left * size, globalWaypointPos + Vector3.left * size);
            }
        }
    }
}
