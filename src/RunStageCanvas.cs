/*
 * Holds the run-stage UI. It switches between the before-run group and the run-direction group
 * with 0.3 s alpha fades, and lets a button request a forced jump by setting a flag on the run
 * stage controller.
 */
using UnityEngine;

public class RunStageCanvas : MonoBehaviour {

	public static RunStageCanvas instance;

	public RunStartButton runStartButton;


	public GameObject beforeRunGroup;
	public GameObject runDirectionGroup;

	public UIButton rightAngleButton;
	public UIButton leftAngleButton;

	public void ForcedJump(){
		RunStageController.instance.forcedJump=true;
	}


	public void SetBeforeRunState(){
		UIAlpha.Lerp(beforeRunGroup,true,0.3f,true);
		// The direction group is switched off at once rather than faded out.
		runDirectionGroup.SetActive(false);
	}
	public void SetRunDirectionState(){
		UIAlpha.Lerp(beforeRunGroup,false,0.3f,true);
		UIAlpha.Lerp(runDirectionGroup,true,0.3f,true);
	}	
}
