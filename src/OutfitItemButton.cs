/*
 * Displays one shop item as a button and forwards clicks to OutfitCanvasManager with the button's
 * packed item ID. The manager sets the button's state first (locked, unlocked or equipped shows or
 * hides the lock and equipped icons and changes the background color), and then its purchase type,
 * which decides which price group is visible.
 */
using ValdatixUtils.Monetization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class OutfitItemButton : MonoBehaviour
{
    public OutfitCanvasManager manager;
    public int itemID;

    public Image backgroundImage;
    public Image itemImage;
    public Image lockImage;
    public Image equipedImage;
    public Text itemPriceText;
    /// <summary>
    /// Stored by SetButtonState and read by SetPurchaseType, so the state must be set first.
    /// </summary>
    public OutfitItemButtonState buttonState;
    public ItemPurchaseType purchaseType;
    public OutfitItemButtonStateColor statesColor;
    public GameObject adPurhcaseGroup;
    public GameObject moneyPurchaseGroup;
    public Text adsCountText;

    [Header("Sorting")]
    public int currentEditorSortPosition;
    public OutfitButtonsSorter buttonsSorter;
    public GameObject sortingGroupRoot;

    public enum OutfitItemButtonState
    {
        locked,
        unlocked,
        equiped
    }

    /// <summary>
    /// Serialized color set per state; the Set* methods below use only the background colors.
    /// </summary>
    [Serializable]
    public struct OutfitItemButtonStateColor
    {
        public Color iconLockedColor;
        public Color backgroundLockedColor;
        public Color iconUnlockedColor;
        public Color backgroundUnlockedColor;
        public Color iconEquipedColor;
        public Color backgroundEquipedColor;
    }
    public void SetButtonState(OutfitItemButtonState state) 
    {
        buttonState = state;
        switch (state)
        {
            case OutfitItemButtonState.locked:
                SetLocked();
                break;
            case OutfitItemButtonState.unlocked:
                SetUnlocked();
                break;
            case OutfitItemButtonState.equiped:
                SetEquiped();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only locked buttons show a price group: the money group or the ad group with the ad count in
    /// value. Unlocked and equipped buttons hide both groups. For money items, the price text gets
    /// the formatted money text, and the manager then replaces it through SetPrice.
    /// </summary>
    public void SetPurchaseType(ItemPurchaseType _type, int value)
    {
        purchaseType = _type;

        if(buttonState == OutfitItemButtonState.locked)
        {
            if(purchaseType == ItemPurchaseType.money)
            {
                adPurhcaseGroup.SetActive(false);
                moneyPurchaseGroup.SetActive(true);
                itemPriceText.text = SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText();
            }else if (purchaseType == ItemPurchaseType.rewarded)
            {
                adPurhcaseGroup.SetActive(true);
                moneyPurchaseGroup.SetActive(false);
                adsCountText.text = value.ToString();
            }
        }
        else
        {
            adPurhcaseGroup.SetActive(false);
            moneyPurchaseGroup.SetActive(false);
        }

    }

    /// <summary>
    /// The manager uses this button's itemID to select the item and this button to place the
    /// selection frame.
    /// </summary>
    public void HandleClick()
    {
        
        manager.HandleItemClick(itemID, this);
    }

    public void SetEquiped()
    {

        lockImage.gameObject.SetActive(false);
        equipedImage.gameObject.SetActive(true);
        backgroundImage.color = statesColor.backgroundEquipedColor;
    }

    public void SetUnlocked()
    {
        lockImage.gameObject.SetActive(false);
        equipedImage.gameObject.SetActive(false);
        backgroundImage.color = statesColor.backgroundUnlockedColor;
    }

    public void SetLocked()
    {
        lockImage.gameObject.SetActive(true);
        equipedImage.gameObject.SetActive(false);
        backgroundImage.color = statesColor.backgroundLockedColor;
    }

    public void SetPrice(string value)
    {
        itemPriceText.text = value;
    }


}
