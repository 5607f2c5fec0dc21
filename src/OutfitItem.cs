using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cosmetic worn on one limb (targetLimbName) of a stickman's animation or physics model. The
/// model lists the items it wears; showParentGraphics says whether the limb's own sprite stays
/// visible under the item.
/// </summary>
public class OutfitItem : MonoBehaviour
{
    public string targetLimbName;
    public bool showParentGraphics = true;

    private ISLimbsHolder holder;
    private ISLimb limb;

    public void Equip(EquipTargetType targetType, SAController animationController, SPController physicsController, SOrientation orientation)
    {
        holder = targetType == EquipTargetType.animation_model ? (ISLimbsHolder)animationController : physicsController;
        limb = holder.GetLimbs()[SUtils.GetLimb(targetLimbName)];

        // The prefab's local offset is kept relative to the limb; a left-facing model is mirrored.
        transform.SetParent(limb.GetTransform(), false);
        if (orientation == SOrientation.left)
        {
            Vector3 s = transform.localScale;
            transform.localScale = new Vector3(-s.x, s.y, s.z);
        }
        limb.GetGraphics().enabled = showParentGraphics;

        List<OutfitItem> items = holder.GetCurrentEquipedItems();
        if (items == null)
        {
            items = new List<OutfitItem>();
        }
        items.Add(this);
        holder.SetCurrentEquipedItems(items);
    }

    public void Unequip()
    {
        if (holder != null)
        {
            List<OutfitItem> items = holder.GetCurrentEquipedItems();
            if (items != null)
            {
                items.Remove(this);
            }
            limb.GetGraphics().enabled = true;
            holder = null;
        }
        Destroy(gameObject);
    }

    public void ShowGraphics(bool show)
    {
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = show;
        }
    }
}
