using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Equip slot of the stunt shop. It reports hovering to the shop while a stunt is dragged over
/// it, and a press on it drags out the stunt it holds (the equipped button ignores raycasts).
/// </summary>
public class ShopStuntInventoryCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public string currentCellStunt = "none";
    public GameObject blockedGroup;

    private bool blocked;
    private ShopStuntButton pressedButton;

    public RectTransform rectTransform
    {
        get { return transform as RectTransform; }
    }

    private StuntShopManager manager
    {
        get { return CanvasController.instance.stuntShopCanvas; }
    }

    public void SetCellStunt(string stuntName)
    {
        currentCellStunt = stuntName;
    }

    public void ClearStunt()
    {
        currentCellStunt = "none";
    }

    public void SetCellBlocked(bool block)
    {
        blocked = block;
        blockedGroup.SetActive(block);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // A blocked slot takes no stunt.
        if (!blocked)
        {
            manager.SetHoveredStuntCell(this);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (manager.hoveredStuntCell == this)
        {
            manager.UnHoverStuntCell(this);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (currentCellStunt == "none")
        {
            return;
        }
        pressedButton = manager.GetStuntButton(currentCellStunt);
        pressedButton.BeginDragFromCell();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pressedButton == null)
        {
            return;
        }
        ShopStuntButton button = pressedButton;
        pressedButton = null;
        button.EndDragFromCell();
    }
}
