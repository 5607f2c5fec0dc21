/*
 * Runs a screen fade. Activate fades lerpGroup in or out, blocks raycasts on raycastTarget for
 * part of the fade, and calls the given callback after a delay counted in real time. While a
 * transition is pending, isLerping makes later Activate calls return at once. Initialize must run
 * first to publish the static instance. Each accepted call also asks AdManager, when it exists,
 * for an interstitial.
 */
using UnityEngine;
using System.Collections;
using ValdatixUtils.Monetization;
public class SceneTransition : MonoBehaviour {
	private static SceneTransition _instance;
	public static SceneTransition instance{get{return _instance;}
		set{ _instance=value;}}
	public GameObject lerpGroup;
	public System.Action cachedOnComplete;
	private bool isLerping;
	public UnityEngine.UI.Graphic raycastTarget;

	private float transitionInDuration=0.5f;
	private float transitionOutDuration=0.5f;
	private float transitionInActionDelay=0.6f;
	private float transitionOutActionDelay=0.6f;

	public void Initialize(){
		instance=this;
	}

	public void Activate(bool activate,System.Action onComplete){
		if (isLerping) 
		{
			return;
		}	

		if (AdManager.instance != null)
		{
			AdManager.instance.ShowInterstitial(new InterstitialParams());
		}
			
		isLerping=true;
		cachedOnComplete=onComplete;
		if(activate){
			UIAlpha.Lerp(lerpGroup,true,transitionInDuration,true);
			// The callback fires at 0.6 s, after the 0.5 s fade. isLerping is cleared only after
			// the callback returns, so an Activate call made from inside the callback is dropped.
			RunActionNonDeltaTime(()=>
				{
					if(cachedOnComplete!=null)cachedOnComplete();
					isLerping=false;
				}, transitionInActionDelay);
			raycastTarget.raycastTarget=true;
			// Input is blocked for 0.36 s (0.6 × 0.6), covering most of the fade.
			RunActionNonDeltaTime(()=>raycastTarget.raycastTarget=false, transitionInActionDelay*0.6f);
		}else{
			UIAlpha.Lerp(lerpGroup,false,transitionOutDuration,true);
			RunActionNonDeltaTime(()=>
				{
					if(cachedOnComplete!=null)cachedOnComplete();
					isLerping=false;
				}, transitionOutActionDelay);
			raycastTarget.raycastTarget=true;
			// The fade-out branch uses the in-delay here too, so it also blocks for 0.36 s.
			RunActionNonDeltaTime(()=>raycastTarget.raycastTarget=false, transitionInActionDelay*0.6f);
		}
	}

	public Coroutine RunActionNonDeltaTime(System.Action action,float timeDelay)
	{
		return StartCoroutine(runActionNonDeltaTime(action,timeDelay));
	}
	/// <summary>
	/// WaitForSecondsRealtime ignores Time.timeScale, so the delay still passes while the game is
	/// paused.
	/// </summary>
	IEnumerator runActionNonDeltaTime(System.Action action,float timeDelay)
	{
		yield return new WaitForSecondsRealtime (timeDelay);
		if (action != null)
			action ();
	}
}
