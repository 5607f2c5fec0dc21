/// <summary>
/// Stunt shop states; the purchase state is saved as an int ("purchase_"+name == 1 means
/// purchased).
/// </summary>
public enum StuntPurchaseState
{
    notPurchased = 0,
    purchased = 1
}

public enum StuntDragState
{
    none,
    dragging,
    dragging_from_cell,
    seted_to_cell
}

public enum StuntButtonState
{
    locked,
    unlocked
}
