/*
 * Hold-to-charge button for the jump start. The first press moves it from none to active and hides
 * the before-game group. Holding it advances a sine-based progress that drives the fill image and
 * the controller's arrow. Releasing it passes that progress to StartJumpMotion and locks the
 * button in end until Initialize resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class JumpStartButton : UIButton 
{
	public enum RunStartButtonState
	{
		none,
		active,
		end
	}
	public RunStartButtonState runStartButtonState;
	public Image progressImage;
	public float speed = 5;
	float rawProgress;

	void Awake()
	{
		Initialize();
		OnDownEvent += OnDown;
		OnUpEvent += OnUp;
		OnClickEvent += OnUp;
	}

	public void Initialize()
	{
		rawProgress = -Mathf.PI * 0.5f;
		progressImage.fillAmount = 0;

		runStartButtonState = RunStartButtonState.none;
	}

	protected override void Update()
	{
		if(runStartButtonState == RunStartButtonState.active && state == UIButtonState.pressed)
		{
			rawProgress += Time.deltaTime * speed;
			progressImage.fillAmount = GetProgress();

			JumpStageController.instance.UpdateArrowLocation(GetProgress());
		}
	}

	float GetProgress()
	{
		// rawProgress starts at -π/2, where sine is -1, so progress begins at 0. At speed 5 it
		// reaches 1 after π/5 ≈ 0.63 s of holding and then falls back, swinging between 0 and 1.
		return 0.5f + (Mathf.Sin(rawProgress) * 0.5f);
	}

	void OnDown(PointerEventData e)
	{
		if(runStartButtonState == RunStartButtonState.none)
		{
			CanvasController.instance.HideBeforeGameGroup();
			runStartButtonState = RunStartButtonState.active;
		}
	}

	void OnUp(PointerEventData e)
	{
		// Both the up and click events land here. The active check, together with the switch to
		// end, makes the jump start only once per charge.
		if(runStartButtonState == RunStartButtonState.active)
		{
			runStartButtonState = RunStartButtonState.end;

			JumpStageController.instance.StartJumpMotion(GetProgress());
		}
	}
}
