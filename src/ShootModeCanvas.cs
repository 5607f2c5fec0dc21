/*
 * Forwards shooting-mode button input to the player's weapon controller and shows ammo text.
 * DoUpdate must be called each frame from outside. It polls the button states: holding the shoot
 * button shoots, left rotates by +1 and right by -1, and left wins when both are held.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShootModeCanvas : MonoBehaviour {
	public static ShootModeCanvas instance;

	public UIButton shootInputButton;

	public UIButton rotateLeftButton;
	public UIButton rotateRightButton;

	public Text ammoText;



	public void StopShooting(){
		SPlayer.instance.controller.weaponController.StopShooting();
	}

	public void DoUpdate(){
		if(shootInputButton.state==UIButtonState.pressed){
			SPlayer.instance.controller.weaponController.ShootInput();
		}
		if(rotateLeftButton.state==UIButtonState.pressed){
			SPlayer.instance.controller.weaponController.RotateInput(1);
		}else if(rotateRightButton.state==UIButtonState.pressed){
			SPlayer.instance.controller.weaponController.RotateInput(-1);
		}
	}

	public void SetAmmoCount(int ammo){
		ammoText.text=ammo.ToString();
	}
	public void SetAmmoCount(int ammo,int leftAmmo,SWeapon weapon){
		// Only the weapon held by the player's controller updates the text; for example, ammo 12
		// and leftAmmo 30 shows "12/30".
		if(weapon.currentController==SPlayer.instance.controller)
			ammoText.text=ammo+"/"+leftAmmo;
	}
	public void SetReloading(bool active){
		// Turning reloading off blanks the text until the next SetAmmoCount.
		if(active)ammoText.text="Reloading...";else ammoText.text=string.Empty;
	}
}
