using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drop area shown while an equipped stunt is dragged out of its cell; dropping the stunt here
/// unequips it.
/// </summary>
public class StuntShopDragBack : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool isHovered;

    public void SetActive(bool active)
    {
        isHovered = false;
        gameObject.SetActive(active);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
    }
}
