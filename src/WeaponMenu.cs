/*
 * Drives a weapon shop screen: a preview character holds the selected weapon, each weapon is
 * locked, unlocked or equipped, and locked ones are sold for money or for a number of rewarded
 * ads. Show opens or closes the screen; opening loads saved states through LoadData and closing
 * saves them back. Clicks and purchases find the matching WeaponMenuUnit through GetWeaponUnit and
 * change its state together with its button's. They then call SaveData, UpdateWeaponInfo to
 * refresh the panel, and EquipWeapon to rebuild the preview.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WeaponMenu : MonoBehaviour
{
    public static WeaponMenu instance;
    public List<WeaponMenuUnit> weaponUnits;

    /// <summary>
    /// Unit shown in the preview and the info panel. It may be locked and can differ from
    /// currentEquipedUnit, which is the one that gets saved.
    /// </summary>
    public WeaponMenuUnit currentSelectedUnit;
    public WeaponMenuUnit currentEquipedUnit;

    public SWeapon currentPreviewedWeapon;
    public SController previewController;

    public GameObject canvasRoot;
    public GameObject cameraPreviewGroup;
    public RectTransform selectionFrame;
    public Text moneyText;
    [Header("WeaponInfo")]
    public Text weaponNameText;
    public Text weaponPriceText;
    public Text weaponLeftAdsText;
    public GameObject purchaseButton;
    public GameObject moneyPurchaseButton;
    public GameObject rewardedPurchaseButton;

    /// <summary>
    /// True from InitializeStart until the next close, so calling Show(true) again while open takes
    /// the lighter InitializeUpdate path.
    /// </summary>
    bool initialized = false;

    public void Show(bool show)
    {
        if (show)
        {
            cameraPreviewGroup.SetActive(true);

            UIAlpha.Lerp(CanvasController.instance.beforeGameCanvas.gameObject, false, 0.3f);
            UIAlpha.Lerp(CanvasController.instance.gameControllerCanvas.gameObject, false, 0.3f);
            CanvasController.instance.ActivateCurrentStageControlls(false);
            UIAlpha.Lerp(canvasRoot.gameObject, true, 0.3f);

            if (initialized)
            {
                InitializeUpdate();
            }
            else
            {
                InitializeStart();
            }

            CanvasController.instance.outfitCanvasManager.ApplyOutfitToPlayer(previewController);
        }
        else
        {
            SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();

            cameraPreviewGroup.SetActive(false);

            UIAlpha.Lerp(CanvasController.instance.beforeGameCanvas.gameObject, true, 0.3f);
            UIAlpha.Lerp(CanvasController.instance.gameControllerCanvas.gameObject, true, 0.3f);
            CanvasController.instance.gameControllerCanvas.UpdateMoneyText();
            CanvasController.instance.ActivateCurrentStageControlls(true);

            UIAlpha.Lerp(canvasRoot.gameObject, false, 0.3f);
            initialized = false;

            // Closing saves currentEquipedUnit, not the selection, so a weapon that was only
            // previewed is not kept.
            SaveData();
        }
    }

    /// <summary>
    /// Reloads saved states and re-equips the selection, which LoadData has just reset to the
    /// equipped unit.
    /// </summary>
    public void InitializeUpdate()
    {
        LoadData();
        EquipWeapon(currentSelectedUnit.weaponName);
        UpdateWeaponInfo();
    }

    /// <summary>
    /// The saved weapon name must match a unit in weaponUnits, because currentEquipedUnit is
    /// dereferenced right after LoadData.
    /// </summary>
    public void InitializeStart()
    {
        initialized = true;
        LoadData();
        currentSelectedUnit = currentEquipedUnit;
        Debug.Log(currentEquipedUnit == null);
        EquipWeapon(currentEquipedUnit.weaponName);
        UpdateWeaponInfo();
    }

    /// <summary>
    /// Runs after every Update in the frame. It updates the preview weapon's IK and position only
    /// while a real weapon (not "none" and with a prefab) is selected.
    /// </summary>
    void LateUpdate()
    {
        if(previewController != null && previewController.weaponController != null && previewController.weaponController.weaponIK != null)
        {
            if (currentSelectedUnit != null && currentSelectedUnit.weaponName != "none" && currentSelectedUnit.prefab != null)
            {
                previewController.weaponController.weaponIK.UpdateWeaponIK();
                previewController.weaponController.weaponIK.UpdateWeaponPosition();
            }
        }
    }

    public void UpdateMoneyText()
    {
        moneyText.text = SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText();
    }

    /// <summary>
    /// Clicking an unlocked weapon equips it and demotes the previously equipped unit, and its
    /// button, to unlocked. A locked or already equipped weapon is only selected for preview. The
    /// button's weaponName must match a unit, and states are saved straight away.
    /// </summary>
    public void WeaponButtonClick(WeaponMenuButton b)
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
        WeaponMenuUnit unit = GetWeaponUnit(b.weaponName);

        if (unit.state == WeaponMenuButtonState.unlocked)
        {
            if (currentEquipedUnit != null && currentEquipedUnit != unit)
            {
                currentEquipedUnit.state = WeaponMenuButtonState.unlocked;
                currentEquipedUnit.button.state = WeaponMenuButtonState.unlocked;
            }

            b.state = WeaponMenuButtonState.equiped;
            unit.state = WeaponMenuButtonState.equiped;
            currentEquipedUnit = unit;
            currentSelectedUnit = unit;

            EquipWeapon(b.weaponName);
        }
        else if (unit.state == WeaponMenuButtonState.locked)
        {
            currentSelectedUnit = unit;
            EquipWeapon(b.weaponName);
        }
        else if (unit.state == WeaponMenuButtonState.equiped)
        {
            currentSelectedUnit = unit;
            EquipWeapon(b.weaponName);
        }

        UpdateWeaponInfo();
        SaveData();
    }

    /// <summary>
    /// SetParent keeps the world pose, so position and scale are reset to sit unscaled at the
    /// button's anchor. As the first sibling, the frame draws behind the button's other children.
    /// </summary>
    public void SelectButton(WeaponMenuButton b)
    {
        selectionFrame.gameObject.SetActive(true);
        selectionFrame.SetParent(b.selectionFrameAnchor.transform);

        selectionFrame.SetAsFirstSibling();

        selectionFrame.anchoredPosition = new Vector2(0, 0);
        selectionFrame.localScale = new Vector3(1, 1, 1);
    }

    public void EquipWeapon(string weaponName)
    {
        EquipWeapon(GetWeaponUnit(weaponName));
    }

    /// <summary>
    /// Always destroys the previous preview first, and wmu must not be null. A "none" unit or one
    /// without a prefab falls back to the "none" unit and plays run-idle with no weapon. Otherwise
    /// a new instance is spawned and handed to the weapon controller and its IK before it is
    /// attached to the preview character.
    /// </summary>
    public void EquipWeapon(WeaponMenuUnit wmu)
    {
        if (currentPreviewedWeapon != null)
        {
            Destroy(currentPreviewedWeapon.gameObject);
        }

        if (wmu.weaponName == "none" || wmu.prefab == null)
        {
            currentSelectedUnit = GetWeaponUnit("none");
            previewController.ikController.ActivateIK(true, SOrientation.none);
            previewController.animationController.PlayRunIdleAnimation();
            currentPreviewedWeapon = null;
        }
        else
        {
            currentSelectedUnit = wmu;

            previewController.ikController.ActivateIK(true, SOrientation.none);

            Transform newWeapon = Instantiate(wmu.prefab);
            currentPreviewedWeapon = newWeapon.GetComponent<SWeapon>();

            previewController.weaponController.currentWeapon = currentPreviewedWeapon;
            previewController.weaponController.weaponIK.currentWeapon = currentPreviewedWeapon;

            // Lengthens the kick-back on the fresh clone, e.g. 0.05 becomes 1.5. Each call
            // instantiates from the prefab, so the factor never compounds across selections.
            currentPreviewedWeapon.kickBackDuration *= 30;

            currentPreviewedWeapon.EquipOnStickman(previewController);
        }
    }

    /// <summary>
    /// Writes the equipped name, then one int per unit under "weapon-purchase-state" plus the
    /// weapon name, then flushes PlayerPrefs. currentEquipedUnit must be set.
    /// </summary>
    public void SaveData()
    {
        SinglentonMonoBehaviour<GameData>.instance.PPSetCurrentWeaponName(currentEquipedUnit.weaponName);

        for(int i = 0; i < weaponUnits.Count; i++)
        {
            PlayerPrefs.SetInt("weapon-purchase-state" + weaponUnits[i].weaponName, (int)weaponUnits[i].state);
        }
        PlayerPrefs.Save();
    }

    public void LoadData()
    {
        string equipedWeaponName = SinglentonMonoBehaviour<GameData>.instance.PPGetCurrentWeaponName();
        Debug.Log(equipedWeaponName);
        currentEquipedUnit = GetWeaponUnit(equipedWeaponName);
        currentSelectedUnit = currentEquipedUnit;

        for (int i = 0; i < weaponUnits.Count; i++)
        {
            // A missing key reads as 0, so every unit starts locked except the first. That one is
            // forced to 2 (equipped) and written back. Below, 0, 1 and 2 map to locked, unlocked
            // and equipped.
            int loadedPurchaseState = PlayerPrefs.GetInt("weapon-purchase-state" + weaponUnits[i].weaponName, 0);

            if(i == 0 && loadedPurchaseState == 0)
            {
                loadedPurchaseState = 2;
                PlayerPrefs.SetInt("weapon-purchase-state" + weaponUnits[i].weaponName, 2);
            }

            if (weaponUnits[i].purchaseType == ItemPurchaseType.rewarded)
            {
                // Ad counts are restored before the button states are set, because assigning
                // button.state triggers UpdateButton, which displays adsCount. The inspector value
                // is the default when nothing has been saved.
                weaponUnits[i].adsCount = PlayerPrefs.GetInt("weapon-left-ads" + weaponUnits[i].weaponName, weaponUnits[i].adsCount);
            }

            // Any stored value other than 0, 1 or 2 leaves the unit's state as it was.
            if (loadedPurchaseState == 0)
            {
                weaponUnits[i].button.state = WeaponMenuButtonState.locked;
                weaponUnits[i].state = WeaponMenuButtonState.locked;
            }
            else if (loadedPurchaseState == 1)
            {
                weaponUnits[i].button.state = WeaponMenuButtonState.unlocked;
                weaponUnits[i].state = WeaponMenuButtonState.unlocked;
            }
            else if (loadedPurchaseState == 2)
            {
                weaponUnits[i].button.state = WeaponMenuButtonState.equiped;
                weaponUnits[i].state = WeaponMenuButtonState.equiped;
            }
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only a locked selection shows the purchase panel, in its money or ads variant depending on
    /// the purchase type; every other state hides it. All stats groups are hidden before the
    /// selected one fades in. The money text is refreshed even when nothing is selected.
    /// </summary>
    public void UpdateWeaponInfo()
    {
        if (currentSelectedUnit != null)
        {
            weaponNameText.text = currentSelectedUnit.weaponDisplayName;

            if (currentSelectedUnit.state == WeaponMenuButtonState.locked)
            {
                if (currentSelectedUnit.purchaseType == ItemPurchaseType.money)
                {
                    purchaseButton.SetActive(true);
                    moneyPurchaseButton.SetActive(true);
                    rewardedPurchaseButton.SetActive(false);

                    weaponPriceText.text = SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText(currentSelectedUnit.price);
                }
                else if (currentSelectedUnit.purchaseType == ItemPurchaseType.rewarded)
                {
                    purchaseButton.SetActive(true);
                    moneyPurchaseButton.SetActive(false);
                    rewardedPurchaseButton.SetActive(true);

                    weaponLeftAdsText.text = currentSelectedUnit.adsCount.ToString();
                }
            }
            else
            {
                purchaseButton.SetActive(false);
            }

            SelectButton(currentSelectedUnit.button);

            for(int i = 0; i < weaponUnits.Count; i++)
            {
                if(weaponUnits[i].statsGroup != null)
                {
                    weaponUnits[i].statsGroup.SetActive(false);
                }
            }

            if(currentSelectedUnit.statsGroup != null)
            {
                UIAlpha.Lerp(currentSelectedUnit.statsGroup, true, 0.1f);
            }
        }

        UpdateMoneyText();
    }

    /// <summary>
    /// Plays the kick-back with the duration that EquipWeapon scaled up for the preview instance.
    /// The preview controller needs a current weapon.
    /// </summary>
    public void ShootPreview()
    {
        previewController.weaponController.currentWeapon.PlayKickBack(previewController.weaponController.currentWeapon.kickBackDuration);
    }

    /// <summary>
    /// The selection is captured in unit, so the dialog or ad callback acts on the weapon that was
    /// selected at click time. A money purchase opens a confirmation only when the balance covers
    /// the price; otherwise nothing further happens.
    /// </summary>
    public void PurchaseButtonClick()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();

        if (currentSelectedUnit == null)
            return;

        SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(purchaseButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(purchaseButton.transform.localScale));

        WeaponMenuUnit unit = currentSelectedUnit;

        if(unit.purchaseType == ItemPurchaseType.money )
        {
            if (Economy.instance.money >= unit.price)
            {
                DialogWindow.instance.ShowWindow("BUY?", new DialogButtonSettings[] { new DialogButtonSettings() {
                    buttonText = "No",
                    buttonColor = DialogWindow.instance.defaultNoColor,
                    action = () => { return; }
                    },  new DialogButtonSettings()
                    {
                        buttonText = "Yes",
                        buttonColor = DialogWindow.instance.defaultYesColor,
                        action = () =>
                        {
                            // Confirming deducts the price, equips the bought weapon while
                            // demoting the previous one, saves, and rebuilds the panel and
                            // preview.
                            Economy.instance.money -= unit.price;

                            if(currentEquipedUnit != currentSelectedUnit)
                            {
                                currentEquipedUnit.state = WeaponMenuButtonState.unlocked;
                                currentEquipedUnit.button.state = WeaponMenuButtonState.unlocked;
                                Debug.Log(213);
                            }

                            unit.state = WeaponMenuButtonState.equiped;
                            unit.button.state = WeaponMenuButtonState.equiped;
                            currentEquipedUnit = unit;
                            SinglentonMonoBehaviour<GameData>.instance.PPSetCurrentWeaponName(currentEquipedUnit.weaponName);
                            SaveData();

                            UpdateWeaponInfo();
                            EquipWeapon(unit.weaponName);

                            SinglentonMonoBehaviour<EffectsManager>.instance.PlayPurchaseSound();
                            return;
                        }
                    }});
            }
        } 
        else if(unit.purchaseType == ItemPurchaseType.rewarded)
        {
            ValdatixUtils.Monetization.AdManager.instance.ShowRewarded(new ValdatixUtils.Monetization.RewardedParams() {
                placement = "weapon",
                callback = (ValdatixUtils.Monetization.RewardedResult result) =>
                {
                    if (result == ValdatixUtils.Monetization.RewardedResult.complete)
                    {
                        // Each completed ad lowers the count. For example, 3 needed becomes 2
                        // left, saved under "weapon-left-ads" plus the name. When the count
                        // reaches 0, the weapon is equipped just as with a money purchase.
                        unit.adsCount--;

                        if (unit.adsCount == 0)
                        {
                            if (currentEquipedUnit != currentSelectedUnit)
                            {
                                currentEquipedUnit.state = WeaponMenuButtonState.unlocked;
                                currentEquipedUnit.button.state = WeaponMenuButtonState.unlocked;
                            }

                            unit.state = WeaponMenuButtonState.equiped;
                            unit.button.state = WeaponMenuButtonState.equiped;
                            currentEquipedUnit = unit;
                            SinglentonMonoBehaviour<GameData>.instance.PPSetCurrentWeaponName(currentEquipedUnit.weaponName);
                            SaveData();

                            UpdateWeaponInfo();
                            EquipWeapon(unit.weaponName);
                        }
                        else
                        {
                            // Reassigning locked keeps the same state but fires the button's
                            // setter, so its ad counter redraws with the new count.
                            unit.button.state = WeaponMenuButtonState.locked;

                            PlayerPrefs.SetInt("weapon-left-ads" + unit.weaponName, unit.adsCount);
                            PlayerPrefs.Save();

                            SaveData();
                            UpdateWeaponInfo();
                            EquipWeapon(unit.weaponName);
                        }
                    }
                    else
                    {
                        // Any result other than complete leaves the count unchanged and shows an
                        // error notice.
                        DialogWindow.instance.ShowDefaultNotification("Video ad error!", "OK", () => { return; });
                    }
                }
            });
        }
    }

    /// <summary>
    /// Linear search by weaponName. With duplicate names the first match wins, and null is returned
    /// when nothing matches.
    /// </summary>
    public WeaponMenuUnit GetWeaponUnit(string unitName)
    {
        for(int i = 0; i < weaponUnits.Count; i++)
        {
            if(weaponUnits[i].weaponName == unitName)
            {
                return weaponUnits[i];
            }
        }

        return null;
    }
}

/// <summary>
/// Inspector-edited data for one weapon. WeaponMenu keeps state in step with button.state, and
/// adsCount holds the rewarded ads still needed, saved separately from the state.
/// </summary>
[System.Serializable]
public class WeaponMenuUnit
{
    public string weaponName;
    public string weaponDisplayName;
    public Transform prefab;

    public ItemPurchaseType purchaseType = ItemPurchaseType.money;
    public int price;
    public int adsCount;

    public WeaponMenuButtonState state = WeaponMenuButtonState.locked;
    public WeaponMenuButton button;

    public GameObject statsGroup;
}
