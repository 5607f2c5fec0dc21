/*
 * Runs the in-game HUD that turns held buttons into player rotation and hook input and shows only
 * the special-equipment button chosen in saved preferences. OnActivate reads the saved equipment
 * name and joint setting, fades in the matching button, hides the before-game canvas and refreshes
 * the use counter and shoot button. DoUpdate polls button states on each call and forwards torque
 * and hook commands to the SPlayer singleton. currentSpecialEquipmentActivateButton is shared
 * state: it gates the hook button in DoUpdate and is the button ShowUngrabButton swaps with the
 * grab button. Releasing the hook stamps lastUngrabTime, which starts a 0.1 second hook cooldown.
 */
using UnityEngine;
using ValdatixUtils.Monetization;
using UnityEngine.UI;
using System.Collections.Generic;

public class InGameCanvas : MonoBehaviour 
{
	public static InGameCanvas instance;
	/// <summary>
	/// The rotate, hook and hook-length buttons are read through their state field in DoUpdate
	/// rather than through click events.
	/// </summary>
	public UIButton rotateRightButton;
	public UIButton rotateLeftButton;
	public UIButton hookButton;
	public GameObject activateHookButton;
	public GameObject activateShootModeButton;
	public GameObject activateParachuteButton;
	public GameObject activateJetpackButton;
	/// <summary>
	/// Set by OnActivate from the saved equipment name and by ActivateJetpack, and null when the
	/// saved name is "none". DoUpdate compares it with activateHookButton, and ShowUngrabButton
	/// fades it opposite to the grab button.
	/// </summary>
	public GameObject currentSpecialEquipmentActivateButton;
	public GameObject grabButton;
	public UIButton hookShortenButton;
	public UIButton hookStretchButton;

	public Text currentHookUsesCount;
	public Text currentJetpackUsesCount;
	public Text currentParachuteUsesCount;

	public Slider jointParamsStateSlider;

	[Header("Stunts")]
	public InGameStuntButton[] inGameStuntButtons;
	public StuntIcon[] stuntIcons;

	/// <summary>
	/// Time.time of the last hook release. For example, a release at 5.00 s lets a held hook button
	/// hook again only once Time.time passes 5.10.
	/// </summary>
	float lastUngrabTime;

	public void OnActivate(bool activate)
	{
		if(activate == true)
		{
			// All three equipment buttons are switched off first, so only the one matching the
			// saved name is faded back in. An unrecognised name leaves all three hidden and keeps
			// the previous current button.
			activateHookButton.SetActive(false);
			activateJetpackButton.SetActive(false);
			activateParachuteButton.SetActive(false);

			jointParamsStateSlider.value = PlayerPrefs.GetInt("jointParamsValue", 6);

			string currentSpecialEquipmentName = PlayerPrefs.GetString("current-special-equipment", "none");

			if (currentSpecialEquipmentName == "none")
			{

				currentSpecialEquipmentActivateButton = null;
			}
			else if (currentSpecialEquipmentName == "parachute")
			{
				UIAlpha.Lerp(activateParachuteButton, true, 0.3f, true);
				currentSpecialEquipmentActivateButton = activateParachuteButton;
			}
			else if (currentSpecialEquipmentName == "jetpack")
			{
				UIAlpha.Lerp(activateJetpackButton, true, 0.3f, true);
				currentSpecialEquipmentActivateButton = activateJetpackButton;
			}
			else if (currentSpecialEquipmentName == "hook")
			{
				UIAlpha.Lerp(activateHookButton, true, 0.3f, true);
				currentSpecialEquipmentActivateButton = activateHookButton;
			}

			BeforeGameCanvas.instance.OnHide();

			UpdateUsesCount();
			UpdateShootButton();
		}
		else
		{
		}
	}

