using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A stunt of the shop. Pressing it shows the stunt's info and preview; a purchased or
/// affordable stunt then follows the pointer until release, and the shop decides on the drop
/// (buy, equip, swap, unequip or back). A button set in a cell ignores raycasts; its cell passes
/// the press on through BeginDragFromCell/EndDragFromCell.
/// </summary>
public class ShopStuntButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public string stuntName;
    public Image stuntImage;
    public GameObject lockedGroup;
    public GameObject notification;
    public float motionTime = 0.15f;

    public StuntDragState dragState;
    public Vector2 startCellPosition;
    public Coroutine motionCoroutine;
    public bool freezePositionTracking;

    private bool initialized;
    private Vector2 startPosition;

    private RectTransform rectTransform
    {
        get { return transform as RectTransform; }
    }

    private StuntShopManager manager
    {
        get { return CanvasController.instance.stuntShopCanvas; }
    }

    /// <summary>
    /// Remembers the shop slot on the first call; every call puts the button back there, free,
    /// so the shop can then set the saved cells.
    /// </summary>
    public void InitializeOnStart()
    {
        if (!initialized)
        {
            startPosition = rectTransform.anchoredPosition;
            initialized = true;
        }
        StopMotion();
        dragState = StuntDragState.none;
        freezePositionTracking = false;
        rectTransform.anchoredPosition = startPosition;
        EnableRaycastTargets(true);
    }

    private void Update()
    {
        if ((dragState == StuntDragState.dragging || dragState == StuntDragState.dragging_from_cell) && !freezePositionTracking)
        {
            rectTransform.position = Input.mousePosition;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ShowInfo();
        if (dragState == StuntDragState.none && manager.CanBeDragged(this))
        {
            StopMotion();
            dragState = StuntDragState.dragging;
            EnableRaycastTargets(false);
            manager.SetDragedStuntButton(this);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (dragState == StuntDragState.dragging)
        {
            manager.EndDragStuntButton(this);
        }
    }

    public void BeginDragFromCell()
    {
        ShowInfo();
        if (dragState == StuntDragState.seted_to_cell)
        {
            StopMotion();
            dragState = StuntDragState.dragging_from_cell;
            manager.SetDragedStuntButtonFromCell(this);
        }
    }

    public void EndDragFromCell()
    {
        if (dragState != StuntDragState.dragging_from_cell)
        {
            return;
        }
        StuntShopManager m = manager;
        // Released over its own cell: the stunt just goes back into it.
        if (!m.dragBack.isHovered && m.hoveredStuntCell != null && m.hoveredStuntCell == m.GetStuntCell(stuntName))
        {
            m.PointerUpFromCellInCellRect();
        }
        else
        {
            m.EndDragStuntButtonFromCell(this);
        }
    }

    private void ShowInfo()
    {
        manager.UpdateStuntInfo(stuntName);
        manager.ApplyStuntToPreview(stuntName);
    }

    public void InstantlyReturnToCellPosition()
    {
        StopMotion();
        rectTransform.anchoredPosition = startCellPosition;
    }

    public void ReturnToCellPosition()
    {
        MoveTo(startCellPosition);
    }

    /// <summary>
    /// Back in the shop the button takes the pointer again.
    /// </summary>
    public void ReturnToStartPosition()
    {
        EnableRaycastTargets(true);
        MoveTo(startPosition);
    }

    public void EnableRaycastTargets(bool enable)
    {
        Graphic[] graphics = GetComponentsInChildren<Graphic>();
        for (int i = 0; i < graphics.Length; i++)
        {
            graphics[i].raycastTarget = enable;
        }
    }

    public void SetButtonState(StuntButtonState state)
    {
        lockedGroup.SetActive(state == StuntButtonState.locked);
    }

    public void ActivateNotification(bool activate)
    {
        notification.SetActive(activate);
    }

    private void MoveTo(Vector2 target)
    {
        StopMotion();
        motionCoroutine = StartCoroutine(Motion(target));
    }

    private void StopMotion()
    {
        if (motionCoroutine != null)
        {
            StopCoroutine(motionCoroutine);
            motionCoroutine = null;
        }
    }

    private IEnumerator Motion(Vector2 target)
    {
        Vector2 from = rectTransform.anchoredPosition;
        float t = 0f;
        while (t < motionTime)
        {
            t += Time.unscaledDeltaTime;
            rectTransform.anchoredPosition = Vector2.Lerp(from, target, Mathf.Clamp01(t / motionTime));
            yield return null;
        }
        rectTransform.anchoredPosition = target;
        motionCoroutine = null;
    }
}
