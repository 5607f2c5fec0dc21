/*
 * A hold-to-charge button. The first press starts a charge, Update advances the progress while the
 * button stays pressed, and release or click ends the charge and reports the final value through
 * endEvent. The state only moves from none to active to end, so later presses do nothing until
 * Initialize resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RisingButton : UIButton {
	public enum RisingButtonState {
		none,
		active,
		end
	}
	public System.Action<float> updateEvent;
	public System.Action<float> endEvent;
	public RisingButtonState risingButtonState;
	public float speed=5;
	public Image progressImage;
	private float rawProgress;

	/// <summary>
	/// Maps the raw phase through a sine into 0..1. -PI/2 gives 0, 0 gives 0.5 and PI/2 gives 1,
	/// after which the value falls again, so holding too long lowers the result.
	/// </summary>
	private float GetProgress(){
		
		return 0.5f+Mathf.Sin(rawProgress)*0.5f;
	}
	void Awake(){
		Initialize();
		OnDownEvent+=OnDown;
		OnUpEvent+=OnUp;
		// Click is routed to OnUp as well; the state check there makes the second call (up, then
		// click) do nothing.
		OnClickEvent+=OnUp;
	}
	public void Initialize(){
		rawProgress=-Mathf.PI/2;
		progressImage.fillAmount=0;
		risingButtonState=RisingButtonState.none;
	}
	void Update () {
		if(risingButtonState==RisingButtonState.active&&state==UIButtonState.pressed){
			rawProgress+=Time.deltaTime*speed;
			progressImage.fillAmount=GetProgress();
			if(updateEvent!=null)updateEvent(GetProgress());
		}
	}
	void OnDown(PointerEventData e){
		
		if(risingButtonState==RisingButtonState.none){
			risingButtonState=RisingButtonState.active;
		}
	}
	void OnUp(PointerEventData e){
		if(risingButtonState==RisingButtonState.active){
			risingButtonState=RisingButtonState.end;
			if(endEvent!=null)endEvent(GetProgress());
		}
	}
}
