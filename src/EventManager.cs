/*
 * Keeps listeners in lists keyed by event type. Each handler is wrapped so that invoke casts the
 * GameEvent back to the handler's own type. TriggerEvent picks the list by the type
 * e.GetEventType() reports and walks a snapshot of it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Scene-wide event bus: listeners per event type, once-listeners removed after their first call.
/// </summary>
public class EventManager : SinglentonMonoBehaviour<EventManager>
{
    class Listener
    {
        /// <summary>
        /// The original delegate is kept so that Find can match it when the same handler is added
        /// or removed.
        /// </summary>
        public Delegate handler;
        public Action<GameEvent> invoke;
        public bool once;
    }

    private Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();

    public void AddListener<T>(Action<T> handler) where T : GameEvent
    {
        Add(handler, false);
    }

    public void AddListenerOnce<T>(Action<T> handler) where T : GameEvent
    {
        Add(handler, true);
    }

    void Add<T>(Action<T> handler, bool once) where T : GameEvent
    {
        List<Listener> list;
        if (!listeners.TryGetValue(typeof(T), out list))
        {
            list = new List<Listener>();
            listeners[typeof(T)] = list;
        }
        // Adding the same delegate again does nothing, so the first call's once flag stays.
        if (Find(list, handler) != null)
        {
            return;
        }
        list.Add(new Listener { handler = handler, invoke = e => handler((T)e), once = once });
    }

    public void RemoveListener<T>(Action<T> handler) where T : GameEvent
    {
        List<Listener> list;
        if (listeners.TryGetValue(typeof(T), out list))
        {
            // If the handler is not found, Remove(null) finds nothing and the list is unchanged.
            list.Remove(Find(list, handler));
        }
    }

    static Listener Find(List<Listener> list, Delegate handler)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Delegate equality compares method and target, so the same method group passed again
            // is found.
            if (list[i].handler.Equals(handler))
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Listeners added while dispatching wait for the next event; removed ones are skipped.
    /// </summary>
    public void TriggerEvent(GameEvent e)
    {
        List<Listener> list;
        if (!listeners.TryGetValue(e.GetEventType(), out list))
        {
            return;
        }
        Listener[] current = list.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            // A listener removed by an earlier handler in this dispatch is skipped.
            if (!list.Contains(current[i]))
            {
                continue;
            }
            if (current[i].once)
            {
                // A once-listener is removed before it runs, so raising the same event from inside
                // it does not call it again.
                list.Remove(current[i]);
            }
            current[i].invoke(e);
        }
    }
}
