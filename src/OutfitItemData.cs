using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One outfit item of the shop. ID = type index * 100 + index in the type; the properties are in
/// the fixed order bullet protection, collision protection, weight, agility.
/// </summary>
[System.Serializable]
public class OutfitItemData
{
    public int outfitItemID;
    public string outfitItemName;
    public int price;
    public ItemPurchaseType purchaseType;
    public int adsAmount;
    public OutfitItemPurchaseState state;
    public List<OutfitSerializableFloatProperty> properties = new List<OutfitSerializableFloatProperty>();
    public Transform outfitPrefab;
}
