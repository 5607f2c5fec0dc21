/*
 * Serializable pool of outfit transforms, from which SEnemy picks one at random.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class OutfitItemCache
{
    public List<Transform> items;
}
