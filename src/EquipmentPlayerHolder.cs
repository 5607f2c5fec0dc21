/*
 * Dresses a stickman's animation or physics model. Both entry points find the SController above
 * this object and take the player's chosen item prefabs from the outfit canvas. EquipCustomItems
 * then unequips the holder's current items, gives the holder a fresh list, and instantiates and
 * equips each prefab.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts outfit item prefabs on the limbs of a stickman model, replacing the items it had.
/// The player's items come from the outfit shop's saved choice.
/// </summary>
public class EquipmentPlayerHolder : MonoBehaviour
{
    public void EquipAnimationController()
    {
        SController c = GetComponentInParent<SController>();
        EquipCustomItems(EquipTargetType.animation_model, c.animationController, PlayerItems(), SOrientation.right);
    }

    public void EquipPhysicsController()
    {
        SController c = GetComponentInParent<SController>();
        EquipCustomItems(EquipTargetType.physics_model, c.physicsController, PlayerItems(), SOrientation.right);
    }

    List<Transform> PlayerItems()
    {
        return CanvasController.instance.outfitCanvasManager.PlayerCurrentEquipedItems();
    }

    public void EquipCustomItems(EquipTargetType target, ISLimbsHolder holder, List<Transform> items, SOrientation orientation)
    {
        List<OutfitItem> old = holder.GetCurrentEquipedItems();
        if (old != null)
        {
            // A copy is iterated so that the list may change during Unequip without breaking the
            // loop.
            foreach (OutfitItem item in old.ToArray())
            {
                if (item != null) item.Unequip();
            }
        }
        List<OutfitItem> equiped = new List<OutfitItem>();
        // The empty list goes to the holder before equipping, and equipped items are added to that
        // same list.
        holder.SetCurrentEquipedItems(equiped);
        for (int i = 0; i < items.Count; i++)
        {
            OutfitItem item = Instantiate(items[i]).GetComponent<OutfitItem>();
            // The holder is passed as both controller kinds; whichever it is not arrives as null.
            item.Equip(target, holder as SAController, holder as SPController, orientation);
            if (!equiped.Contains(item)) equiped.Add(item);
        }
    }
}
