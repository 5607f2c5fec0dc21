// Level scene: the shop canvases as the scene held them: stunt shop, outfit shop, weapon and
// special-equipment menus and the dialog, with their content and buttons joined to the game's handlers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Shops
{
    /// <summary>
    /// The prefab holder is made inactive before anything is built under it, so the outfit item
    /// prefabs and each preview's weapon, jetpack, grabbable, anchor and skeleton prefabs stay
    /// inactive.
    /// </summary>
    public static void Build(CanvasController cc)
    {
        Transform prefabs = Wiring.Obj("ShopPrefabs", null).transform;
        prefabs.gameObject.SetActive(false);
        Dialog(cc.dialogWindow);
        Stunts(cc, prefabs);
        Outfit(cc, prefabs);
        Weapons(cc, prefabs);
        Equipment(cc);
        InGame(cc);
    }

    // The in-game stunt buttons are listed on the screen like the other buttons; the rope's
    // shorten and stretch buttons show while the hook holds.
    static void InGame(CanvasController cc)
    {
        InGameCanvas ig = cc.inGameCanvas;
        // Each in-game stunt button gets an Image and a Button component.
        foreach (InGameStuntButton b in ig.inGameStuntButtons)
        {
            b.gameObject.AddComponent<Image>();
            b.gameObject.AddComponent<Button>();
        }
        ig.hookShortenButton.gameObject.SetActive(false);
        ig.hookStretchButton.gameObject.SetActive(false);
        foreach (SpecialEquipmentInGameButton b in cc.beforeGameCanvas.buttons)
        {
            Wiring.Label("Text", b.lockGroup.transform, "locked");
            Wiring.Label("Text", b.selectedButtonGroup.transform, "selected");
        }
    }

    // A stickman for a menu's preview: the player's rig without the player's and enemy's parts.
    static SController Preview(Transform parent, Transform prefabs)
    {
        // Build makes the full rig, so each preview also adds its own weapon, jetpack, grabbable,
        // anchor and skeleton prefabs under `prefabs`; three menus call this, giving three sets.
        Transform t = PlayerPrefab.Build(parent, "preview", prefabs);
        foreach (System.Type type in new[] { typeof(EnemyWeaponController), typeof(SEnemy), typeof(VehicleRider), typeof(SStageHandler), typeof(SPlayer) })
        {
            // The listed components come off one by one in this order, leaving the controller with
            // the physics, animation, IK, weapon and equipment parts.
            Object.DestroyImmediate(t.GetComponent(type));
        }
        SController c = t.GetComponent<SController>();
        // Gives the physics controller a fresh, empty graphics list.
        c.physicsController.allGraphics = new List<SpriteRenderer>();
        return c;
    }

    // A shop button's purchase look holds its price or ads count; its state groups say what they show.
    static void Looks(Text price, GameObject money, Text ads, GameObject rewarded, GameObject locked, GameObject equiped)
    {
        // SetParent with false keeps local values: the price text goes into the money group and
        // the ads count into the rewarded group.
        price.transform.SetParent(money.transform, false);
        ads.transform.SetParent(rewarded.transform, false);
        Wiring.Label("Text", locked.transform, "locked");
        Wiring.Label("Text", equiped.transform, "equipped");
    }

    static void Dialog(DialogWindow d)
    {
        // The groups' roots get these names before MenuScene.Dialog wires up the window.
        d.singleButtonGroup.groupRoot.name = "singleButtonGroup";
        d.doubleButtonGroup.groupRoot.name = "doubleButtonGroup";
        MenuScene.Dialog(d, d.gameObject, d.singleButtonGroup.groupRoot, d.doubleButtonGroup.groupRoot);
    }

    static void Stunts(CanvasController cc, Transform prefabs)
    {
        StuntShopManager shop = cc.stuntShopCanvas;
        Transform t = shop.transform;
        shop.menuRoot = shop.gameObject;
        shop.dragBack.gameObject.SetActive(false);
        shop.stuntsMenuController.controller = Preview(shop.stuntsMenuController.transform, prefabs);
        // The stunt preview starts hidden.
        shop.stuntsMenuController.controller.gameObject.SetActive(false);
        shop.stuntsMenuController.fanRotateSpeed = 90;
        Wiring.Button(Wiring.Ui("closeButton", t), () => cc.ActivateStuntsMenu(false));
        for (int i = 0; i < shop.stuntCells.Count; i++)
        {
            ShopStuntInventoryCell cell = shop.stuntCells[i];
            // Cells line up 120 apart along x, so cell 0 is at 0 and cell 3 at 360; each blocked
            // group starts hidden.
            cell.rectTransform.anchoredPosition = new Vector2(i * 120, 0);
            cell.blockedGroup.SetActive(false);
            int id = i;
            // Cells 0 and 1 get no unlock button. `id` is copied because otherwise every lambda
            // would share the one loop variable and unlock the cell after the last.
            if (i > 1) Wiring.Button(Wiring.Ui("unlockButton", cell.blockedGroup.transform), () => shop.UnlockCellSlot(id));
        }
        List<StuntInfo> stunts = Content.Stunts();
        for (int i = 0; i < shop.stuntButtons.Count; i++)
        {
            ShopStuntButton b = shop.stuntButtons[i];
            ((RectTransform)b.transform).anchoredPosition = new Vector2(i * 120, -300);
            // Find returns null when no stunt in Content.Stunts has the button's stuntName, and
            // reading its name then throws, so every button's stunt must be in that list. Button i
            // sits at x i·120, 300 below the cells.
            Wiring.Label("name", b.transform, stunts.Find(s => s.technicalStuntName == b.stuntName).userStuntName);
        }
    }

    static void Outfit(CanvasController cc, Transform prefabs)
    {
        OutfitCanvasManager o = cc.outfitCanvasManager;
        Transform t = o.transform;
        o.switchOffColor = Color.gray;
        o.switchOnColor = Color.white;
        // Only the preview's animation controller is kept.
        o.animationController = Preview(t, prefabs).animationController;
        Wiring.Button(Wiring.Ui("closeButton", t), () => cc.ActivateOutfitMenu(false));
        // Owned and locked items both call PurchaseSelectedItem; only the labels differ.
        Wiring.Label("Text", Wiring.Button(o.unlockedItemBuyButton, o.PurchaseSelectedItem).transform, "Equip");
        Wiring.Label("Text", Wiring.Button(o.lockedItemBuyButton, o.PurchaseSelectedItem).transform, "Buy");
        Wiring.Label("Text", Wiring.Button(o.rewardedPurchaseButton, o.PurchaseSelectedItemRewarded).transform, "Watch ad");
        o.leftAdsCount.transform.SetParent(o.rewardedPurchaseButton.transform, false);

        // The item type picks its limb by index modulo 2: type 0 gets head, type 1 spine1, and
        // type 2 head again.
        string[] limbs = { "head", "spine1" };
        var buttons = new List<OutfitItemButton>();
        for (int type = 0; type < o.items.Count; type++)
        {
            o.selectionFrames[type].gameObject.AddComponent<Image>();
            // Only type 0's group starts shown.
            o.itemTypeGroups[type].SetActive(type == 0);
            Wiring.Label("Text", o.itemTypeSwitches[type], o.items[type].typeName);
            foreach (OutfitItemData item in o.items[type].itemsData)
            {
                // An ID that is a multiple of 100 gets no prefab, and the last two digits also
                // place the button: ID 200 sits at x 0 with no prefab, ID 203 at x 360 with one.
                if (item.outfitItemID % 100 != 0)
                {
                    GameObject prefab = Wiring.Obj(item.outfitItemName, prefabs);
                    prefab.AddComponent<SpriteRenderer>();
                    prefab.AddComponent<OutfitItem>().targetLimbName = limbs[type % limbs.Length];
                    item.outfitPrefab = prefab.transform;
                }
                Button button = Wiring.Button(Wiring.Ui("item" + item.outfitItemID, o.contentHolders[type]), null);
                OutfitItemButton b = button.gameObject.AddComponent<OutfitItemButton>();
                b.manager = o;
                b.itemID = item.outfitItemID;
                Wiring.Fill(b);
                // This is set after Fill, so null is the value that stays.
                b.buttonsSorter = null;
                Looks(b.itemPriceText, b.moneyPurchaseGroup, b.adsCountText, b.adPurhcaseGroup, b.lockImage.gameObject, b.equipedImage.gameObject);
                ((RectTransform)b.transform).anchoredPosition = new Vector2(item.outfitItemID % 100 * 120, 0);
                Wiring.Label("name", b.transform, item.outfitItemName);
                button.onClick.AddListener(b.HandleClick);
                buttons.Add(b);
            }
        }
        o.outfitItemButtons = buttons.ToArray();

        // For each property name from the GameData singleton, this adds a text displayer named
        // after it and a bar named "total_" plus the name, whose value rect gets an image and a
        // 100 by 10 size.
        string[] names = SinglentonMonoBehaviour<GameData>.instance.outfitItemsPropertiesNames;
        foreach (string name in names)
        {
            OutfitTextPropertyDisplayer text = Wiring.Ui<OutfitTextPropertyDisplayer>(name, t);
            text.propertyName = name;
            Wiring.Fill(text);
            // Both displayer lists are only added to here, so they must already exist.
            o.propertyDisplayers.Add(text);
            OutfitBarPropertyDisplayer bar = Wiring.Ui<OutfitBarPropertyDisplayer>("total_" + name, t);
            bar.propertyName = name;
            Wiring.Fill(bar);
            bar.propertyValueRect.gameObject.AddComponent<Image>();
            bar.propertyValueRect.sizeDelta = new Vector2(100, 10);
            o.totalPropertyDisplayers.Add(bar);
        }
    }

    static void Weapons(CanvasController cc, Transform prefabs)
    {
        WeaponMenu m = cc.weaponMenu;
        Transform t = m.transform;
        m.canvasRoot = m.gameObject;
        // The preview sits under the camera preview group, and its weapon controller's prefab list
        // is where the units find their prefabs.
        m.previewController = Preview(m.cameraPreviewGroup.transform, prefabs);
        m.weaponUnits = Content.WeaponUnits();
        Wiring.Button(Wiring.Ui("closeButton", t), () => cc.ActivateWeaponMenu(false));
        Purchase(m.purchaseButton, m.moneyPurchaseButton, m.rewardedPurchaseButton, m.weaponPriceText, m.weaponLeftAdsText, m.PurchaseButtonClick);
        foreach (WeaponMenuUnit unit in m.weaponUnits)
        {
            WeaponSpawnPrefab spawn = m.previewController.weaponController.prefabs.Find(w => w.weaponName == unit.weaponName);
            // A unit whose weaponName is none of PlayerPrefab.WeaponNames gets a null prefab.
            unit.prefab = spawn == null ? null : spawn.weaponPrefab;
            Button button = Wiring.Button(Wiring.Ui("weapon_" + unit.weaponName, t), null);
            WeaponMenuButton b = button.gameObject.AddComponent<WeaponMenuButton>();
            b.weaponName = unit.weaponName;
            b.weaponMenu = m;
            Wiring.Fill(b);
            Looks(b.priceText, b.moneyPurchaseGroup, b.leftAdsCountText, b.rewardedPurchaseGroup, b.lockedGroup, b.equipedGroup);
            Wiring.Label("name", b.transform, unit.weaponDisplayName);
            button.onClick.AddListener(b.HandleClick);
            unit.button = b;
        }
    }

    static void Equipment(CanvasController cc)
    {
        SpecialEquipmentMenu m = cc.specialEquipmentMenu;
        Transform t = m.transform;
        m.canvasRoot = m.gameObject;
        // Unlike the weapon menu, no preview stickman is built here.
        m.equipmentUnits = Content.EquipmentUnits();
        Wiring.Button(Wiring.Ui("closeButton", t), () => cc.ActivateSpecialEquipmentMenu(false));
        Purchase(m.purchaseButton, m.moneyPurchaseButton, m.rewardedPurchaseButton, m.equipmentPriceText, m.equipmentLeftAdsText, m.PurchaseButtonClick);
        foreach (SpecialEquipmentMenuUnit unit in m.equipmentUnits)
        {
            Button button = Wiring.Button(Wiring.Ui("equipment_" + unit.equipmentName, t), null);
            SpecialEquipmentButton b = button.gameObject.AddComponent<SpecialEquipmentButton>();
            b.equipmentName = unit.equipmentName;
            b.equipmentMenu = m;
            Wiring.Fill(b);
            Looks(b.priceText, b.moneyPurchaseGroup, b.leftAdsCountText, b.rewardedPurchaseGroup, b.lockedGroup, b.equipedGroup);
            Wiring.Label("name", b.transform, unit.equipmentDisplayName);
            button.onClick.AddListener(b.HandleClick);
            unit.button = b;
        }
    }

    // The purchase button holds its two looks (money with the price, ads with the count left).
    static void Purchase(GameObject button, GameObject money, GameObject rewarded, Text price, Text ads, UnityEngine.Events.UnityAction click)
    {
        // Both looks go under the purchase button and the price and ads texts under them; then
        // each look gets its label.
        Wiring.Button(button, click);
        money.transform.SetParent(button.transform, false);
        rewarded.transform.SetParent(button.transform, false);
        price.transform.SetParent(money.transform, false);
        ads.transform.SetParent(rewarded.transform, false);
        Wiring.Label("Text", money.transform, "Buy");
        Wiring.Label("Text", rewarded.transform, "Watch ad");
    }
}
