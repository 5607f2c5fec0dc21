using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Button states, pointer delegates and dialog button settings shared by the UI classes.
/// </summary>
public enum UIButtonState
{
    none,
    hovered,
    pressed
}

public delegate void UIButtonEvent(PointerEventData eventData);

public delegate void PointerEventAction(PointerEventData eventData);

[System.Serializable]
public class DialogButtonSettings
{
    public Color buttonColor = Color.white;
    public string buttonText;
    public System.Action action;
}
