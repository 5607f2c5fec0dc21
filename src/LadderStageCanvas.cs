/*
 * Connects the ladder climb controls to LadderStageController. Every action first checks that
 * controller's canClimb flag, and any real input hides the before-game group. GetInput polls the
 * back and forward buttons and sends a climb direction, while ForcedDrop and Hang forward single
 * commands.
 */
using UnityEngine;

public class LadderStageCanvas : MonoBehaviour 
{
	public static LadderStageCanvas instance;
	public GameObject ladderClimbGroup;
	public UIButton backClimbButton;
	public UIButton forwardClimbButton;
	public LadderJumpButton ladderJumpButton;

	public void ActivateLadderClimbGroup(bool activate)
	{
		UIAlpha.Lerp(ladderClimbGroup, activate, 0.3f, true);	
	}

	public void ForcedDrop()
	{
		if(LadderStageController.instance.canClimb == true)
		{
			CanvasController.instance.HideBeforeGameGroup();
			LadderStageController.instance.ForcedDrop();
		}
	}

	public void Hang()
	{
		if(LadderStageController.instance.canClimb == true)
		{	
			CanvasController.instance.HideBeforeGameGroup();
			LadderStageController.instance.Hang();
		}
	}

	public void GetInput()
	{
		// Back (-1) takes priority over forward (1). With neither held, 0 is sent so the climb
		// input clears. No input is sent at all while canClimb is false.
		if(LadderStageController.instance.canClimb)
		{
			if(backClimbButton.state == UIButtonState.pressed)
			{
				CanvasController.instance.HideBeforeGameGroup();
				LadderStageController.instance.ClimbInput(-1);
			}
			else if(forwardClimbButton.state == UIButtonState.pressed)
			{
				CanvasController.instance.HideBeforeGameGroup();
				LadderStageController.instance.ClimbInput(1);
			}
			else
			{
				LadderStageController.instance.ClimbInput(0);
			}
		}
	}
}
