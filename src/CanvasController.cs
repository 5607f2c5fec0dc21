/*
 * Central hub for the game's UI canvases. Initialize publishes each assigned canvas to its static
 * instance and then loads stunt data, equipment icons and the money text, so it must run before
 * other code reads those statics. The remaining methods swap canvases with UIAlpha fades: each
 * stage canvas takes the place of the in-game canvas, and the stunt shop takes the place of the
 * pre-game and controller canvases. The stage controls for the current stage type are shown after
 * a 0.4 s delay. beforeGameGroupHided makes HideBeforeGameGroup start gameplay only once until
 * BeforeGameCanvas.ShowInGame clears it.
 */
using UnityEngine;

public class CanvasController : MonoBehaviour
{
	public static CanvasController instance;

	public RunStageCanvas runStageCanvas;

	public JumpStageCanvas jumpStageCanvas;

	public LadderStageCanvas ladderStageCanvas;

	public VehicleStageCanvas vehicleStageCanvas;

	public ShootModeCanvas shootModeCanvas;

	public InGameCanvas inGameCanvas;

	public BeforeGameCanvas beforeGameCanvas;

	public StuntShopManager stuntShopCanvas;

	public DialogWindow dialogWindow;

	public OutfitCanvasManager outfitCanvasManager;

	public WeaponMenu weaponMenu;

	public SpecialEquipmentMenu specialEquipmentMenu;

	public GameControllerCanvas gameControllerCanvas;

	/// <summary>
	/// Set by HideBeforeGameGroup and cleared by BeforeGameCanvas.ShowInGame.
	/// </summary>
	public bool beforeGameGroupHided = false;

	/// <summary>
	/// Also read by the delayed callbacks in ActivateCurrentStageControlls when they fire.
	/// </summary>
	private bool _currentStageControllIsActive = false;

	public bool currentStageControllIsActive
	{
		get
		{
			return _currentStageControllIsActive;
		}

		set
		{
			_currentStageControllIsActive = value;
		}
	}

	public void Initialize()
	{
		if (Go.instance != null)
		{
		}
		// All statics are assigned before the three refresh calls below run.
		instance = this;

		RunStageCanvas.instance = runStageCanvas;
		JumpStageCanvas.instance = jumpStageCanvas;
		LadderStageCanvas.instance = ladderStageCanvas;
		VehicleStageCanvas.instance = vehicleStageCanvas;
		ShootModeCanvas.instance = shootModeCanvas;
		InGameCanvas.instance = inGameCanvas;
		DialogWindow.instance = dialogWindow;
		BeforeGameCanvas.instance = beforeGameCanvas;
		SpecialEquipmentMenu.instance = specialEquipmentMenu;
		GameControllerCanvas.instance = gameControllerCanvas;

		stuntShopCanvas.LoadData();

		beforeGameCanvas.UpdateSpecialEquipmentIcon();

		gameControllerCanvas.UpdateMoneyText();
	}

	public void ActivateWeaponMenu(bool activate)
	{
		EffectsManager.instance.PlayClickSound();

		weaponMenu.Show(activate);
	}

	public void ActivateOutfitMenu(bool activate)
	{
		EffectsManager.instance.PlayClickSound();

		outfitCanvasManager.Show(activate);
	}

	public void ActivateSpecialEquipmentMenu(bool activate)
	{
		EffectsManager.instance.PlayClickSound();

		specialEquipmentMenu.Show(activate);
	}

	public void ActivateStuntsMenu(bool activate)
	{
		EffectsManager.instance.PlayClickSound();

		ActivateStuntsCanvas(activate);
	}

	public void OnEnterInGameStage()
	{
		beforeGameCanvas.ShowInGame();
	}

	/// <summary>
	/// A second call does nothing until the flag is cleared again. The canvas fades first, then
	/// OnHide hides its own buttons, then gameplay starts.
	/// </summary>
	public void HideBeforeGameGroup()
	{
		if (!beforeGameGroupHided)
		{
			beforeGameGroupHided = true;
			UIAlpha.Lerp(beforeGameCanvas.gameObject, false, 0.3f, true);
			beforeGameCanvas.OnHide();


			GameController.instance.StartGameplay();
		}
	}

