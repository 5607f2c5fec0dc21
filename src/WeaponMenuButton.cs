/*
 * Shop button for one weapon. Whenever its state is assigned, it redraws its locked, equipped and
 * purchase badges from the matching WeaponMenuUnit. On click, it hands itself to WeaponMenu for
 * equipping and for moving the selection frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponMenuButton : MonoBehaviour
{
    /// <summary>
    /// Copied from the unit on each redraw, so inspector values are overwritten.
    /// </summary>
    [HideInInspector]
    public ItemPurchaseType purchaseType = ItemPurchaseType.money;

    [SerializeField]
    private WeaponMenuButtonState _state;

    /// <summary>
    /// Every assignment redraws the button, even one of the same value. Changes made to _state
    /// through serialization bypass this setter.
    /// </summary>
    public WeaponMenuButtonState state
    {
        get { return _state; }
        set
        {
            _state = value;
            OnStateChanged();
        }
    }

    public string weaponName;

    public WeaponMenu weaponMenu;
    public RectTransform selectionFrameAnchor;

    public GameObject rewardedPurchaseGroup;
    public GameObject moneyPurchaseGroup;

    public Text priceText;
    public Text leftAdsCountText;

    public GameObject lockedGroup;
    public GameObject equipedGroup;

    /// <summary>
    /// Purchase-type visuals are set first, then the state branch overrides them: unlocked and
    /// equipped hide both purchase groups, so only a locked button shows a price or ad count. A
    /// rewarded unit with no ads left hides both groups. weaponName must match a unit in
    /// weaponMenu.
    /// </summary>
    public void UpdateButton()
    {
        WeaponMenuUnit unit = weaponMenu.GetWeaponUnit(weaponName);

        purchaseType = unit.purchaseType;

        if (purchaseType == ItemPurchaseType.money)
        {
            rewardedPurchaseGroup.SetActive(false);
            moneyPurchaseGroup.SetActive(true);

            priceText.text = SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText(unit.price);
        }
        else if (purchaseType == ItemPurchaseType.rewarded)
        {
            if (unit.adsCount == 0)
            {
                rewardedPurchaseGroup.SetActive(false);
                moneyPurchaseGroup.SetActive(false);
            }
            else
            {
                rewardedPurchaseGroup.SetActive(true);
                moneyPurchaseGroup.SetActive(false);
                leftAdsCountText.text = unit.adsCount.ToString();
            }
        }

        if (state == WeaponMenuButtonState.locked)
        {
            lockedGroup.SetActive(true);
            equipedGroup.SetActive(false);
        }
        else if (state == WeaponMenuButtonState.unlocked)
        {
            lockedGroup.SetActive(false);
            equipedGroup.SetActive(false);
            rewardedPurchaseGroup.SetActive(false);
            moneyPurchaseGroup.SetActive(false);
        }
        else if (state == WeaponMenuButtonState.equiped)
        {
            lockedGroup.SetActive(false);
            equipedGroup.SetActive(true);
            rewardedPurchaseGroup.SetActive(false);
            moneyPurchaseGroup.SetActive(false);
        }
    }

    public void OnStateChanged()
    {
        UpdateButton();
    }

    /// <summary>
    /// WeaponButtonClick's own refresh moves the frame to the selected unit's button, which is the
    /// "none" unit's button when the weapon has no prefab. The SelectButton call after it puts the
    /// frame back on this button.
    /// </summary>
    public void HandleClick()
    {
        SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(this.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(this.transform.localScale));

        weaponMenu.WeaponButtonClick(this);
        weaponMenu.SelectButton(this);
    }
}
