/// <summary>
/// Shop item states; the ints are saved in PlayerPrefs.
/// </summary>
public enum OutfitItemPurchaseState
{
    locked = 0,
    unlocked = 1,
    equiped = 2
}

public enum ItemPurchaseType
{
    money = 0,
    rewarded = 1
}

public enum WeaponMenuButtonState
{
    locked = 0,
    unlocked = 1,
    equiped = 2
}