	public void JointParamsStateSlider(float value)
	{
		// Convert.ToInt32 rounds to the nearest integer, with halves going to the even value (2.5
		// gives 2). The result is cast straight to JointsParamsState, and it is neither applied
		// nor saved while no player exists.
		int newValue = System.Convert.ToInt32(value);

		if(SPlayer.instance != null)
		{
			SPlayer.instance.controller.physicsController.SetJointParams((JointsParamsState)newValue);

			PlayerPrefs.SetInt("jointParamsValue",newValue);
			PlayerPrefs.Save();
		}
	}

	public void UpdateUsesCount()
	{
		// Only the counter for the selected equipment is rewritten; the other counters keep their
		// old text, and "none" updates nothing.
		string currentSpecialEquipment = PlayerPrefs.GetString("current-special-equipment", "none");

		if(currentSpecialEquipment == "jetpack")
		{
			currentJetpackUsesCount.text = LevelController.instance.GetUsesCount(currentSpecialEquipment).ToString();
		}
		else if(currentSpecialEquipment == "parachute")
		{
			currentParachuteUsesCount.text = LevelController.instance.GetUsesCount(currentSpecialEquipment).ToString();
		}
		else if(currentSpecialEquipment == "hook")
		{
			currentHookUsesCount.text = LevelController.instance.GetUsesCount(currentSpecialEquipment).ToString();
		}
	}

	public void UpdateShootButton()
	{
		string currentWeaponName = GameData.instance.PPGetCurrentWeaponName();
		LevelInfo currentLevelInfo = GameData.instance.GetCurrentLevelInfo();

		List<string> levelTags = new List<string>(currentLevelInfo.levelTags);

		// The shoot button is shown only when a weapon is equipped and the level carries the
		// "weapon-required" tag.
		if(currentWeaponName == "none" || levelTags.Contains("weapon-required") == false)
		{
			UIAlpha.Lerp(activateShootModeButton, false, 0.3f, true);
		}
		else
		{
			UIAlpha.Lerp(activateShootModeButton, true, 0.3f, true);
		}
	}

	public void DoUpdate()
	{
		// Right takes priority when both rotate buttons are held. When neither is held, torque 0
		// is sent on every call, so letting go stops the rotation input.
		if(rotateRightButton.state == UIButtonState.pressed)
		{
			SPlayer.instance.controller.torqueInput = 1;
			SPlayer.instance.ApplyTorque(1);	
		}
		else if(rotateLeftButton.state == UIButtonState.pressed)
		{
			SPlayer.instance.controller.torqueInput = -1;
			SPlayer.instance.ApplyTorque(-1);	
		}
		else
		{
			SPlayer.instance.controller.torqueInput = 0;
			SPlayer.instance.ApplyTorque(0);	
		}

		// Because the hook button is polled, ActivateHook(true) is called on every DoUpdate while
		// it is held and outside the cooldown. It only runs when the hook is the selected
		// equipment, and SPlayer.ActivateHook's result decides whether the UI changes.
		if(hookButton.state == UIButtonState.pressed && Time.time > lastUngrabTime + 0.1f && currentSpecialEquipmentActivateButton == activateHookButton)
		{
			ActivateHook(true);
		}

		// Length changes only while a grab is active. Shorten wins over stretch, and each call
		// moves the length one step (-1 or +1).
		if(SPlayer.instance.controller.specialEquipmentHolder.hookController.grabActived == true)
		{
			if(hookShortenButton.state == UIButtonState.pressed)
			{
				SPlayer.instance.controller.specialEquipmentHolder.hookController.ChangeHookLength(-1);
			}
			else if(hookStretchButton.state == UIButtonState.pressed)
			{
				SPlayer.instance.controller.specialEquipmentHolder.hookController.ChangeHookLength(1);
			}
		}
	}

	public void UpdateMoneyText()
	{
	}

	public void Restart()
	{
		EffectsManager.instance.PlayClickSound();
		GameController.instance.InGameRestart();
	}

	public void Ungrab()
	{
		SPlayer.instance.Ungrab();
	}

	public void TestActivateStunt(string stuntName)
	{
		SPlayer.instance.controller.PlayStunt(stuntName, 0.1f);
	}

