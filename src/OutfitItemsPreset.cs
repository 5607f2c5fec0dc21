/*
 * Serializable named list of outfit item transforms to equip together.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class OutfitItemsPreset
{
    public string presetName;
    public List<Transform> items;
}
