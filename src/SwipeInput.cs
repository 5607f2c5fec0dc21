using System;
using UnityEngine;

public enum SwipeDirection
{
    Left,
    Right,
    Up,
    Down
}

public class SwipeAction
{
    public SwipeDirection direction;
}

/// <summary>
/// Detects horizontal and vertical swipes of the mouse and reports them through onSwipe.
/// </summary>
public class SwipeInput : MonoBehaviour
{
    public event Action<SwipeAction> onSwipe;

    /// <summary>
    /// Minimum travel in pixels for a press-drag-release to count as a swipe.
    /// </summary>
    public float minSwipeDistance = 50f;

    private Vector3 startPosition;
    private bool tracking;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            startPosition = Input.mousePosition;
            tracking = true;
        }
        else if (tracking && Input.GetMouseButtonUp(0))
        {
            tracking = false;
            Vector3 delta = Input.mousePosition - startPosition;
            if (delta.magnitude < minSwipeDistance || onSwipe == null)
            {
                return;
            }

            SwipeAction action = new SwipeAction();
            if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
            {
                action.direction = delta.x > 0 ? SwipeDirection.Right : SwipeDirection.Left;
            }
            else
            {
                action.direction = delta.y > 0 ? SwipeDirection.Up : SwipeDirection.Down;
            }
            onSwipe(action);
        }
    }
}
