/*
 * Runs the outfit shop screen: it loads each item's purchase state and each type's equipped item
 * from PlayerPrefs, then draws the item buttons, property readouts and buy buttons for the current
 * item type, and dresses a preview model in the selected items. Item IDs combine the type index
 * and the position within that type as type * 100 + index, so GetItem and the handlers decode them
 * with / and %. Clicks and purchases write their changes through SaveData before calling
 * UpdateData, because UpdateData reloads every state from PlayerPrefs through LoadData and resets
 * each type's selection to its equipped item. The selected item drives the preview and the
 * property totals, while the equipped item is the one that gets saved.
 */
using System.Collections.Generic;
using ValdatixUtils.Monetization;
using UnityEngine;
using UnityEngine.UI;

public class OutfitCanvasManager : MonoBehaviour
{
    public Camera canvasCamera;
    public Camera outfitCamera;
    public SAController animationController;

    [Header("UI")]
    public Text itemNameText;
    public Text itemPriceText;
    public Image itemIcon;

    public OutfitItemButton[] outfitItemButtons;

    [Header("ItemsData")]
    public List<OutfitItemTypeData> items;
    /// <summary>
    /// Multiplier that packs a type index and an in-type index into one item ID. For example, ID
    /// 203 is item 3 of type 2, and 100 * i is the first item of type i.
    /// </summary>
    public const int itemsTypeIDSeparator = 100;

    /// <summary>
    /// One slot per item type, holding the instantiated preview pieces so ClearStickmanModel can
    /// unequip them before new ones are made.
    /// </summary>
    public OutfitItem[] currentModelEquipedItems;

    public Text moneyText;
    public GameObject unlockedItemBuyButton;
    public GameObject lockedItemBuyButton;
    public GameObject rewardedPurchaseButton;
    public Text leftAdsCount;

    [Header("Items Properties")]
    public List<OutfitPropertyDisplayer> propertyDisplayers;
    public List<OutfitBarPropertyDisplayer> totalPropertyDisplayers;
    /// <summary>
    /// Per-property sums of each type's strongest value, filled by Initialize and used as the
    /// denominators for the total bars.
    /// </summary>
    public float[] maxPropertyValues;

    [Header("TypeSwitch")]
    public RectTransform[] selectionFrames;
    public ScrollRect[] scrollRects;
    public GameObject[] itemTypeGroups;
    public RectTransform[] itemTypeSwitches;
    public Color switchOffColor;
    public Color switchOnColor;
    /// <summary>
    /// Index into items, itemTypeGroups, scrollRects and itemTypeSwitches for the tab that is
    /// currently shown.
    /// </summary>
    public int currentItemTypeID;

    /// <summary>
    /// Scroll content roots whose vertical offset is reset to 0 each time the screen opens.
    /// </summary>
    public RectTransform[] contentHolders;

    [HideInInspector]
    public int currentEdtorItemID;

    /// <summary>
    /// Set by Initialize so later activations only refresh data instead of rebuilding the button
    /// list and maxima.
    /// </summary>
    private bool initialized;

