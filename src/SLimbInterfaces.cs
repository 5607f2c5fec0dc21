/*
 * Contracts for stickman limbs, their holders and grab listeners; OutfitItem indexes a holder's
 * limbs and reads, extends and writes back its worn-item list.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISLimb
{
    string GetName();
    Transform GetTransform();
    SpriteRenderer GetGraphics();
}

public interface ISLimbsHolder
{
    ISLimb[] GetLimbs();
    Transform[] GetGraphicsAnchors();
    List<OutfitItem> GetCurrentEquipedItems();
    void SetCurrentEquipedItems(List<OutfitItem> items);
    void ShowAllGraphics(bool show);
}

public interface IGrabListener
{
    void OnGrab(GrabLimb grabLimb, Rigidbody connectionRb);
    void OnUngrab(GrabLimb grabLimb);
}
