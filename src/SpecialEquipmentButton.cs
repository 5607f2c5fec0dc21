/*
 * One tile in the special equipment menu. Setting its state re-runs UpdateButton, which reads this
 * tile's unit from the menu by equipmentName. Money items show their price and rewarded items show
 * their remaining ad count. The state then overrides that: a locked tile shows the lock, while
 * unlocked and equipped tiles hide both purchase groups. A click plays the tap animation and hands
 * the tile to the menu, which equips it or selects it.
 */
using UnityEngine;

public class SpecialEquipmentButton : MonoBehaviour {
	/// <summary>
	/// Copied from the menu unit on every update, so any value set here is overwritten.
	/// </summary>
	[HideInInspector]
	public ItemPurchaseType purchaseType;
	[SerializeField]
	private EquipmentMenuButtonState _state;

	public string equipmentName;
	public SpecialEquipmentMenu equipmentMenu;
	public RectTransform selectionFrameAnchor;

	public GameObject rewardedPurchaseGroup;
	public GameObject moneyPurchaseGroup;
	public UnityEngine.UI.Text priceText;
	public UnityEngine.UI.Text leftAdsCountText;


	public GameObject lockedGroup;
	public GameObject equipedGroup;

	public EquipmentMenuButtonState state{
		get{return _state;}
		set{
			_state=value;
			OnStateChanged();
		}
	}
	public void UpdateButton(){
		// The menu must hold a unit with this equipmentName, because u's fields are read without a
		// null check.
		SpecialEquipmentMenuUnit u=equipmentMenu.GetSpecialEquipmentUnit(equipmentName);
		purchaseType=u.purchaseType;
		if(purchaseType==ItemPurchaseType.money)
		{
			rewardedPurchaseGroup.SetActive(false);
			moneyPurchaseGroup.SetActive(true);
			priceText.text=SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText(u.price);
		}
		else if(purchaseType==ItemPurchaseType.rewarded)
		{
			// A rewarded item with no ads left shows neither purchase group.
			if(u.adsCount==0)
			{
				rewardedPurchaseGroup.SetActive(false);
				moneyPurchaseGroup.SetActive(false);
			}
			else
			{
				rewardedPurchaseGroup.SetActive(true);
				moneyPurchaseGroup.SetActive(false);
				leftAdsCountText.text=u.adsCount.ToString();
			}
		}


		// Runs after the purchase branch, so the unlocked and equipped states hide whatever that
		// branch just showed.
		if(state==EquipmentMenuButtonState.locked)
		{
			lockedGroup.SetActive(true);
			equipedGroup.SetActive(false);
		}
		else if(state==EquipmentMenuButtonState.unlocked)
		{
			lockedGroup.SetActive(false);
			equipedGroup.SetActive(false);
			rewardedPurchaseGroup.SetActive(false);
			moneyPurchaseGroup.SetActive(false);
		}
		else if(state==EquipmentMenuButtonState.equiped)
		{
			lockedGroup.SetActive(false);
			equipedGroup.SetActive(true);
			rewardedPurchaseGroup.SetActive(false);
			moneyPurchaseGroup.SetActive(false);
		}
	}
	public void OnStateChanged(){
		UpdateButton();
	}
	public void HandleClick(){
		SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(transform,UIUtils.ButtonClickTweenDuration,UIUtils.ButtonClickTweenConfig(transform.localScale));
		// The menu first updates its state and selection, then the frame is moved onto this
		// button.
		equipmentMenu.WeaponButtonClick(this);
		equipmentMenu.SelectButton(this);
	}
}
