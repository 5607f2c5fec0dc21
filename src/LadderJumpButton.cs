/*
 * Hold-to-charge jump button for the ladder stage. It works like the jump-start button, but
 * charging and releasing only take effect while LadderStageController reports canClimb. A press
 * moves it from none to active and hides the before-game group. Holding it advances a sine
 * progress that runs 0→1→0 for the fill and arrow, and a valid release starts the jump with that
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LadderJumpButton : UIButton 
{
	public enum LadderJumpButtonState
	{
		none,
		active,
		end
	}
	public LadderJumpButtonState ladderJumpButtonState;
	float minAngle;
	float maxAngle;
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
		// Reads the jump angle limits from LadderStageController.instance, so that controller must
		// already exist when Awake runs.
		minAngle = LadderStageController.instance.minJumpAngle;
		maxAngle = LadderStageController.instance.maxJumpAngle;

		rawProgress = -Mathf.PI * 0.5f;
		progressImage.fillAmount = 0;

		ladderJumpButtonState = LadderJumpButtonState.none;
	}

	void Update()
	{
		if(ladderJumpButtonState == LadderJumpButtonState.active && state == UIButtonState.pressed && LadderStageController.instance.canClimb == true)
		{
			rawProgress += Time.deltaTime * speed;
			progressImage.fillAmount = GetProgress();

			LadderStageController.instance.UpdateArrowLocation(GetProgress());
		}
	}


	float GetProgress()
	{
		return 0.5f + (Mathf.Sin(rawProgress) * 0.5f);
	}

	void OnDown(PointerEventData e)
	{
		if(ladderJumpButtonState == LadderJumpButtonState.none)
		{
			ladderJumpButtonState = LadderJumpButtonState.active;
			CanvasController.instance.HideBeforeGameGroup();
		}
	}

	void OnUp(PointerEventData e)
	{
		// If climbing is not allowed at release, the state stays active, so charging resumes and a
		// later release can still start the jump. Up and click events both route here, but after
		// the switch to end only the first one acts.
		if(ladderJumpButtonState == LadderJumpButtonState.active && LadderStageController.instance.canClimb == true)
		{
			LadderStageController.instance.StartJumpMotion(GetProgress());
			ladderJumpButtonState = LadderJumpButtonState.end;
		}
	}
}