    void Awake()
    {
        int itemsShopPrice = 0;
        int itemsCount = 0;
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items[i].itemsData.Length; j++)
            {
                itemsShopPrice += items[i].itemsData[j].price;
                itemsCount += 1;
            }
        }
        // The first call builds everything; later calls only reload saved state and redraw.
        if (!initialized)
        {
            Initialize();
        }
        else
        {
            UpdateData();
        }
    }

    public void Show(bool activate)
    {
        float tweenDuration = 0.3f;
        if (activate)
        {
            UIAlpha.Lerp(gameObject, true, tweenDuration);
            UIAlpha.Lerp(CanvasController.instance.beforeGameCanvas.gameObject, false, tweenDuration);
            UIAlpha.Lerp(CanvasController.instance.gameControllerCanvas.gameObject, false, tweenDuration);
            Activate(true);
            canvasCamera.gameObject.SetActive(activate);
            outfitCamera.gameObject.SetActive(activate);
            CanvasController.instance.ActivateCurrentStageControlls(false);
        }
        else
        {
            SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
            UIAlpha.Lerp(gameObject, false, tweenDuration);
            UIAlpha.Lerp(CanvasController.instance.beforeGameCanvas.gameObject, true, tweenDuration);
            UIAlpha.Lerp(CanvasController.instance.gameControllerCanvas.gameObject, true, tweenDuration);
            CanvasController.instance.gameControllerCanvas.UpdateMoneyText();
            Activate(false);
            CanvasController.instance.ActivateCurrentStageControlls(true);
            // On close, the cameras are switched off only after the fade time, so they keep
            // rendering while the screen fades out.
            SinglentonMonoBehaviour<CoroutineManager>.instance.RunActionNonDeltaTime
            (
                () =>
                {
                    canvasCamera.gameObject.SetActive(activate);
                    outfitCamera.gameObject.SetActive(activate);
                },
                tweenDuration
            );
        }
    }

    /// <summary>
    /// Opening runs either the first-time setup or a refresh, then resets scrolling and the tab.
    /// Closing calls the player's equipment holder and refreshes the in-game money text.
    /// </summary>
    public void Activate(bool activate)
    {
        if (activate)
        {
            if (initialized)
            {
                UpdateData();
            }
            else
            {
                Initialize();
            }
            SetupOnActivate();
        }
        else
        {
            ApplyOutfitToPlayer();
            InGameCanvas.instance.UpdateMoneyText();
        }
    }

    /// <summary>
    /// With no controller given, it works on the local player's controller. In both cases it equips
    /// the animation and physics controllers and hides the physics object graphics.
    /// </summary>
    public void ApplyOutfitToPlayer(SController controller = null)
    {
        if(controller == null)
        {
            SPlayer.instance.controller.equipmentHolder.EquipAnimationController();
            SPlayer.instance.controller.equipmentHolder.EquipPhysicsController();
            SPlayer.instance.controller.ShowSPhysicsObjectGraphics(false);
        }
        else
        {
            controller.equipmentHolder.EquipAnimationController();
            controller.equipmentHolder.EquipPhysicsController();
            controller.ShowSPhysicsObjectGraphics(false);
        }     
    }

    /// <summary>
    /// Scrolls every list back to the top and always opens on item type 0.
    /// </summary>
    public void SetupOnActivate()
    {
        for (int i = 0; i < contentHolders.Length; i++)
        {
            Vector2 v = contentHolders[i].anchoredPosition;
            v.y = 0;
            contentHolders[i].anchoredPosition = v; 
        }
        SwitchToItemType(0);
    }

    /// <summary>
    /// The flag is set first, so the SwitchToItemType and UpdateData calls below go through the
    /// normal refresh path. Any preview pieces from a previous build are unequipped before the slot
    /// array is reallocated with one slot per type.
    /// </summary>
    public void Initialize()
    {
        initialized = true;
        if (currentModelEquipedItems != null && currentModelEquipedItems.Length > 0)
        {
            ClearStickmanModel();
        }
        currentModelEquipedItems = new OutfitItem[items.Count];
        maxPropertyValues = CalculateMaxPropertyValues();
        // When no buttons are assigned in the inspector, it collects them from the type groups.
        // GetButton searches this array by itemID.
        if (outfitItemButtons == null || outfitItemButtons.Length == 0)
        {
            List<OutfitItemButton> buttos = new List<OutfitItemButton>();
            for (int i = 0; i < itemTypeGroups.Length; i++)
            {
                buttos.AddRange(itemTypeGroups[i].GetComponentsInChildren<OutfitItemButton>());
            }
            outfitItemButtons = buttos.ToArray();
        }
        // SwitchToItemType already ends with an UpdateData call; the following UpdateData repeats
        // the load and redraw.
        SwitchToItemType(currentItemTypeID);

        UpdateData();
    }

    /// <summary>
    /// The order matters: LoadData sets states and selections from PlayerPrefs, and only then can
    /// the buttons and the preview reflect them.
    /// </summary>
    private void UpdateData()
    {
        LoadData();
        UpdateGraphics();
        UpdateStickmanModel();
    }

    /// <summary>
    /// Redraws only the current type's buttons, then the readouts for that type's selected item.
    /// Button state is set before SetPurchaseType because the button reads its own state to decide
    /// which price group to show.
    /// </summary>
    private void UpdateGraphics()
    {
        OutfitItemData equiped = GetItem(items[currentItemTypeID].equipedItemID);
        OutfitItemData selected = GetItem(items[currentItemTypeID].selectedItemID);
        for (int i = 0; i < items[currentItemTypeID].itemsData.Length; i++)
        {
            OutfitItemButton button = GetButton(items[currentItemTypeID].itemsData[i].outfitItemID);
            Debug.Log(items[currentItemTypeID].itemsData[i].outfitItemID);
            Debug.Log(button == null);
            OutfitItemData item = items[currentItemTypeID].itemsData[i];
            switch (items[currentItemTypeID].itemsData[i].state)
            {
                case OutfitItemPurchaseState.locked:
                    button.SetButtonState(OutfitItemButton.OutfitItemButtonState.locked);
                    break;
                case OutfitItemPurchaseState.unlocked:
                    button.SetButtonState(OutfitItemButton.OutfitItemButtonState.unlocked);
                    break;
                case OutfitItemPurchaseState.equiped:
                    button.SetButtonState(OutfitItemButton.OutfitItemButtonState.equiped);
                    break;
                default:
                    break;
            }
            // Rewarded items show the number of ads still owed, read from PlayerPrefs with the
            // item's configured amount as the fallback, and this count is copied back into the
            // item data.
            if (item.purchaseType == ItemPurchaseType.rewarded)
            {
                int adsLeft = PlayerPrefs.GetInt("item-ads-" + item.outfitItemID, item.adsAmount);
                item.adsAmount = adsLeft;
                button.SetPurchaseType(ItemPurchaseType.rewarded, adsLeft);
            }
            else if (item.purchaseType == ItemPurchaseType.money)
            {
                // SetPurchaseType fills the price text with the formatted money text, so SetPrice
                // runs afterwards to show the item's own price, for example "250$".
                button.SetPurchaseType(ItemPurchaseType.money, item.price);
                GetButton(items[currentItemTypeID].itemsData[i].outfitItemID).SetPrice(items[currentItemTypeID].itemsData[i].price + "$");
            }
        }
        // Each property of the selected item is matched by name to the first displayer with the
        // same name; properties with no matching displayer are skipped.
        for (int i = 0; i < selected.properties.Count; i++)
        {
            for (int j = 0; j < propertyDisplayers.Count; j++)
            {
                if (selected.properties[i].GetPropertyName() == (propertyDisplayers[j].PropertyName()))
                {
                    propertyDisplayers[j].SetPropertyValue(selected.properties[i].GetValue());
                    break;
                }
            }
        }
        // Each total bar gets a fraction of the best possible sum. For example, a selected bullet
        // total of 30 against a maximum of 60 shows 0.5.
        float[] totalValues = CalculateCurrentItemsProperties();
        for (int i = 0; i < totalPropertyDisplayers.Count; i++)
        {
            totalPropertyDisplayers[i].SetPropertyValue(totalValues[i] / maxPropertyValues[i]);
        }
        itemNameText.text = selected.outfitItemName;
        // Locked items show either a money buy button with the price or a rewarded button with the
        // remaining ad count. Unlocked and equipped items both show the unlocked button and the
        // text "unlocked".
        if (selected.state == OutfitItemPurchaseState.locked)
        {
            if (selected.purchaseType == ItemPurchaseType.money)
            {
                itemPriceText.text = selected.price + "$";
                unlockedItemBuyButton.SetActive(false);
                lockedItemBuyButton.SetActive(true);
                rewardedPurchaseButton.SetActive(false);
            }
            else
            {
                leftAdsCount.text = selected.adsAmount.ToString();
                unlockedItemBuyButton.SetActive(false);
                lockedItemBuyButton.SetActive(false);
                rewardedPurchaseButton.SetActive(true);
            }

        }
        else if (selected.state == OutfitItemPurchaseState.unlocked)
        {
            itemPriceText.text = "unlocked";
            unlockedItemBuyButton.SetActive(true);
            lockedItemBuyButton.SetActive(false);
            rewardedPurchaseButton.SetActive(false);
        }
        else if (selected.state == OutfitItemPurchaseState.equiped)
        {
            itemPriceText.text = "unlocked";
            unlockedItemBuyButton.SetActive(true);
            lockedItemBuyButton.SetActive(false);
            rewardedPurchaseButton.SetActive(false);
        }

        moneyText.text = SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText();
    }

    /// <summary>
    /// Reads the equipped ID per type directly from PlayerPrefs, defaulting to the first item of
    /// the type. IDs whose in-type index is 0 are left out of the result, so the first item of each
    /// type adds no prefab.
    /// </summary>
    public List<Transform> PlayerCurrentEquipedItems()
    {
        List<Transform> result = new List<Transform>();
        for (int i = 0; i < items.Count; i++)
        {
            int equipedItemId = PlayerPrefs.GetInt("type_item_" + i, itemsTypeIDSeparator * i);
            if (equipedItemId % itemsTypeIDSeparator > 0)
            {
                result.Add(GetItem(equipedItemId).outfitPrefab);
            }
        }
        return result;
    }

    /// <summary>
    /// Persists three kinds of keys: "outfit_items_&lt;id&gt;" holds the state as an int,
    /// "item-ads-&lt;id&gt;" holds the ads still needed for rewarded items, and "type_item_&lt;type
    /// index&gt;" holds each type's equipped ID.
    /// </summary>
    private void SaveData()
    {
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items[i].itemsData.Length; j++)
            {
                PlayerPrefs.SetInt("outfit_items_" + items[i].itemsData[j].outfitItemID, (int)items[i].itemsData[j].state);
                if (items[i].itemsData[j].purchaseType == ItemPurchaseType.rewarded)
                {
                    PlayerPrefs.SetInt("item-ads-" + items[i].itemsData[j].outfitItemID, items[i].itemsData[j].adsAmount);
                }
            }
        }
        for (int i = 0; i < items.Count; i++)
        {
            PlayerPrefs.SetInt("type_item_" + i, items[i].equipedItemID);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Overwrites every in-memory item state with its saved value; items with nothing saved get
    /// state 0.
    /// </summary>
    private void LoadData()
    {
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items[i].itemsData.Length; j++)
            {
                if (j == 0)
                {
                    // The first item of each type has its saved value clamped to at least 1, so it
                    // never loads as state 0 even when nothing is saved.
                    items[i].itemsData[j].state = (OutfitItemPurchaseState)Mathf.Clamp(PlayerPrefs.GetInt("outfit_items_" + items[i].itemsData[j].outfitItemID, 0), 1, int.MaxValue);
                }
                else
                {
                    items[i].itemsData[j].state = (OutfitItemPurchaseState)PlayerPrefs.GetInt("outfit_items_" + items[i].itemsData[j].outfitItemID, 0);
                }
            }
        }
        // This loop runs over itemTypeGroups while indexing items, so both lists are expected to
        // have the same length. The saved equipped ID becomes both the equipped and the selected
        // ID, and that item is marked equipped whatever its stored state was.
        for (int i = 0; i < itemTypeGroups.Length; i++)
        {
            int lastEquipedID = PlayerPrefs.GetInt("type_item_" + i, itemsTypeIDSeparator * i);
            items[i].equipedItemID = lastEquipedID;
            items[i].selectedItemID = lastEquipedID;
            items[i].itemsData[lastEquipedID % itemsTypeIDSeparator].state = OutfitItemPurchaseState.equiped;
            SetSelectionFrame(i, GetButton(items[i].selectedItemID));
        }
        SetPlayerOutfitProperties();
    }

    private void SetPlayerOutfitProperties()
    {
        float bulletProt = GetBulletProtectionPercent();
        float collisionProt = GetCollisionProtectionPercent();
        float agility = GetAgilityPercent();
    }

    /// <summary>
    /// Calls Unequip on every preview piece that was created; empty slots are skipped.
    /// </summary>
    public void ClearStickmanModel()
    {
        for (int i = 0; i < currentModelEquipedItems.Length; i++)
        {
            if (currentModelEquipedItems[i] != null)
                currentModelEquipedItems[i].Unequip();
        }
    }

    /// <summary>
    /// Rebuilds the preview from scratch: it unequips the old pieces, then instantiates the
    /// selected prefab of each type onto the animation model. Selections with in-type index 0 leave
    /// that slot without a new piece.
    /// </summary>
    public void UpdateStickmanModel()
    {
        ClearStickmanModel();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].selectedItemID % itemsTypeIDSeparator != 0)
            {
                OutfitItem item = Instantiate(items[i].itemsData[items[i].selectedItemID % itemsTypeIDSeparator].outfitPrefab).GetComponent<OutfitItem>();
                item.Equip(EquipTargetType.animation_model, animationController, null, SOrientation.right);
                currentModelEquipedItems[i] = item;
            }
        }
    }

    public void SetItemButtonState(int itemID, OutfitItemPurchaseState state)
    {

    }

    /// <summary>
    /// Turns on the type's selection frame and, when a button is given, moves the frame to that
    /// button's anchored position.
    /// </summary>
    public void SetSelectionFrame(int itemTypeGroup, OutfitItemButton button)
    {
        if (itemTypeGroup == -1)
        {
            selectionFrames[itemTypeGroup].GetComponent<Image>().enabled = false;
        }
        else
        {
            selectionFrames[itemTypeGroup].GetComponent<Image>().enabled = true;
            if (button != null)
            {
                selectionFrames[itemTypeGroup].anchoredPosition = button.GetComponent<RectTransform>().anchoredPosition;
            }
        }
    }

    /// <summary>
    /// The clicked item becomes its type's selection. An unlocked item is also equipped at once:
    /// the previous equipped item goes back to unlocked, the change is saved, and UpdateData
    /// reloads the saved data, which marks the new item equipped.
    /// </summary>
    public void HandleItemClick(int itemID, OutfitItemButton button)
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();

        OutfitItemData itemData = GetItem(itemID);
        items[itemID / itemsTypeIDSeparator].selectedItemID = itemID;
        SetSelectionFrame(itemID / itemsTypeIDSeparator, GetButton(itemID));

        if (itemData.state == OutfitItemPurchaseState.unlocked)
        {
            int lastEquipeItemID = items[itemID / itemsTypeIDSeparator].equipedItemID;
            items[lastEquipeItemID / itemsTypeIDSeparator].itemsData[lastEquipeItemID % itemsTypeIDSeparator].state = OutfitItemPurchaseState.unlocked;
            items[itemID / itemsTypeIDSeparator].equipedItemID = itemID;
            SaveData();
            UpdateData();
        }
        else if (itemData.state == OutfitItemPurchaseState.locked)
        {
                UpdateGraphics();
                UpdateStickmanModel();
        }
        else if (itemData.state == OutfitItemPurchaseState.equiped)
        {
            UpdateGraphics();
            UpdateStickmanModel();
        }
    }

    /// <summary>
    /// Acts on the current type's selected item. An unlocked item is equipped directly, the same
    /// way a click does; a locked item asks the ad manager for a rewarded video. The item and
    /// previous equipped IDs are captured before the ad, so the callback uses them even if the
    /// selection changes meanwhile.
    /// </summary>
    public void PurchaseSelectedItemRewarded()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
        int itemID = items[currentItemTypeID].selectedItemID;
        int lastEquipedItemID = items[itemID / itemsTypeIDSeparator].equipedItemID;

        OutfitItemData itemData = GetItem(itemID);
        if (itemData.state == OutfitItemPurchaseState.unlocked)
        {
            items[lastEquipedItemID / itemsTypeIDSeparator].itemsData[lastEquipedItemID % itemsTypeIDSeparator].state = OutfitItemPurchaseState.unlocked;
            items[itemID / itemsTypeIDSeparator].equipedItemID = itemID;
            SaveData();
            UpdateData();
        }else if (itemData.state == OutfitItemPurchaseState.locked)
        {
            AdManager.instance.ShowRewarded(new RewardedParams()
            {
                placement = "outfit",
                callback = (result) =>
                {
                    if (result == RewardedResult.complete)
                    {
                        // The remaining count comes from PlayerPrefs first, so progress carries
                        // over between sessions. For example, an item needing 3 ads stores 2 after
                        // the first completed video, and when the count reaches 0 the item is
                        // equipped and the old equipped item is demoted.
                        int adsLeft = PlayerPrefs.GetInt("item-ads-" + items[itemID / itemsTypeIDSeparator].itemsData[itemID % itemsTypeIDSeparator].outfitItemID,
                            items[itemID / itemsTypeIDSeparator].itemsData[itemID % itemsTypeIDSeparator].adsAmount);
                        adsLeft -= 1;
                        if (adsLeft <= 0)
                        {
                            items[itemID / itemsTypeIDSeparator].itemsData[itemID % itemsTypeIDSeparator].adsAmount = 0;
                            items[itemID / itemsTypeIDSeparator].itemsData[itemID % itemsTypeIDSeparator].state = OutfitItemPurchaseState.equiped;
                            items[lastEquipedItemID / itemsTypeIDSeparator].itemsData[lastEquipedItemID % itemsTypeIDSeparator].state = OutfitItemPurchaseState.unlocked;
                            items[itemID / itemsTypeIDSeparator].equipedItemID = itemID;
                            items[itemID / itemsTypeIDSeparator].selectedItemID = itemID;
                        }
                        else
                        {
                            items[itemID / itemsTypeIDSeparator].itemsData[itemID % itemsTypeIDSeparator].adsAmount = adsLeft;
                        }
                        // Each completed ad is saved before UpdateData reloads the data; any other
                        // result only shows an error notice and changes nothing.
                        SaveData();
                        UpdateData();
                    }
                    else
                    {
                        DialogWindow.instance.ShowDefaultNotification("Video error! Try later.", "OK", () => { });
                    }
                }
            });
        }
    }

    /// <summary>
    /// Money is checked before the confirm dialog opens, but it is only taken in the "Yes" action.
    /// For example, 500 money and a price of 300 leaves 200, and the item is then marked equipped,
    /// selected and saved. Choosing "No" changes nothing.
    /// </summary>
    public void PurchaseSelectedItem()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
        int itemID = items[currentItemTypeID].selectedItemID;
        int lastEquipedItemID = items[itemID / itemsTypeIDSeparator].equipedItemID;
        OutfitItemData itemData = GetItem(itemID);
        if(itemData.state == OutfitItemPurchaseState.unlocked)
        {
            items[lastEquipedItemID / itemsTypeIDSeparator].itemsData[lastEquipedItemID % itemsTypeIDSeparator].state = OutfitItemPurchaseState.unlocked;
            items[itemID / itemsTypeIDSeparator].equipedItemID = itemID;
            SaveData();
            UpdateData();
        }else if (itemData.state == OutfitItemPurchaseState.locked)
        {
            if (Economy.instance.money >= itemData.price)
            {
                DialogWindow.instance.ShowWindow("BUY?",
                    new DialogButtonSettings()
                    {
                        buttonText = "No",
                        buttonColor = DialogWindow.instance.defaultNoColor,
                        action = () =>
                        {
                        }
                    },
                    new DialogButtonSettings()
                    {
                        buttonText = "Yes",
                        buttonColor = DialogWindow.instance.defaultYesColor,
                        action = () =>
                        {
                            Economy.instance.money -= itemData.price;
                            items[itemID / itemsTypeIDSeparator].itemsData[itemID % itemsTypeIDSeparator].state = OutfitItemPurchaseState.equiped;
                            items[lastEquipedItemID / itemsTypeIDSeparator].itemsData[lastEquipedItemID % itemsTypeIDSeparator].state = OutfitItemPurchaseState.unlocked;
                            items[itemID / itemsTypeIDSeparator].equipedItemID = itemID;
                            items[itemID / itemsTypeIDSeparator].selectedItemID = itemID;
                            SaveData();
                            UpdateData();
                            SinglentonMonoBehaviour<EffectsManager>.instance.PlayPurchaseSound();
                        }
                    }
                );
            }
            else
            {
                DialogWindow.instance.ShowDefaultNotification("Don't have enough money!", "OK", () => { });
            }
        }
    }

    /// <summary>
    /// Linear search by itemID; returns null when no button matches.
    /// </summary>
    public OutfitItemButton GetButton(int id)
    {
        for (int i = 0; i < outfitItemButtons.Length; i++)
        {
            if (outfitItemButtons[i].itemID == id)
            {
                return outfitItemButtons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Decodes a packed ID with no range checks; for example, 105 reads items[1].itemsData[5].
    /// </summary>
    public OutfitItemData GetItem(int id)
    {
        return items[id / itemsTypeIDSeparator].itemsData[id % itemsTypeIDSeparator];
    }

    /// <summary>
    /// Maps a position in the flat list of all items, type by type, to its item. For example, with
    /// 5 items in type 0 and 4 in type 1, order 7 is reduced by 5 to 2 and returns
    /// items[1].itemsData[2]. Positions past the end return a new empty OutfitItemData.
    /// </summary>
    public OutfitItemData GetItemByOrder(int orderID)
    {
        if(orderID >= items[0].itemsData.Length)
        {
            int current = orderID;
            int currentType = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if(current < items[i].itemsData.Length)
                {
                    return items[currentType].itemsData[current];
                }
                else
                {
                    current -= items[i].itemsData.Length;
                }
                currentType += 1;
            }
            return new OutfitItemData();
        }
        else
        {
            return GetItem(orderID);
        }
    }

    /// <summary>
    /// The groups are only toggled when the type really changes, but everything else runs every
    /// time. This includes copying the old scroll position to the new list and resetting both
    /// types' selections to their equipped items.
    /// </summary>
    public void SwitchToItemType(int typeID)
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
        if (typeID != currentItemTypeID)
        {
            itemTypeGroups[currentItemTypeID].SetActive(false);
            itemTypeGroups[typeID].SetActive(true);
        }
        scrollRects[typeID].verticalNormalizedPosition = scrollRects[currentItemTypeID].verticalNormalizedPosition;
        items[currentItemTypeID].selectedItemID = items[currentItemTypeID].equipedItemID;
        items[typeID].selectedItemID = items[typeID].equipedItemID;
        // The active tab is moved last among its siblings so it draws on top of the others, and it
        // gets the on color and a click animation.
        itemTypeSwitches[currentItemTypeID].SetAsFirstSibling();
        itemTypeSwitches[currentItemTypeID].GetComponent<Image>().color = switchOffColor;
        itemTypeSwitches[typeID].SetAsLastSibling();
        itemTypeSwitches[typeID].GetComponent<Image>().color = switchOnColor;
        SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(itemTypeSwitches[typeID].transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(itemTypeSwitches[typeID].transform.localScale));

        // The current type must be updated before UpdateData, because UpdateGraphics draws the
        // buttons for currentItemTypeID.
        currentItemTypeID = typeID;
        UpdateData();
    }

    /// <summary>
    /// Property index 0 total divided by its maximum; the three percent getters recompute both
    /// arrays on each call.
    /// </summary>
    public float GetBulletProtectionPercent()
    {
        float[] values = CalculateCurrentItemsProperties();
        float[] maxValues = CalculateMaxPropertyValues();
        return values[0] / maxValues[0];
    }

    public float GetCollisionProtectionPercent()
    {
        float[] values = CalculateCurrentItemsProperties();
        float[] maxValues = CalculateMaxPropertyValues();
        return values[1] / maxValues[1];
    }

    /// <summary>
    /// Maps each type index to property index 2 of that type's equipped item, not its selected one.
    /// </summary>
    public Dictionary<int, float> GetWeights()
    {
        Dictionary<int, float> result = new Dictionary<int, float>();
        for (int i = 0; i < items.Count; i++)
        {
            result.Add(i,GetItem(items[i].equipedItemID).properties[2].GetValue());
        }
        return result;
    }

    public float GetAgilityPercent()
    {
        float[] values = CalculateCurrentItemsProperties();
        float[] maxValues = CalculateMaxPropertyValues();
        return values[3] / maxValues[3];
    }

    /// <summary>
    /// Sums each selected item's properties by position into four slots, so every item's properties
    /// must share the same order and number at most four.
    /// </summary>
    private float[] CalculateCurrentItemsProperties()
    {
        float[] result = new float[4];
        for ( int i = 0; i < items.Count; i++)
        {
            OutfitItemData item = GetItem(items[i].selectedItemID);
            for (int j = 0; j < item.properties.Count; j++)
            {
                result[j] += item.properties[j].GetValue();
            }
        }
        return result;
    }

    /// <summary>
    /// For each type, it finds the highest value of every property across that type's items, then
    /// adds these maxima over all types. For example, two types whose strongest bullet values are
    /// 10 and 20 give a maximum of 30, so a total bar reaches 1 only when the strongest item of
    /// every type is selected for that property.
    /// </summary>
    private float[] CalculateMaxPropertyValues()
    {
        int propertiesCount = 4;
        bool[] bools = new bool[propertiesCount];
        string[] names = SinglentonMonoBehaviour<GameData>.instance.outfitItemsPropertiesNames;
        float[] result = new float[propertiesCount];
        for (int i = 0; i < items.Count; i++)
        {
            bools = new bool[propertiesCount];
            float[] values = new float[propertiesCount];
            for (int j = 0; j < propertiesCount; j++)
            {
                int maxId = -1;
                float maxValue = float.MinValue;
                for (int z = 0; z < items[i].itemsData.Length; z++)
                {
                    for (int k = 0; k < items[i].itemsData.Length; k++)
                    {
                        if(items[i].itemsData[k].properties[j].GetValue() > maxValue)
                        {
                            maxValue = items[i].itemsData[k].properties[j].GetValue();
                            maxId = k;
                        }
                    }
                }
                values[j] = maxValue;
            }

            for (int j = 0; j < result.Length; j++)
            {
                result[j] += values[j];
            }
        }
        return result;
    }
}
