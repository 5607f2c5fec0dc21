/*
 * Runs inspector-configured UnityEvents when colliders on triggerMask enter, stay in or leave a
 * trigger. Each trigger callback passes its MapEventTrigger to HandleTriggerEventInteraction,
 * which fires it if ready or, for repeatable triggers, once its cooldown has passed. InvokeEvent
 * then runs the action and marks the trigger used. A delayed action sets the shared
 * isInvokingSomeEvent flag, which blocks all three triggers until it finishes, and OnLevelRestart
 * makes all three ready again.
 */
using UnityEngine;
using UnityEngine.Events;

public class MapEvent : MonoBehaviour, ILevelRestartable
{
    public LayerMask triggerMask;

    [Header("Enter")]
    public MapEventTrigger triggerEnterEvent;
    [Header("Stay")]
    public MapEventTrigger triggerStayEvent;
    [Header("Exit")]
    public MapEventTrigger triggerExitEvent;

    public Collider triggerCollider;
    /// <summary>
    /// True while a delayed action is pending; trigger callbacks are ignored until it clears.
    /// </summary>
    bool isInvokingSomeEvent;

    [System.Serializable]
    public class MapEventTrigger
    {
        public TriggerType triggerType;
        public EventRepeatType repeatType;
        /// <summary>
        /// Only ready_to_use fires outright; a trigger left at none never fires until a level
        /// restart sets it ready.
        /// </summary>
        public EventState currentEventState;
        /// <summary>
        /// Cooldown in seconds between repeated uses of a multiple trigger.
        /// </summary>
        public float useDelay;
        public MapEvent.MapEventAction triggerEvent;
        [HideInInspector]
        public float lastUseTime;

    }

    [System.Serializable]
    public class MapEventAction
    {
        public float invokeDelay;
        public UnityEvent actionEvent;
        private MapEvent mapEvent;

        public void InvokeAction(MapEvent _mapEvent)
        {
            // The owning MapEvent is kept so the delayed callback can clear its busy flag.
            mapEvent = _mapEvent;
            // A zero delay invokes at once and never sets the busy flag.
            if (invokeDelay == 0f)
            {
                if (actionEvent != null)
                {
                    actionEvent.Invoke();
                }
            }
            else
            {
                mapEvent.isInvokingSomeEvent = true;
                CoroutineManager.instance.RunAction(() =>
                {
                    if (actionEvent != null)
                    {
                        actionEvent.Invoke();
                    }
                    mapEvent.isInvokingSomeEvent = false;
                }, invokeDelay);
            }
        }
    }

    public enum TriggerType
    {
        enter,
        stay,
        exit
    }

    public enum EventRepeatType
    {
        none,
        once,
        multiple
    }

    public enum EventState
    {
        none,
        ready_to_use,
        used
    }
    public void OnLevelRestart()
    {
        triggerEnterEvent.currentEventState = EventState.ready_to_use;
        triggerStayEvent.currentEventState = EventState.ready_to_use;
        triggerExitEvent.currentEventState = EventState.ready_to_use;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (triggerEnterEvent != null && triggerEnterEvent.triggerEvent != null && isInvokingSomeEvent == false)
        {
            HandleTriggerEventInteraction(collider, triggerEnterEvent);
        }
    }

    
    void OnTriggerStay(Collider collider)
    {
        if (triggerStayEvent != null && triggerStayEvent.triggerEvent != null && isInvokingSomeEvent == false)
        {
            HandleTriggerEventInteraction(collider, triggerStayEvent);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (triggerExitEvent != null && triggerExitEvent.triggerEvent != null && isInvokingSomeEvent == false)
        {
            HandleTriggerEventInteraction(collider, triggerExitEvent);
        }
    }

    private void HandleTriggerEventInteraction(Collider collider, MapEventTrigger eventTrigger)
    {
        // Passes only when the collider's layer bit is set in triggerMask.
        if (triggerMask.value == (triggerMask.value | (1 << collider.gameObject.layer)))
        {
            if (eventTrigger.currentEventState == EventState.ready_to_use)
            {
                InvokeEvent(eventTrigger);
            }
            else if (eventTrigger.currentEventState == EventState.used)
            {
                // A once or none trigger stays spent after use. A multiple trigger fires again
                // after useDelay: with 2 and a last use at 5, the next use comes after 7.
                if (eventTrigger.repeatType == EventRepeatType.multiple)
                {
                    if (Time.time > eventTrigger.lastUseTime + eventTrigger.useDelay)
                    {
                        InvokeEvent(eventTrigger);
                    }
                }
            }
        }
    }

    public void InvokeEvent(MapEventTrigger eventTrigger)
    {
        if (triggerEnterEvent != null)
        {
            eventTrigger.triggerEvent.InvokeAction(this);
        }
        // lastUseTime and the used state are set at once, even when the action itself is delayed.
        eventTrigger.lastUseTime = Time.time;
        eventTrigger.currentEventState = EventState.used;
    }
    void OnDrawGizmos()
    {
        BoxCollider bCollider = triggerCollider.GetComponent<BoxCollider>();
        if (bCollider != null)
        {
            Gizmos.color = Color.green;
            var t = triggerCollider.transform;
            // Extents are divided by lossyScale to get local half-sizes, then drawn as a rectangle
            // in the collider's local X-Y plane; depth is ignored.
            var ext = new Vector3(bCollider.bounds.extents.x / t.lossyScale.x, bCollider.bounds.extents.y / t.lossyScale.y, 0);
            Gizmos.DrawLine(t.TransformPoint(new Vector3(-ext.x, -ext.y, 0)), t.TransformPoint(new Vector3(-ext.x, ext.y, 0)));
            Gizmos.DrawLine(t.TransformPoint(new Vector3(-ext.x, ext.y, 0)), t.TransformPoint(new Vector3(ext.x, ext.y, 0)));
            Gizmos.DrawLine(t.TransformPoint(new Vector3(ext.x, ext.y, 0)), t.TransformPoint(new Vector3(ext.x, -ext.y, 0)));
            Gizmos.DrawLine(t.TransformPoint(new Vector3(ext.x, -ext.y, 0)), t.TransformPoint(new Vector3(-ext.x, -ext.y, 0)));
        }
    }
}
