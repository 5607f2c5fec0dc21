/*
 * Receives pointer events from Unity's EventSystem, keeps a simple hover and press state, and
 * forwards each event to listeners registered per event kind. AddEvent subscribes a delegate to
 * one of five multicast fields and records its kind in a dictionary, so RemoveEvent needs only the
 * delegate to find the field to unsubscribe it from. Each handler updates the state fields first
 * and then invokes its delegate, so listeners already see the new state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomButton : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// Multicast delegates that are null until something subscribes; each handler checks for null
    /// before invoking.
    /// </summary>
    protected PointerEventAction OnPointerClickEvent;
    protected PointerEventAction OnPointerDownEvent;
    protected PointerEventAction OnPointerEnterEvent;
    protected PointerEventAction OnPointerExitEvent;
    protected PointerEventAction OnPointerUpEvent;

    /// <summary>
    /// Visual state: once pressed, it stays pressed while the pointer leaves and re-enters, until
    /// release.
    /// </summary>
    public CustomButtonState customButtonState;
    /// <summary>
    /// Tracks only whether the pointer is held down; Enter and Exit consult it so that dragging off
    /// a held button does not reset customButtonState.
    /// </summary>
    public CustomButtonPressureState customButtonPressureState;

    /// <summary>
    /// Maps each subscribed delegate to the event kind it was added under, so removal needs no kind
    /// argument.
    /// </summary>
    private Dictionary<PointerEventAction, CustomButtonEventType> cachedEventActions = new Dictionary<PointerEventAction, CustomButtonEventType>();

    public enum CustomButtonEventType
    {
        click,
        pointer_down,
        pointer_enter,
        pointer_exit,
        pointer_up,
    }

    public enum CustomButtonState
    {
        none,
        hovered,
        pressed,
    }

    public enum CustomButtonPressureState
    {
        released,
        pressed,
    }

    public void RemoveEvent(PointerEventAction pointerEventAction)
    {
        // A delegate that was never added, or was already removed, is ignored.
        if (cachedEventActions.ContainsKey(pointerEventAction))
        {
            switch (cachedEventActions[pointerEventAction])
            {
                case CustomButtonEventType.click:
                    OnPointerClickEvent -= pointerEventAction;
                    break;
                case CustomButtonEventType.pointer_down:
                    OnPointerDownEvent -= pointerEventAction;
                    break;
                case CustomButtonEventType.pointer_enter:
                    OnPointerEnterEvent -= pointerEventAction;
                    break;
                case CustomButtonEventType.pointer_exit:
                    OnPointerExitEvent -= pointerEventAction;
                    break;
                case CustomButtonEventType.pointer_up:
                    OnPointerUpEvent -= pointerEventAction;
                    break;
            }

            // Dropping the entry lets the same delegate be added again later without an error.
            cachedEventActions.Remove(pointerEventAction);
        }
    }

    public void AddEvent(CustomButtonEventType eventType, PointerEventAction pointerEventAction)
    {
        switch (eventType)
        {
            case CustomButtonEventType.click:
                OnPointerClickEvent += pointerEventAction;
                break;
            case CustomButtonEventType.pointer_down:
                OnPointerDownEvent += pointerEventAction;
                break;
            case CustomButtonEventType.pointer_enter:
                OnPointerEnterEvent += pointerEventAction;
                break;
            case CustomButtonEventType.pointer_exit:
                OnPointerExitEvent += pointerEventAction;
                break;
            case CustomButtonEventType.pointer_up:
                OnPointerUpEvent += pointerEventAction;
                break;
        }

        // A delegate that is already recorded keeps its first entry, and an error is logged.
        if (!cachedEventActions.ContainsKey(pointerEventAction))
            cachedEventActions.Add(pointerEventAction, eventType);
        else
            Debug.LogError("Same event action added!");
    }

    protected virtual void Update()
    {

    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (OnPointerClickEvent != null) OnPointerClickEvent(eventData);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Both fields change before listeners run, so a pointer-down listener reads pressed.
        customButtonPressureState = CustomButtonPressureState.pressed;
        customButtonState = CustomButtonState.pressed;

        if (OnPointerDownEvent != null) OnPointerDownEvent(eventData);
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // While the pointer is held, entering keeps pressed instead of switching to hovered.
        if (customButtonPressureState != CustomButtonPressureState.pressed)
            customButtonState = CustomButtonState.hovered;

        if (OnPointerEnterEvent != null) OnPointerEnterEvent(eventData);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        // While the pointer is held, leaving keeps pressed; otherwise the state returns to none.
        if (customButtonPressureState != CustomButtonPressureState.pressed)
            customButtonState = CustomButtonState.none;

        if (OnPointerExitEvent != null) OnPointerExitEvent(eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        // Release sets hovered regardless of where the pointer is; only a later Exit resets it to
        // none.
        customButtonPressureState = CustomButtonPressureState.released;
        customButtonState = CustomButtonState.hovered;

        if (OnPointerUpEvent != null) OnPointerUpEvent(eventData);
    }
}