	public void ActivateParachute(bool activate)
	{
		if(activate == true)
		{
			// The button fades out only when the equipment holder reports that the parachute
			// actually opened.
			if(SPlayer.instance.controller.specialEquipmentHolder.ActivateParachute() == true)
			{
				UIAlpha.Lerp(activateParachuteButton, false, 0.3f, true);

				if(activateParachuteButton.activeInHierarchy == true)
				{
					UIAlpha.Lerp(activateParachuteButton, false, 0.3f, true);
				}
			}
		}
		else
		{
			UIAlpha.Lerp(activateParachuteButton, true, 0.3f, true);
		}
	}

	public void ActivateJetpack(bool activate)
	{
		if(activate == true)
		{
			if(SPlayer.instance.controller.specialEquipmentHolder.ActivateJetpack() == true)
			{
				// A successful jetpack start makes the jetpack button current before
				// ShowUngrabButton fades it out in favour of the grab button. Deactivating
				// reverses that swap.
				currentSpecialEquipmentActivateButton = activateJetpackButton;
				UIAlpha.Lerp(activateJetpackButton, false, 0.3f, true);
				ShowUngrabButton(true);

			}
		}
		else
		{
			ShowUngrabButton(false);
		}
	}

	public void ActivateHook(bool activate)
	{
		if (activate == true)
		{
			// On a successful hook the length buttons appear, and the activate button and joint
			// slider are hidden while hooked.
			if(SPlayer.instance.ActivateHook() == true)
			{
				UIAlpha.Lerp(hookStretchButton.gameObject, true, 0.3f, true);
				UIAlpha.Lerp(hookShortenButton.gameObject, true, 0.3f, true);
				UIAlpha.Lerp(activateHookButton, false, 0.3f, true);
				UIAlpha.Lerp(jointParamsStateSlider.gameObject, false, 0.3f, true);
			}
		}
		else
		{
			// Release path: stamping the time and clearing the polled pressed state together keep
			// DoUpdate from hooking again at once. The length buttons then hide and the slider
			// returns.
			lastUngrabTime = Time.time;
			hookButton.state = UIButtonState.none;
			UIAlpha.Lerp(hookStretchButton.gameObject, false, 0.3f, true);
			UIAlpha.Lerp(hookShortenButton.gameObject, false, 0.3f, true);
			UIAlpha.Lerp(jointParamsStateSlider.gameObject, true, 0.3f, true);
			ShowUngrabButton(false);
		}
	}

	public void EnterShootMode(bool activate)
	{
		if(SPlayer.instance.EnterShootMode())
		{
		}
	}

	public void ShowUngrabButton(bool show)
	{
		// The grab button and the current equipment button are shown one at a time: showing fades
		// the equipment button out and the grab button in, and hiding does the reverse. The null
		// check covers the case where no equipment is selected.
		if(show == true)
		{
		
			if(currentSpecialEquipmentActivateButton != null)
			UIAlpha.Lerp(currentSpecialEquipmentActivateButton, false, 0.3f, true);

			UIAlpha.Lerp(grabButton, show, 0.3f, true);
		}
		else
		{
			if(currentSpecialEquipmentActivateButton != null)
			UIAlpha.Lerp(currentSpecialEquipmentActivateButton, true, 0.3f, true);

			UIAlpha.Lerp(grabButton, show, 0.3f, true);
		}
	}

	public void ActivateShootModeButton(bool activate)
	{
		UIAlpha.Lerp(activateShootModeButton, activate, 0.3f, true);	
	}

	public void UpdateStuntsValues()
	{
		// Stunt buttons map by index onto the stunt shop cells, so stuntCells needs at least as
		// many entries as inGameStuntButtons.
		for(int i = 0; i < inGameStuntButtons.Length; i++)
		{
			inGameStuntButtons[i].SetStunt(CanvasController.instance.stuntShopCanvas.stuntCells[i].currentCellStunt);
		}
	}
}
