/*
 * Shows an in-game button for one stunt. SetStunt stores the stunt name. SetStuntIcon then shows
 * the button and copies the sprite, plus the icon size and rotation, from the stunt shop cell for
 * that stunt. Pressing the button asks the player's controller to play the stunt. SetStunt must
 * run before SetStuntIcon, because the shop cell is looked up by the current stunt.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InGameStuntButton : CustomButton{

	public Image stuntIconImage;
	public RectTransform stuntIconImageRect;
	public CanvasRenderer[] canvasRenderers;
	private bool buttonIsActivated;

	[SerializeField]
	private string _currentStunt;

	public string currentStunt{
		get{ return _currentStunt;}
		protected set{ _currentStunt=value;}
	}

	public void SetStunt(string stunt){
		currentStunt=stunt;

	}

	public void SetStuntIcon(Sprite sprite){
		ActivateButton(true);
		stuntIconImage.sprite=sprite;
		// The same stunt shop cell is looked up twice, once for the size and once for the
		// rotation.
		stuntIconImage.GetComponent<RectTransform>().sizeDelta=CanvasController.instance.stuntShopCanvas.GetStuntCellIconRect(currentStunt).sizeDelta;
		stuntIconImage.rectTransform.rotation=CanvasController.instance.stuntShopCanvas.GetStuntCellIconRect(currentStunt).rotation;
	}

	/// <summary>
	/// Toggling the whole GameObject means a deactivated button gets no pointer events until it is
	/// activated again.
	/// </summary>
	public void ActivateButton(bool activate){
		buttonIsActivated=activate;
		gameObject.SetActive(activate);
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		// The stunt fires on pointer down rather than on release.
		SPlayer.instance.controller.PlayStunt(currentStunt,0.2f);
	}

}