	/// <summary>
	/// The flag is stored before anything else, and the delayed callback checks it again when it
	/// fires. So a deactivate that comes within 0.4 s cancels the fade-in: activate at 0 s and
	/// deactivate at 0.2 s, and at 0.4 s the flag is false and nothing is shown. Hiding is
	/// immediate. A stage type other than these four changes only the flag.
	/// </summary>
	public void ActivateCurrentStageControlls(bool activate)
	{

		_currentStageControllIsActive = activate;

		// Type equality is exact, so a subclass of one of these controllers matches no branch.
		System.Type stageType = LevelController.instance.currentStage.stageController.GetStageType();

		if (stageType == typeof(RunStageController))
		{

			if (activate)
			{
				CoroutineManager.instance.RunAction(() => { if (_currentStageControllIsActive) UIAlpha.Lerp(runStageCanvas.gameObject, true, 0.15f, true); }, 0.4f);
			}
			else
			{

				runStageCanvas.gameObject.SetActive(false);
			}				

		}
		else if (stageType == typeof(JumpStageController))
		{
			if (activate)
			{
				CoroutineManager.instance.RunAction(() => { if (_currentStageControllIsActive) UIAlpha.Lerp(jumpStageCanvas.gameObject, true, 0.15f, true); }, 0.4f);
			}
			else
			{

				jumpStageCanvas.gameObject.SetActive(false);
			}
		}
		else if (stageType == typeof(LadderStageController))
		{
			if (activate)
			{
				CoroutineManager.instance.RunAction(() => { if (_currentStageControllIsActive) UIAlpha.Lerp(ladderStageCanvas.gameObject, true, 0.15f, true); }, 0.4f);
			}
			else
			{

				ladderStageCanvas.gameObject.SetActive(false);
			}
		}
		else if (stageType == typeof(VehicleStageController))
		{
			if (activate)
			{
				CoroutineManager.instance.RunAction(() => { if (_currentStageControllIsActive) UIAlpha.Lerp(vehicleStageCanvas.gameObject, true, 0.15f, true); }, 0.4f);
			}
			else
			{

				vehicleStageCanvas.gameObject.SetActive(false);
			}
		}

	}

	/// <summary>
	/// Shows or hides the stunt shop in place of the pre-game and controller canvases. Stage
	/// controls are turned off while the shop is open and turned back on, with the 0.4 s delay,
	/// when it closes.
	/// </summary>
	public void ActivateStuntsCanvas(bool activate)
	{
		EffectsManager.instance.PlayClickSound();
		if (activate)
		{
			UIAlpha.Lerp(stuntShopCanvas.menuRoot.gameObject, true, 0.3f, true);
			UIAlpha.Lerp(beforeGameCanvas.gameObject, false, 0.3f, true);
			UIAlpha.Lerp(gameControllerCanvas.gameObject, false, 0.3f, true);

			ActivateCurrentStageControlls(false);

			stuntShopCanvas.OnActivate(true);

		}
		else
		{
			UIAlpha.Lerp(stuntShopCanvas.menuRoot.gameObject, false, 0.3f, true);
			UIAlpha.Lerp(beforeGameCanvas.gameObject, true, 0.3f, true);
			UIAlpha.Lerp(gameControllerCanvas.gameObject, true, 0.3f, true);

			// The money text is refreshed before the controller canvas becomes visible again.
			gameControllerCanvas.UpdateMoneyText();

			ActivateCurrentStageControlls(true);

			stuntShopCanvas.OnActivate(false);
		}
	}

	/// <summary>
	/// Each stage canvas replaces the in-game canvas while shown and gives it back when hidden; the
	/// run, ladder, vehicle and shoot-mode methods follow the same pattern.
	/// </summary>
	public void ActivateJumpStageCanvas(bool activate)
	{
		if (activate)
		{
			UIAlpha.Lerp(jumpStageCanvas.gameObject, true, 0.3f, true);
			ActivateInGameCanvas(false);
		}
		else
		{
			UIAlpha.Lerp(jumpStageCanvas.gameObject, false, 0.3f, true);
			ActivateInGameCanvas(true);
		}
	}

	public void ActivateInGameCanvas(bool activate)
	{
		if (activate)
		{
			UIAlpha.Lerp(inGameCanvas.gameObject, true, 0.3f, false);
			inGameCanvas.OnActivate(true);
		}
		else
		{
			// The pre-game picker's icons and uses counts are refreshed each time the in-game
			// canvas is hidden.
			beforeGameCanvas.UpdateSpecialEquipmentIcon();
			UIAlpha.Lerp(inGameCanvas.gameObject, false, 0.3f, true);
			inGameCanvas.OnActivate(false);
		}
	}

	public void ActivateRunStageCanvas(bool activate)
	{
		if (activate)
		{
			UIAlpha.Lerp(runStageCanvas.gameObject, true, 0.3f, true);
			ActivateInGameCanvas(false);
		}
		else
		{
			UIAlpha.Lerp(runStageCanvas.gameObject, false, 0.3f, true);
			ActivateInGameCanvas(true);
		}
	}

	public void ActivateLadderStageCanvas(bool activate)
	{
		if (activate)
		{
			UIAlpha.Lerp(ladderStageCanvas.gameObject, true, 0.3f, true);
			ActivateInGameCanvas(false);
		}
		else
		{
			UIAlpha.Lerp(ladderStageCanvas.gameObject, false, 0.3f, true);
			ActivateInGameCanvas(true);
		}
	}

	public void ActivateVehicleStageCanvas(bool activate)
	{

		if (activate)
		{
			UIAlpha.Lerp(vehicleStageCanvas.gameObject, true, 0.3f, true);
			ActivateInGameCanvas(false);
		}
		else
		{
			UIAlpha.Lerp(vehicleStageCanvas.gameObject, false, 0.3f, true);
			ActivateInGameCanvas(true);
		}
	}

	public void ActivateShootModeCanvas(bool activate)
	{

		if (activate)
		{
			UIAlpha.Lerp(shootModeCanvas.gameObject, true, 0.3f, true);
			ActivateInGameCanvas(false);
		}
		else
		{
			UIAlpha.Lerp(shootModeCanvas.gameObject, false, 0.3f, true);
			ActivateInGameCanvas(true);
		}
	}
}
