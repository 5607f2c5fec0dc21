/*
 * Holds a rod kinematic until it is grabbed or, optionally, touched by the player, then lets it
 * move under physics. Start stores the rod's starting transform, and an in-game restart restores
 * that transform and the initial kinematic setting.
 */
using ValdatixUtils.Common;
using UnityEngine;

public class Grab : MonoBehaviour, IGrabListener
{
    public Rigidbody rodRb;
    public Collider rodCollider;
    public bool waitForGrab = true;
    public bool waitForPlayerTouch = true;
    public TransformState grabRodState;
    public bool resetToStart = true;
    private void Awake()
    {
        // The restart listener is added in Awake, while grabRodState is only captured later in
        // Start.
        SinglentonMonoBehaviour<EventManager>.instance.AddListener<OnInGameRestartEvent>(OnLevelRestart);
    }

    public void OnLevelRestart(OnInGameRestartEvent e)
    {
        Debug.Log("e " + e.initialStageController.name);
        if (resetToStart)
        {
            rodRb.isKinematic = waitForGrab;
            grabRodState.Apply(rodRb.transform);
        }
    }

    public void OnPlayerTouch()
    {
        if (waitForPlayerTouch)
        {
            rodRb.isKinematic = false;
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        grabRodState = new TransformState(rodRb.transform);
        rodRb.isKinematic = waitForGrab;
    }

    public void OnGrab(GrabLimb grabLimb, Rigidbody connectionRb)
    {
        // Grabbing always frees the rod, whatever waitForGrab is set to.
        rodRb.isKinematic = false;
    }

    public void OnUngrab(GrabLimb grabLimb)
    {
    }
}
