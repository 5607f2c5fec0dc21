/*
 * Drives the pre-game special-equipment picker and the two auto-grab toggles, and keeps them in
 * step with the PlayerPrefs keys "autoGrab", "current-special-equipment" and
 * "special-equipment-purchase" plus an equipment name. UpdateSpecialEquipmentIcon rebuilds every
 * button's lock, uses count and selection marker from those keys, and the click handlers write the
 * keys and then refresh or animate. The picker opens and closes through two coroutines that
 * stagger the button animations, and chooseSpecialIsActive records which state it is in. Turning
 * auto-grab off through either toggle stores "none" as the current equipment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-limb physics constants; SUtils.physicsLimbsInfo holds one of these for each limb name.
/// </summary>
public class StickmanPhysicsLimbInfo
{
	public float collisionDamageModificator;
	public float defaultLimbMass;
}

public class BeforeGameCanvas:MonoBehaviour
{
	/// <summary>
	/// Assigned by CanvasController.Initialize, not by this class.
	/// </summary>
	public static BeforeGameCanvas instance;

	/// <summary>
	/// Must hold an entry for every name that can be stored as the current equipment, including
	/// "none", because UpdateSpecialEquipmentIcon looks the choice up here and uses the result
	/// without a null check.
	/// </summary>
	public List<SpecialEquipmentInGameButton> buttons;

	/// <summary>
	/// The button matching the stored choice, re-resolved by UpdateSpecialEquipmentIcon and
	/// ChooseClick.
	/// </summary>
	public SpecialEquipmentInGameButton choosedButton;

	/// <summary>
	/// Shows the uses left for the current equipment and is hidden when the choice is "none".
	/// </summary>
	public Text chosedButtonUsesAmountText;

	public GameObject chooseSpecialClickButton;

	public GameObject chooseJetpackButton;
	public GameObject chooseParachuteButton;
	public GameObject chooseHookButton;
	public GameObject chooseNoneButton;
	public GameObject noneSelectedGroup;
	public GameObject parachuteSelectedGroup;
	public GameObject hookSelectedGroup;
	public GameObject jetpackSelectedGroup;

	public GameObject weaponMenuButton;
	public GameObject outfitMenuButton;
	public GameObject stuntMenuButton;
	public GameObject specialEquipmentButton;
	public GameObject autoGrabButton;
	/// <summary>
	/// The ticks are shown or hidden by setting their scale to one or zero, not by activating their
	/// objects.
	/// </summary>
	public GameObject autoGrabTick;
	public GameObject inGameAutoGrabButton;
	public GameObject inGameAutoGrabTick;


	/// <summary>
	/// True while the picker is open; ChooseSpecialClick toggles it, and OnHide and ChooseClick
	/// clear it.
	/// </summary>
	bool chooseSpecialIsActive = false;

	/// <summary>
	/// Fades out the pre-game menu buttons. An open picker is closed first with its own animation,
	/// so it is not left expanded once the menu is gone.
	/// </summary>
	public void OnHide()
	{
		UIAlpha.Lerp(weaponMenuButton, false, 0.3f, true);
		UIAlpha.Lerp(outfitMenuButton, false, 0.3f, true);
		UIAlpha.Lerp(stuntMenuButton, false, 0.3f, true);
		UIAlpha.Lerp(autoGrabButton, false, 0.3f, true);
		UIAlpha.Lerp(specialEquipmentButton , false, 0.3f, true);

		if (chooseSpecialIsActive)
		{
			// The flag is flipped before the coroutine starts, so the next ChooseSpecialClick
			// opens the picker again instead of closing it twice.
			chooseSpecialIsActive = !chooseSpecialIsActive;
			StartCoroutine(closeAnimation());
		}

		UIAlpha.Lerp(chooseSpecialClickButton , false, 0.3f, true);

	}

	/// <summary>
	/// Brings back the whole canvas but only the picker and auto-grab buttons, not the weapon,
	/// outfit and stunt buttons that OnHide faded out. Clearing beforeGameGroupHided lets
	/// CanvasController.HideBeforeGameGroup run again.
	/// </summary>
	public void ShowInGame()
	{

		UIAlpha.Lerp(gameObject, true, 0.3f, true);

		UIAlpha.Lerp(chooseSpecialClickButton , true, 0.3f, true);
		UIAlpha.Lerp(autoGrabButton, true, 0.3f, true);

		CanvasController.instance.beforeGameGroupHided = false;
	}

	public void UpdateSpecialEquipmentIcon()
	{
		// With auto-grab off, no equipment may stay selected. The default of 1 means auto-grab
		// counts as on when the key was never saved.
		if (PlayerPrefs.GetInt("autoGrab", 1) == 0)
		{
			PlayerPrefs.SetString("current-special-equipment", "none");
		}

		string currentSpecialEquipment = PlayerPrefs.GetString("current-special-equipment", "none");

		choosedButton = GetButtons(currentSpecialEquipment);

		// Every marker is cleared first, and only the chosen button's marker is turned back on
		// after the loop. A missing purchase key reads as 0, so that button is locked and its uses
		// label hidden.
		for (int i=0; i< buttons.Count; i++)
		{
			buttons[i].selectedButtonGroup.SetActive(false);

			int purchase = PlayerPrefs.GetInt("special-equipment-purchase"+ buttons[i].equipmentName, 0);

			if (purchase == 1 || purchase == 2)
			{
				buttons[i].lockGroup.SetActive(false);

				// The "none" entry has no uses label to fill, so it is skipped here. Every other
				// unlocked entry needs a non-null usesCount.
				if (buttons[i].equipmentName == "none")
				{

				}
				else
				{
					buttons[i].usesCount.gameObject.SetActive(true);

					buttons[i].usesCount.text = LevelController.instance.GetUsesCount(buttons[i].equipmentName).ToString();
				}
			}
			else
			{
				buttons[i].lockGroup.SetActive(true);

				// Only the locked branch tolerates a button without a uses label.
				if (buttons[i].usesCount != null)
				{
					buttons[i].usesCount.gameObject.SetActive(false);
				}				

			}
		}
		
		choosedButton.selectedButtonGroup.SetActive(true);

		if (currentSpecialEquipment == "none")
		{
			chosedButtonUsesAmountText.gameObject.SetActive(false);
		}
		else
		{
			chosedButtonUsesAmountText.gameObject.SetActive(true);

			chosedButtonUsesAmountText.text = LevelController.instance.GetUsesCount(currentSpecialEquipment).ToString();
		}


		// Both ticks, pre-game and in-game, mirror the one stored flag.
		bool autoGrabEnabled = PlayerPrefs.GetInt("autoGrab", 1) == 1;
		if (autoGrabEnabled)
		{
			autoGrabTick.transform.localScale = Vector3.one;
			inGameAutoGrabTick.transform.localScale = Vector3.one;
		}
		else
		{
			autoGrabTick.transform.localScale = Vector3.zero;
			inGameAutoGrabTick.transform.localScale = Vector3.zero;
		}


	}



	/// <summary>
	/// With auto-grab on, the button opens or closes the picker. With it off, the button acts as
	/// the auto-grab toggle: the stored 0 is flipped to 1, so auto-grab comes back on.
	/// </summary>
	public void ChooseSpecialClick()
	{
		if (PlayerPrefs.GetInt("autoGrab", 1) == 1)
		{
			chooseSpecialIsActive = !chooseSpecialIsActive;

			if (chooseSpecialIsActive)
			{
				StartCoroutine(openAnimation());
			}
			else
			{
				StartCoroutine(closeAnimation());
			}
		}
		else
		{
			UIUtils.instance.StartAnimation(chooseSpecialClickButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(chooseSpecialClickButton.transform.localScale));
			AutoGrabButtonClick();
		}
	}

	/// <summary>
	/// The auto-grab button goes from scale one to zero while each equipment button goes from zero
	/// to one.
	/// </summary>
	IEnumerator openAnimation()
	{
		UIUtils.instance.StartDefaultAppearAnimation(autoGrabButton.transform, Vector3.one, Vector3.zero, 0.3f);
		UIUtils.instance.StartAnimation(chooseSpecialClickButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(chooseSpecialClickButton.transform.localScale));


		for (int i = 0; i < buttons.Count; i++){
			// The 0.05 s wait comes before each button, so with five buttons the last one starts
			// 0.25 s in. Real-time waits keep running when Time.timeScale is zero.
			yield return new WaitForSecondsRealtime(0.05f);
			UIUtils.instance.StartDefaultAppearAnimation(buttons[i].buttonRoot.transform, Vector3.zero, Vector3.one, 0.3f);
		}
	}

	/// <summary>
	/// Mirror of openAnimation: the auto-grab button grows back and the equipment buttons shrink
	/// one after another.
	/// </summary>
	IEnumerator closeAnimation()
	{
		UIUtils.instance.StartAnimation(chooseSpecialClickButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(chooseSpecialClickButton.transform.localScale));

		UIUtils.instance.StartDefaultAppearAnimation(autoGrabButton.transform, Vector3.zero, Vector3.one, 0.3f);

		for (int i = 0; i < buttons.Count; i++)
		{
			yield return new WaitForSecondsRealtime(0.05f);
			UIUtils.instance.StartDefaultAppearAnimation(buttons[i].buttonRoot.transform, Vector3.one, Vector3.zero, 0.3f);
		}
	}

	/// <summary>
	/// Flips the stored flag, animates the pre-game tick and pushes the new value to the live
	/// player controller. When turning off, it clears the equipment choice and refreshes the picker
	/// before saving the flag.
	/// </summary>
	public void AutoGrabButtonClick()
	{
		EffectsManager.instance.PlayClickSound();

		bool autoGrabEnabled = PlayerPrefs.GetInt("autoGrab", 1) == 1;

		autoGrabEnabled = !autoGrabEnabled;

		if (autoGrabEnabled)
		{
			UIUtils.instance.StartDefaultAppearAnimation(autoGrabTick.transform, Vector3.zero, Vector3.one, 0.3f);
		}
		else
		{
			UIUtils.instance.StartDefaultAppearAnimation(autoGrabTick.transform, Vector3.one, Vector3.zero, 0.3f);
		}

		UIUtils.instance.StartAnimation(autoGrabButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(autoGrabButton.transform.localScale));

		// No player may exist yet, so the setting is only pushed when one does; otherwise it lives
		// in PlayerPrefs alone.
		if (SPlayer.instance != null && SPlayer.instance.controller != null)
		{
			SPlayer.instance.controller.controllerSettings.useAutoGrab = autoGrabEnabled;
		}

		if (!autoGrabEnabled)
		{
			PlayerPrefs.SetString("current-special-equipment", "none");
			PlayerPrefs.Save();
			UpdateSpecialEquipmentIcon();
		}


		PlayerPrefs.SetInt("autoGrab", autoGrabEnabled?1:0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Same toggle for the in-game button. It also shows or hides InGameCanvas's current equipment
	/// activate button, and when turning off it clears the stored choice without refreshing the
	/// picker.
	/// </summary>
	public void InGameAutoGrabButtonClick()
	{
		EffectsManager.instance.PlayClickSound();

		bool autoGrabEnabled = PlayerPrefs.GetInt("autoGrab", 1) == 1;

		autoGrabEnabled = !autoGrabEnabled;

		if (autoGrabEnabled)
		{
			UIUtils.instance.StartDefaultAppearAnimation(inGameAutoGrabTick.transform, Vector3.zero, Vector3.one, 0.3f);
		}
		else
		{
			UIUtils.instance.StartDefaultAppearAnimation(inGameAutoGrabTick.transform, Vector3.one, Vector3.zero, 0.3f);
		}

		UIUtils.instance.StartAnimation(inGameAutoGrabButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(inGameAutoGrabButton.transform.localScale));

		if (SPlayer.instance != null && SPlayer.instance.controller != null)
		{
			SPlayer.instance.controller.controllerSettings.useAutoGrab = autoGrabEnabled;
		}

		if (autoGrabEnabled)
		{
			if (InGameCanvas.instance.currentSpecialEquipmentActivateButton != null)
			{
				UIUtils.instance.StartDefaultAppearAnimation(InGameCanvas.instance.currentSpecialEquipmentActivateButton.transform, Vector3.zero, Vector3.one, 0.3f);
			}
		}
		else
		{
			if (InGameCanvas.instance.currentSpecialEquipmentActivateButton != null)
			{
				UIUtils.instance.StartDefaultAppearAnimation(InGameCanvas.instance.currentSpecialEquipmentActivateButton.transform, Vector3.one, Vector3.zero, 0.3f);
			}

			PlayerPrefs.SetString("current-special-equipment", "none");
			PlayerPrefs.Save();
		}

		PlayerPrefs.SetInt("autoGrab", autoGrabEnabled ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Only a purchase state of 1 or 2 lets a button be chosen. The new choice is saved, the picker
	/// is refreshed and then closed. A locked button only plays the click bounce.
	/// </summary>
	public void ChooseClick(string _equipmentName)
	{
		int purchase = PlayerPrefs.GetInt("special-equipment-purchase" + _equipmentName, 0);

		if (purchase == 1 || purchase == 2)
		{
			choosedButton = GetButtons(_equipmentName);

			PlayerPrefs.SetString("current-special-equipment", choosedButton.equipmentName);

			chooseSpecialIsActive = false;

			UpdateSpecialEquipmentIcon();

			StartCoroutine(closeAnimation());
		}
		else
		{
			// The name must match an entry in buttons; otherwise GetButtons returns null and this
			// line throws.
			Transform buttonTransform = GetButtons(_equipmentName).buttonRoot.transform;

			UIUtils.instance.StartAnimation(buttonTransform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(buttonTransform.localScale));
		}
	}

	/// <summary>
	/// Linear search with an exact, case-sensitive string compare. Returns the first match, or null
	/// when none matches.
	/// </summary>
	public SpecialEquipmentInGameButton GetButtons(string _equipmentName)
	{
		for (int i = 0; i < buttons.Count; i++)
		{
			if (_equipmentName == buttons[i].equipmentName)
				return buttons[i];
		}

		return null;
	}
}

/// <summary>
/// Serializable so the Inspector can fill the list. equipmentName is both the lookup key and the
/// suffix of that equipment's purchase key.
/// </summary>
[System.Serializable]
public class SpecialEquipmentInGameButton
{
	public GameObject buttonRoot;
	public GameObject selectedButtonGroup;
	public GameObject lockGroup;
	public Text usesCount;
	public string equipmentName;
}
