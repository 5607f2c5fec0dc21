using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer state for a button. While it is pressed, enter and exit are ignored, so hover callbacks
/// do not fire in the middle of a press.
/// </summary>
public class UIButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{

    public UIButtonState state = UIButtonState.none;

    public UIButtonEvent OnDownEvent;
    public UIButtonEvent OnUpEvent;
    public UIButtonEvent OnClickEvent;
    public UIButtonEvent OnHoveredEvent;
    public UIButtonEvent OnUnhoveredEvent;

    protected virtual void Update()
    {
        // Any left-mouse release ends a press, even one that arrives through no pointer event. The
        // event data is then null, so OnUpEvent handlers must accept null.
        if (Input.GetMouseButtonUp(0))
        {
            if (state == UIButtonState.pressed)
            { OnPointerUp(null); }
        }

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClickEvent != null)
        {
            OnClickEvent.Invoke(eventData);
        }

        state = UIButtonState.hovered;
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnDownEvent != null)
        {
            OnDownEvent.Invoke(eventData);
        }

        state = UIButtonState.pressed;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (state == UIButtonState.pressed)
        {
            return;
        }

        state = UIButtonState.hovered;

        if (OnHoveredEvent != null)
        {
            OnHoveredEvent.Invoke(eventData);
        }
  
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        if (state == UIButtonState.pressed)
        {
            return;
        }

        state = UIButtonState.none;

        if (OnUnhoveredEvent != null)
        {
            OnUnhoveredEvent.Invoke(eventData);
        }
  
    }


    /// <summary>
    /// OnUpEvent fires on every up: ending a press leaves the state none, any other up leaves it
    /// hovered.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (state == UIButtonState.pressed)
        {
            state = UIButtonState.none;

            if (OnUpEvent != null)
            {
                OnUpEvent.Invoke(eventData);
            }

        }
        else
        {
            state = UIButtonState.hovered;

            if (OnUpEvent != null)
            {
                OnUpEvent.Invoke(eventData);
            }

        }
    }
}
