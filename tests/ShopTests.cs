// The shops and the equipment in a level, through the host's level scene.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    const string Yes = "click Canvas/dialogWindow/doubleButtonGroup/Button1";
    const string Ok = "click Canvas/dialogWindow/singleButtonGroup/Button0";
    const string DialogText = "Canvas/dialogWindow/dialogText: ";

    // What a command prints, then the screen after it.
    static string Screen(string command)
    {
        return Run(command) + "\n" + Run("show");
    }

    static void StartGame()
    {
        Wait(1.2f);
        RunAndJump();
        Wait(0.5f);
    }

    [Fact]
    public void S1_StuntShopBuysEquipsSwapsUnequipsAndFeedsTheInGameButtons()
    {
        const string S = "Canvas/stuntShopCanvas/";
        BuyLevel("Parkour", 3);
        Earn(500);
        Run("load Level3");
        Wait(0.5f);
        Run("click Canvas/beforeGameCanvas/stuntMenuButton");
        Wait(0.5f);

        // A tap in the freshly opened shop selects a stunt: its info shows and nothing is asked.
        Run("down " + S + "stunt_stunt_twist_0");
        string tapped = Screen("up " + S + "stunt_stunt_twist_0");
        Assert.Contains(S + "stuntNameText: Twist", tapped);
        Assert.DoesNotContain("dialogText", tapped);
        Wait(0.5f);

        // Twist (150) dropped on the cell holding Flip: asked, bought, Flip goes back to the shop.
        Run("down " + S + "stunt_stunt_twist_0");
        Run("enter " + S + "cell1");
        Assert.Contains(DialogText + "Do you want to purchase stunt_twist_0 stunt for 150$ ?", Screen("up " + S + "stunt_stunt_twist_0"));
        string shown = Run(Yes);
        Assert.Contains("sound: purchase", shown);
        Assert.Equal(350, Economy.instance.money);
        Assert.Contains(S + "stuntPriceText: 150$", Run("show"));
        Assert.Equal(1, PlayerPrefs.GetInt("purchase_stunt_twist_0"));
        Assert.Equal("stunt_twist_0", PlayerPrefs.GetString("cell_1"));

        // Stretch dragged from its cell onto Twist's: the two swap, Stretch moving.
        Run("exit " + S + "cell1");
        Run("down " + S + "cell0");
        Run("exit " + S + "cell0");
        Run("enter " + S + "cell1");
        Run("up " + S + "cell0");
        StuntShopManager shop = StuntShopManager.FindObjectOfType<StuntShopManager>();
        Assert.NotNull(shop.GetStuntButton("stunt_stretch_0").motionCoroutine);
        Assert.Equal("stunt_twist_0", PlayerPrefs.GetString("cell_0"));
        Assert.Equal("stunt_stretch_0", PlayerPrefs.GetString("cell_1"));

        // Stretch dragged out onto the drag-back: unequipped. Slot 2 unlocked.
        Run("exit " + S + "cell1");
        Run("down " + S + "cell1");
        Run("exit " + S + "cell1");
        Run("enter " + S + "dragBack");
        Run("up " + S + "cell1");
        Assert.Equal("none", PlayerPrefs.GetString("cell_1"));
        Run("click " + S + "cell2/blockedGroup/unlockButton");
        Assert.Equal("unlocked", PlayerPrefs.GetString("cell_slot_2"));

        Run("click " + S + "closeButton");
        Wait(0.5f);
        Assert.False(Find("Canvas/stuntShopCanvas").activeSelf);
        Assert.False(Find("Canvas/stuntShopCanvas/cell2/blockedGroup").activeSelf);

        StartGame();
        shown = Run("show");
        Assert.Contains("Canvas/inGameCanvas/stuntButton0/stuntIconImage [image, sprite stunt_twist_0]", shown);
        Assert.DoesNotContain("Canvas/inGameCanvas/stuntButton1", shown);
        Run("down Canvas/inGameCanvas/stuntButton0");
        Assert.Matches(@"\nPlayer\(Clone\): .*, playing stunt_twist_0", Run("show"));
    }

    [Fact]
    public void S2_X2_OutfitShopPreviewsBuysAndDressesThePlayer()
    {
        const string O = "Canvas/outfitCanvasManager/";
        BuyLevel("Campaign", 2);
        Run("load Level2");
        Wait(0.5f);
        Run("click Canvas/beforeGameCanvas/outfitMenuButton");
        Wait(0.5f);
        string shown = Run("click " + O + "group0/content/item1");
        Assert.Contains("sound: click", shown);
        shown = Run("show");
        Assert.Contains(O + "itemNameText: Helmet", shown);
        Assert.Contains(O + "itemPriceText: 200$", shown);
        Assert.Contains(O + "collision_protection/propertyValueText: 0.40", shown);
        Assert.Contains(O + "group0/content/item1/moneyPurchaseGroup/itemPriceText: 200$", shown);
        OutfitCanvasManager outfit = Find<OutfitCanvasManager>("Canvas/outfitCanvasManager");
        Assert.Equal("Helmet(Clone)", outfit.currentModelEquipedItems[0].name);

        Assert.Contains(DialogText + "BUY?", Screen("click " + O + "lockedItemBuyButton"));
        Run(Yes);
        Assert.Equal(100, Economy.instance.money);
        Assert.Equal(1, PlayerPrefs.GetInt("type_item_0"));
        Assert.Equal((int)OutfitItemPurchaseState.equiped, PlayerPrefs.GetInt("outfit_items_1"));

        // The cap wants ads: the stand-in has none. The vest costs more than is left.
        Run("click " + O + "group0/content/item2");
        Assert.Contains(DialogText + "Video error! Try later.", Screen("click " + O + "rewardedPurchaseButton"));
        Run(Ok);
        Assert.Equal(2, PlayerPrefs.GetInt("item-ads-2"));
        Run("click " + O + "tab1");
        Run("click " + O + "group1/content/item101");
        // Its notice holds one OK button, which closes it.
        string notice = Screen("click " + O + "lockedItemBuyButton");
        Assert.Contains(DialogText + "Don't have enough money!", notice);
        Assert.Contains("Canvas/dialogWindow/singleButtonGroup/Button0/Text: OK", notice);
        Assert.DoesNotContain("doubleButtonGroup", notice);
        Run(Ok);
        Wait(0.4f);
        Assert.DoesNotContain("dialogWindow/", Run("show"));

        Run("click " + O + "closeButton");
        Wait(0.5f);
        Assert.Matches(@"\nPlayer\(Clone\): .*, wears Helmet(\n|$)", Run("show"));
    }

    [Fact]
    public void S3_WeaponMenuBuysEquipsAndShowsTheShootButton()
    {
        const string W = "Canvas/weaponMenu/";
        BuyLevel("Campaign", 2);
        Run("load Level2");
        Wait(0.5f);
        Run("click Canvas/beforeGameCanvas/weaponMenuButton");
        Wait(0.5f);
        Run("click " + W + "weapon_rifle");
        Assert.Contains(W + "purchaseButton/moneyPurchaseButton/weaponPriceText: 300$", Run("show"));
        Assert.Contains(DialogText + "BUY?", Screen("click " + W + "purchaseButton"));
        Run(Yes);
        Assert.Equal(0, Economy.instance.money);
        Assert.Equal("rifle", PlayerPrefs.GetString("current-weapon"));
        Assert.Equal(2, PlayerPrefs.GetInt("weapon-purchase-staterifle"));
        Assert.Contains(W + "weapon_rifle/equipedGroup/Text: equipped", Run("show"));

        Run("click " + W + "weapon_shotgun");
        Assert.Contains(DialogText + "Video ad error!", Screen("click " + W + "purchaseButton"));
        Run(Ok);
        Assert.False(PlayerPrefs.HasKey("weapon-left-adsshotgun"));

        // Armed Rooftops, which needs a weapon, can now be bought.
        BuyLevel("Campaign", 1);
        Run("load Level1");
        StartGame();
        Assert.True(Find("Canvas/inGameCanvas/activateShootModeButton").activeSelf);
    }

    [Fact]
    public void S4_SpecialEquipmentMenuAndChooser()
    {
        const string E = "Canvas/specialEquipmentMenu/";
        BuyWeapon("rifle", 300); // High Tower, which shows the auto-grab buttons, needs a weapon
        BuyLevel("Parkour", 10);
        Earn(250);
        int money = Economy.instance.money;
        Run("load Level2");
        Wait(0.5f);
        Assert.DoesNotContain("chooseNoneButton/lock", Run("show"));
        Run("click Canvas/beforeGameCanvas/specialEquipmentButton");
        Wait(0.5f);
        Run("click " + E + "equipment_jetpack");
        Assert.Contains(DialogText + "BUY?", Screen("click " + E + "purchaseButton"));
        Run(Yes);
        Assert.Equal(money - 250, Economy.instance.money);
        Assert.Equal("jetpack", PlayerPrefs.GetString("current-special-equipment"));

        // The parachute's "ads" are counted per press, with no ad shown.
        Run("click " + E + "equipment_parachute");
        Run("click " + E + "purchaseButton");
        Assert.Equal(1, PlayerPrefs.GetInt("special-equipment-left-adsparachute"));
        Run("click " + E + "purchaseButton");
        Assert.Equal("parachute", PlayerPrefs.GetString("current-special-equipment"));
        Assert.Equal(1, PlayerPrefs.GetInt("special-equipment-purchasejetpack"));
        Run("click " + E + "closeButton");
        Wait(0.5f);

        // The chooser takes owned equipment only.
        Run("click Canvas/beforeGameCanvas/chooseJetpackButton");
        Assert.Equal("jetpack", PlayerPrefs.GetString("current-special-equipment"));
        Run("click Canvas/beforeGameCanvas/chooseHookButton");
        Assert.Equal("jetpack", PlayerPrefs.GetString("current-special-equipment"));
        string shown = Run("show");
        Assert.Contains("Canvas/beforeGameCanvas/chooseJetpackButton/selected/Text: selected", shown);
        Assert.Contains("Canvas/beforeGameCanvas/chosedButtonUsesAmountText: 1", shown);

        // Auto-grab, shown from level ID 10 on: off before the game drops the equipment; the in-game toggle turns it on.
        Run("load Level4");
        Wait(0.5f);
        Run("click Canvas/beforeGameCanvas/autoGrabButton");
        Assert.Equal(0, PlayerPrefs.GetInt("autoGrab"));
        Assert.Equal("none", PlayerPrefs.GetString("current-special-equipment"));
        Assert.False(SPlayer.instance.controller.controllerSettings.useAutoGrab);
        StartGame();
        Run("click Canvas/inGameCanvas/inGameAutoGrabButton");
        Assert.Equal(1, PlayerPrefs.GetInt("autoGrab"));
        Assert.True(SPlayer.instance.controller.controllerSettings.useAutoGrab);
    }

    // Equipment in the parkour level, used in the forced jump's flight under the level's ceiling: the jetpack
    // lifts the player while its fuel lasts, the parachute holds the fall back, the hook's rope holds the player
    // swinging below it and shortens and stretches; each use counts down.
    [Fact]
    public void S5_EquipmentCarriesSlowsAndHoldsThePlayer()
    {
        const string I = "Canvas/inGameCanvas/";
        const string E = "specialEquipmentMenu/";
        BuyInShop("specialEquipmentButton", E + "equipment_jetpack", E + "purchaseButton", 250);
        BuyInShop("specialEquipmentButton", E + "equipment_parachute", E + "purchaseButton", 0, 2); // two presses, no ad
        BuyInShop("specialEquipmentButton", E + "equipment_hook", E + "purchaseButton", 4000);
        BuyLevel("Parkour", 3);
        Transform root = null;
        System.Action<string> fly = e =>
        {
            Run("load Level3");
            Wait(0.5f);
            Run("click Canvas/beforeGameCanvas/choose" + e + "Button");
            Wait(0.7f);
            RunAndJump();
            Wait(0.2f);
            Run("click " + I + "activate" + e + "Button");
            root = SPlayer.instance.controller.physicsController.physicsLimbs[0].t;
        };

        // The jetpack thrusts while a rotate button is held (up and to the left for the left one).
        fly("Jetpack");
        Assert.Contains(I + "currentJetpackUsesCount: 0", Run("show"));
        float y = root.position.y;
        Run("down " + I + "rotateLeftButton");
        Wait(1.5f);
        Assert.True(root.position.y > y + 3, "jetpack at " + root.position);
        Assert.Matches(@"\nPlayer\(Clone\): [^\n]*, health 100/100", Run("show")); // carried, unhurt
        Wait(1f);
        y = root.position.y;
        Wait(1f);
        Assert.True(root.position.y < y - 1, "no fuel at " + root.position);

        // Free fall would drop about 12 m in the second measured.
        fly("Parachute");
        Assert.Contains(I + "currentParachuteUsesCount: 0", Run("show"));
        Wait(0.5f);
        y = root.position.y;
        Wait(1f);
        Assert.True(root.position.y > y - 7, "parachute from " + y + " to " + root.position);

        fly("Hook");
        Assert.Contains(I + "currentHookUsesCount: 2", Run("show"));
        HookController hook = SPlayer.instance.controller.specialEquipmentHolder.hookController;
        Vector3 handle = hook.hookHandle.position;
        Wait(1.5f);
        float swing = root.position.x - handle.x;
        Wait(1.5f);
        Assert.True(swing > 0.5f && root.position.x - handle.x < swing - 0.5f, "swing " + swing + " to " + (root.position.x - handle.x));
        Assert.True((root.position - handle).magnitude < 2, "hanging at " + root.position);
        // Held, the rope changes at its speed in game time (once a frame): the ratio of change to speed x time is near 1.
        System.Func<string, float> hold = button =>
        {
            float rope = hook.hookConnection.connectedAnchor.magnitude, start = Time.time;
            Run("down " + I + button);
            Wait(0.3f);
            Run("up " + I + button);
            return (hook.hookConnection.connectedAnchor.magnitude - rope) / (hook.lengthChangeSpeed * (Time.time - start));
        };
        Assert.InRange(hold("hookShortenButton"), -1.05f, -0.8f);
        Assert.InRange(hold("hookStretchButton"), 0.8f, 1.05f);
        Wait(1.9f);
        Assert.Contains("log: UngrabHook", Run("click " + I + "grabButton"));
    }
}
