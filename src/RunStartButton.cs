/*
 * Hold-to-start button for a run. The first press hides the before-game group and starts charging.
 * While the button is held, Update grows a sine-shaped progress that drives the fill, colour and
 * size of the progress image. Release or click starts the run motion with the progress reached.
 * The state goes none, active, end, and only Initialize puts it back to none.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RunStartButton : UIButton {
	public enum RunStartButtonState{
		none,
		active,
		end
	}
	public RunStartButtonState runStartButtonState;
	public Image progressImage;

	private float rawProgress;
	public float speed=5;

	private Vector3 startSizeDelta;

	public AnimationCurve sizeCurve;

	public Gradient colorGradient;
	/// <summary>
	/// 0.5 + 0.5*sin(raw): starting from -PI/2 the value is 0. At speed 5, holding for about 0.314
	/// s adds 1.57 and reaches 0.5; past PI/2 the value falls back again.
	/// </summary>
	private float GetProgress(){
		
		return 0.5f+Mathf.Sin(rawProgress)*0.5f;
	}
	void Awake(){
		// The starting size is captured before Initialize, because Initialize scales that size by
		// sizeCurve at 0.
		startSizeDelta=progressImage.GetComponent<RectTransform>().sizeDelta;

		Initialize();
		OnDownEvent+=OnDown;
		OnUpEvent+=OnUp;
		OnClickEvent+=OnUp;
	}
	public void Initialize(){
		rawProgress=-Mathf.PI/2;
		progressImage.fillAmount=0;
		runStartButtonState=RunStartButtonState.none;
		// Also resets the inherited press state, so Update does no charging until a new press
		// arrives.
		state=UIButtonState.none;
		progressImage.color=colorGradient.Evaluate(0);
		progressImage.GetComponent<RectTransform>().sizeDelta=startSizeDelta*sizeCurve.Evaluate(0);
	}
	protected override void Update () {
		if(runStartButtonState==RunStartButtonState.active&&state==UIButtonState.pressed){
			rawProgress+=Time.deltaTime*speed;
			progressImage.fillAmount=GetProgress();
			progressImage.color=colorGradient.Evaluate(Mathf.Clamp01(GetProgress()));


			progressImage.GetComponent<RectTransform>().sizeDelta=startSizeDelta*sizeCurve.Evaluate(Mathf.Clamp01(GetProgress()));
		}
	}
	void OnDown(PointerEventData e){
		if(runStartButtonState==RunStartButtonState.none){
			
			// Runs only on the first press of a cycle, together with the switch to active.
			CanvasController.instance.HideBeforeGameGroup();
			runStartButtonState=RunStartButtonState.active;
		}
	}
	void OnUp(PointerEventData e){
		if(runStartButtonState==RunStartButtonState.active){
			runStartButtonState=RunStartButtonState.end;
			// The run strength is the progress at the moment of release, anywhere in 0..1.
			RunStageController.instance.StartRunMotion(GetProgress());
		}
	}
}
