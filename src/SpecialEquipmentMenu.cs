/*
 * Runs the special equipment shop. Each unit is tied to a button and has a state of locked,
 * unlocked or equipped, stored in PlayerPrefs as 0, 1 or 2 under a per-name key, with the equipped
 * unit's name saved as well. Show(true) fades the other canvases out, loads the saved states into
 * units and buttons, and fills the info panel. Show(false) fades them back and saves. Item clicks
 * equip an unlocked item or just select it, and the purchase button either spends money after a
 * Yes in a dialog or counts down the required ads.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
/// <summary>
/// Inspector-edited item data. For rewarded items, adsCount is replaced from PlayerPrefs on load
/// and drops by one on each purchase click; button links the item to its tile.
/// </summary>
[System.Serializable]
public class SpecialEquipmentMenuUnit{
	public string equipmentName;
	public string equipmentDisplayName;
	public ItemPurchaseType purchaseType;
	public int price;
	public int adsCount;
	public EquipmentMenuButtonState state;
	public SpecialEquipmentButton button;
}
public class SpecialEquipmentMenu : MonoBehaviour {
	public static SpecialEquipmentMenu instance;
	public List<SpecialEquipmentMenuUnit> equipmentUnits;
	public SpecialEquipmentMenuUnit currentSelectedUnit;
	public SpecialEquipmentMenuUnit currentEquipedUnit;

	public GameObject canvasRoot;
	public RectTransform selectionFrame;
	public UnityEngine.UI.Text moneyText;

	[Header("WeaponInfo")]
	public UnityEngine.UI.Text equipmentNameText;
	public UnityEngine.UI.Text equipmentPriceText;
	public UnityEngine.UI.Text equipmentLeftAdsText;

	public GameObject purchaseButton;
	public GameObject moneyPurchaseButton;
	public GameObject rewardedPurchaseButton;



	/// <summary>
	/// Set by the first Show(true) and cleared by Show(false). Both show paths run LoadData and
	/// then UpdateInfo.
	/// </summary>
	private bool initialized;
	static Action gd;

	public void Show(bool show){
		if(show){
			UIAlpha.Lerp(CanvasController.instance.beforeGameCanvas.gameObject,false,0.3f,true);
			CanvasController.instance.ActivateCurrentStageControlls(false);
			UIAlpha.Lerp(CanvasController.instance.gameControllerCanvas.gameObject,false,0.3f,true);
			UIAlpha.Lerp(canvasRoot.gameObject,true,0.3f,true);
			if(!initialized)InitializeStart();else InitializeUpdate();
		}else{
			SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
			UIAlpha.Lerp(CanvasController.instance.beforeGameCanvas.gameObject,true,0.3f,true);
			CanvasController.instance.ActivateCurrentStageControlls(true);
			UIAlpha.Lerp(CanvasController.instance.gameControllerCanvas.gameObject,true,0.3f,true);
			CanvasController.instance.gameControllerCanvas.UpdateMoneyText();
			UIAlpha.Lerp(canvasRoot.gameObject,false,0.3f,true);
			// Cleared on hide, so the next show takes the InitializeStart path again.
			initialized=false;
			// SaveData reads currentEquipedUnit's name, so an equipped unit must exist by the time
			// the menu hides.
			SaveData();
			BeforeGameCanvas.instance.UpdateSpecialEquipmentIcon();
			UpdateMoneyText();
		}
	}

	public void InitializeUpdate(){
		Debug.Log("Update");
		LoadData();
		UpdateInfo();

	}
	public void InitializeStart(){
		Debug.Log("Start");
		initialized=true;
		
		LoadData();
		UpdateInfo();

	}
	public void UpdateMoneyText(){
		moneyText.text=SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText();
	}
	public void WeaponButtonClick(SpecialEquipmentButton b){
		SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
		SpecialEquipmentMenuUnit u=GetSpecialEquipmentUnit(b.equipmentName);
		// An unlocked item is equipped and the previous one goes back to unlocked. A locked or
		// equipped item is only selected.
		if(u.state==EquipmentMenuButtonState.unlocked)
		{
			
			if(currentEquipedUnit!=null&&currentEquipedUnit!=u)
			{
				currentEquipedUnit.state=EquipmentMenuButtonState.unlocked;
				currentEquipedUnit.button.state=EquipmentMenuButtonState.unlocked;
			}
			// Setting the button's state also redraws its tile, so the unit and its button are
			// changed together to stay in step.
			b.state=EquipmentMenuButtonState.equiped;
			u.state=EquipmentMenuButtonState.equiped;
			currentEquipedUnit=u;
			currentSelectedUnit=u;
		
		}
		else
		{

			currentSelectedUnit=u;
		
		}

		// UpdateInfo also moves the selection frame to the selected unit's button, and the
		// caller's SelectButton then moves it again.
		UpdateInfo();
		SaveData();
	}
	/// <summary>
	/// Reparents the frame under the tile's anchor and makes it the first child, so it draws behind
	/// the tile's other children. Position and scale are then reset, because SetParent keeps the
	/// world transform.
	/// </summary>
	public void SelectButton(SpecialEquipmentButton b){
		selectionFrame.gameObject.SetActive(true);
		selectionFrame.SetParent(b.selectionFrameAnchor.transform);
		selectionFrame.SetAsFirstSibling();
		selectionFrame.anchoredPosition=new Vector2(0,0);
		selectionFrame.localScale=new Vector3(1,1,1);
	}
	/// <summary>
	/// Each state is written as its enum number (locked 0, unlocked 1, equiped 2), the same
	/// numbering LoadData reads back; for example, an unlocked unit is stored as 1.
	/// </summary>
	public void SaveData(){
		PlayerPrefs.SetString("current-special-equipment",currentEquipedUnit.equipmentName);
		

		for(int i=0; i<equipmentUnits.Count;i++){

			PlayerPrefs.SetInt("special-equipment-purchase"+equipmentUnits[i].equipmentName,(int)equipmentUnits[i].state);
		}
		PlayerPrefs.Save();
	}
	public void LoadData(){
		// With nothing saved, the default name "none" is looked up, which leaves
		// currentEquipedUnit null unless some unit carries that name.
		string equipedEquipmentName=PlayerPrefs.GetString("current-special-equipment","none");
		// Forcing 2 for the saved name before the loop means that unit always loads as equipped.
		PlayerPrefs.SetInt("special-equipment-purchase"+equipedEquipmentName,2);
		Debug.Log(equipedEquipmentName);
		currentEquipedUnit=GetSpecialEquipmentUnit(equipedEquipmentName);
		currentSelectedUnit=GetSpecialEquipmentUnit(equipedEquipmentName);
		
		for(int i=0; i<equipmentUnits.Count;i++){
			int state=PlayerPrefs.GetInt("special-equipment-purchase"+equipmentUnits[i].equipmentName,0);
			// Any other stored equipped entry is demoted to unlocked, both for this pass and in
			// PlayerPrefs.
			if(state==2&&equipmentUnits[i].equipmentName!=equipedEquipmentName)
			{
				PlayerPrefs.SetInt("special-equipment-purchase"+equipmentUnits[i].equipmentName,1);
				state=1;
			}

			// The first unit with no stored state is granted as equipped, and is the equipped unit
			// when the saved name matched none.
			if(i==0&&state==0)
			{
				state=2;
				PlayerPrefs.SetInt("special-equipment-purchase"+equipmentUnits[i].equipmentName,2);
				if(currentEquipedUnit==null)currentEquipedUnit=equipmentUnits[i];
			}
			if(equipmentUnits[i].purchaseType==ItemPurchaseType.rewarded)
			{
				// The remaining ad count comes from PlayerPrefs, and the inspector value is kept
				// when no count is stored.
				equipmentUnits[i].adsCount=PlayerPrefs.GetInt("special-equipment-left-ads"+equipmentUnits[i].equipmentName,equipmentUnits[i].adsCount);
			}

			// The stored number sets both the button and the unit; the button setter redraws the
			// tile from the unit's purchase data.
			if(state==0)
			{
				equipmentUnits[i].button.state=EquipmentMenuButtonState.locked;
				equipmentUnits[i].state=EquipmentMenuButtonState.locked;
			}
			else if(state==1)
			{
				equipmentUnits[i].button.state=EquipmentMenuButtonState.unlocked;
				equipmentUnits[i].state=EquipmentMenuButtonState.unlocked;
			}
			else if(state==2)
			{
				equipmentUnits[i].button.state=EquipmentMenuButtonState.equiped;
				equipmentUnits[i].state=EquipmentMenuButtonState.equiped;
			}
		}
		PlayerPrefs.Save();
	}
	/// <summary>
	/// Fills the info panel for the selected unit. A locked unit shows the purchase button with its
	/// price or ad count, and any other state hides the purchase button. When no unit is selected,
	/// only the money text changes.
	/// </summary>
	public void UpdateInfo(){

		if(currentSelectedUnit!=null)
		{
			Debug.Log("Start1");
			equipmentNameText.text=currentSelectedUnit.equipmentDisplayName;

			if(currentSelectedUnit.state==EquipmentMenuButtonState.locked)
			{
				if(currentSelectedUnit.purchaseType==ItemPurchaseType.money)
				{
					purchaseButton.SetActive(true);
					moneyPurchaseButton.SetActive(true);
					rewardedPurchaseButton.SetActive(false);
					equipmentPriceText.text=SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText(currentSelectedUnit.price);
				}
				else if(currentSelectedUnit.purchaseType==ItemPurchaseType.rewarded)
				{
					purchaseButton.SetActive(true);
					moneyPurchaseButton.SetActive(false);
					rewardedPurchaseButton.SetActive(true);
					equipmentLeftAdsText.text=currentSelectedUnit.adsCount.ToString();
				}

			}
			else
			{
				purchaseButton.SetActive(false);
			}
			SelectButton(currentSelectedUnit.button);
		}

		UpdateMoneyText();
	}
	public void PurchaseButtonClick(){
		SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
		if(currentSelectedUnit==null)return;
		SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(purchaseButton.transform,UIUtils.ButtonClickTweenDuration,UIUtils.ButtonClickTweenConfig(purchaseButton.transform.localScale));

		SpecialEquipmentMenuUnit u=currentSelectedUnit;
		if(u.purchaseType==ItemPurchaseType.money)
		{
			
			// With too little money, nothing follows beyond the click sound and animation.
			if(Economy.instance.money>=u.price){


				DialogWindow.instance.ShowWindow("BUY?",new DialogButtonSettings[]{
					new DialogButtonSettings(){buttonText="No",buttonColor=DialogWindow.instance.defaultNoColor, action=()=>
						{
						}},
					new DialogButtonSettings(){buttonText="Yes",buttonColor=DialogWindow.instance.defaultYesColor, action=()=>
						{
							// Runs only when Yes is pressed; the money was checked when the dialog
							// opened, not at this point.
							Economy.instance.money-=(u.price);
							if(currentEquipedUnit!=currentSelectedUnit)
							{
								currentEquipedUnit.state=EquipmentMenuButtonState.unlocked;
								currentEquipedUnit.button.state=EquipmentMenuButtonState.unlocked;
								Debug.Log("213");
							}


							u.state=EquipmentMenuButtonState.equiped;
							u.button.state=EquipmentMenuButtonState.equiped;
							currentEquipedUnit=u;
							SaveData();
							UpdateInfo();
							SinglentonMonoBehaviour<EffectsManager>.instance.PlayPurchaseSound();
						}}
				});

			}
		}
		else if(u.purchaseType==ItemPurchaseType.rewarded)
		{
			// Each click lowers the remaining ad count by one. At zero the item is equipped;
			// otherwise the new count is saved and the tile stays locked. For example, adsCount 3
			// goes to 2, then 1, and the third click equips the item.
			u.adsCount--;
			if(u.adsCount==0){

				if(currentEquipedUnit!=currentSelectedUnit)
				{
					currentEquipedUnit.state=EquipmentMenuButtonState.unlocked;
					currentEquipedUnit.button.state=EquipmentMenuButtonState.unlocked;
				}


				u.state=EquipmentMenuButtonState.equiped;
				u.button.state=EquipmentMenuButtonState.equiped;
				currentEquipedUnit=u;
				PlayerPrefs.SetString("current-special-equipment",currentEquipedUnit.equipmentName);
				PlayerPrefs.Save();
				SaveData();
				UpdateInfo();
				
				

			}
			else
			{
				u.button.state=EquipmentMenuButtonState.locked;
				PlayerPrefs.SetInt("special-equipment-left-ads"+u.equipmentName,u.adsCount);
				SaveData();
				UpdateInfo();

			}
		}
	}


	/// <summary>
	/// A linear search by name that returns the first match, or null when none matches; LoadData
	/// relies on the null to spot an unknown saved name.
	/// </summary>
	public SpecialEquipmentMenuUnit GetSpecialEquipmentUnit(string unitName){
		for(int i=0;i<equipmentUnits.Count;i++)
		{
			if(equipmentUnits[i].equipmentName==unitName)return equipmentUnits[i];
		}
		return null;
	}
}

/// <summary>
/// The numbers 0, 1 and 2 are what is written to and read from PlayerPrefs, so reordering the
/// members changes how saved data loads.
/// </summary>
public enum EquipmentMenuButtonState{
	locked,
	unlocked,
	equiped
}
