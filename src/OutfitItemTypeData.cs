/*
 * Serializable record for one item type: its items, plus the packed IDs of the equipped and
 * currently selected item.
 */
using System;
using UnityEngine;

[Serializable]
public class OutfitItemTypeData
{
    public string typeName;
    public int typeID;
    public int equipedItemID;
    public int selectedItemID;
    public OutfitItemData[] itemsData;
}
