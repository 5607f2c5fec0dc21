/*
 * Each LateUpdate moves the camera toward a tracked limb's x and y with smoothing in unscaled
 * time, while z eases toward a separately set value. TempFollow starts a timed blend toward
 * another transform and orthographic size; GetTempWeight turns the elapsed time into a weight from
 * 0 to 1, which LateUpdate applies and StopTempFollow uses to jump into the ease-out. Awake stores
 * the static instance, the starting z and the default size.
 */
using UnityEngine;

/// <summary>
/// Times are seconds of unscaled time, run in order: delay, ease in, hold, ease out.
/// </summary>
public class TempFollowSettings
{
    public Transform target;
    public Vector3 offset;
    public float delayBeforeFollow;
    public float followTime;
    public float inTransitionTime;
    public float outTransitionTime;
    public float targetCamSize;
    public bool useTimeDelta;
}

/// <summary>
/// The level camera: follows a named limb of a stickman rig, can zoom out on z, and can follow
/// another target for a while (TempFollow) before coming back.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public static CameraFollow instance;

    public Camera cam;
    public Vector2 offset;
    public float followSpeed = 6f;
    public float zSpeed = 2f;

    private Transform target;
    private float zTarget;
    private float defaultCamSize;
    private TempFollowSettings tempSettings;
    private float tempTime;

    void Awake()
    {
        instance = this;
        zTarget = transform.position.z;
        if (cam != null)
        {
            // The zoom blends from this captured size, and with no temporary follow the size is
            // reset to it every frame.
            defaultCamSize = cam.orthographicSize;
        }
    }

    public void TrackSLimbsHolder(ISLimbsHolder holder, bool instant = false, string limbName = "spine0")
    {
        target = ((Component)SUtils.GetLimb(holder, limbName)).transform;
    }

    public void SetZTargetValue(float z)
    {
        zTarget = z;
    }

    public void TempFollow(TempFollowSettings settings)
    {
        tempSettings = settings;
        // Replaces any running temporary follow and restarts its clock.
        tempTime = 0f;
    }

    /// <summary>
    /// Skips to the way back, starting from the current blend.
    /// </summary>
    public void StopTempFollow()
    {
        if (tempSettings != null)
        {
            float weight = GetTempWeight();
            // Out-phase weight is 1 - t/out, so this offset keeps the current weight: weight 0.4
            // with out 0.5 gives an offset of 0.3, and 1 - 0.3/0.5 = 0.4.
            tempTime = tempSettings.delayBeforeFollow + tempSettings.inTransitionTime + tempSettings.followTime + (1f - weight) * tempSettings.outTransitionTime;
        }
    }

    /// <summary>
    /// 0 = main target, 1 = temporary target: delay, ease in, hold, ease out.
    /// </summary>
    float GetTempWeight()
    {
        TempFollowSettings s = tempSettings;
        // With delay 0, in 0.2, hold 0.5 and out 0.5, time 0.1 gives 0.5, time 0.5 gives 1, and
        // time 0.9 gives 1 - 0.2/0.5 = 0.6.
        float t = tempTime - s.delayBeforeFollow;
        if (t <= 0f)
        {
            return 0f;
        }
        if (t < s.inTransitionTime)
        {
            // A zero ease-in never reaches this division, because t < 0 fails and the hold starts
            // at once.
            return t / s.inTransitionTime;
        }
        t -= s.inTransitionTime;
        if (t <= s.followTime)
        {
            return 1f;
        }
        t -= s.followTime;
        return s.outTransitionTime > 0f ? Mathf.Clamp01(1f - t / s.outTransitionTime) : 0f;
    }

    void LateUpdate()
    {
        // Unscaled time keeps the camera at full speed during slow motion.
        float dt = Time.unscaledDeltaTime;
        Vector3 goal = transform.position;
        if (target != null)
        {
            goal = new Vector3(target.position.x + offset.x, target.position.y + offset.y, goal.z);
        }

        float camSize = defaultCamSize;
        if (tempSettings != null)
        {
            tempTime += dt;
            float weight = GetTempWeight();
            if (tempSettings.target != null)
            {
                Vector3 tempGoal = tempSettings.target.position + tempSettings.offset;
                goal.x = Mathf.Lerp(goal.x, tempGoal.x, weight);
                goal.y = Mathf.Lerp(goal.y, tempGoal.y, weight);
            }
            camSize = Mathf.Lerp(defaultCamSize, tempSettings.targetCamSize, weight);
            // The blend is cleared only after this frame has used its last weight.
            if (tempTime >= tempSettings.delayBeforeFollow + tempSettings.inTransitionTime + tempSettings.followTime + tempSettings.outTransitionTime)
            {
                tempSettings = null;
            }
        }

        // Each frame closes the fraction k of the gap; followSpeed 6 at 60 fps moves the camera
        // about 0.1 of the way.
        float k = Mathf.Clamp01(followSpeed * dt);
        Vector3 p = transform.position;
        p.x = Mathf.Lerp(p.x, goal.x, k);
        p.y = Mathf.Lerp(p.y, goal.y, k);
        p.z = Mathf.Lerp(p.z, zTarget, zSpeed * dt);
        transform.position = p;

        if (cam != null)
        {
            // The size is written every frame, so a size set elsewhere does not last.
            cam.orthographicSize = camSize;
        }
    }
}
