/*
 * Runs a shoot-mode session. EnterShootMode looks up the prefab for the weapon name GameData
 * reports, spawns it, restores ammo counts saved from the previous session, hands the weapon to
 * the IK and the controller, shows the shoot canvas and starts a slowmotion whose callback is
 * EndShootTrigger. While state is shoot and the game is in gameplay, Update refreshes the canvas
 * and the IK every frame. Ending takes two steps: StopShooting or the real-time timer only sets
 * forcedShootStop, and EndShootTrigger then calls EndShootMode. EndShootMode saves the ammo,
 * removes the weapon and restores the UI.
 */
using System.Collections.Generic;
using UnityEngine;

public class SWeaponController : MonoBehaviour
{
    public SWeaponControllerState state;
    public SController controller;
    public SWeaponIK weaponIK;
    public SWeapon currentWeapon;
    public List<WeaponSpawnPrefab> prefabs;
    public WeaponSpawnPrefab currentPrefab;

    public float rotateSpeed = 10;
    public const float maxShootModeRealTimeDuration = 15f;
    public bool forcedShootStop = false;
    private WeaponAmmoState cachedWeaponAmmoState;
    public bool EnterShootMode(SController _controller)
    {
        // The grab check reads the controller already stored in the field. The argument replaces
        // it only after the prefab lookup succeeds.
        if (!controller.physicsController.isGrabbing)
        {
            currentPrefab = GetWeaponPrefab(SinglentonMonoBehaviour < GameData >.instance.PPGetCurrentWeaponName());
            // A missing entry or prefab returns false and leaves state, weapon and UI unchanged.
            if(currentPrefab == null || currentPrefab.weaponPrefab == null)
            {
                return false;
            }
            state = SWeaponControllerState.shoot;
            controller = _controller;
            forcedShootStop = false;
            Transform t = GameObject.Instantiate(currentPrefab.weaponPrefab);
            currentWeapon = t.GetComponent<SWeapon>();
            // Null on the first session, so the prefab's own ammo counts stay in use until a
            // session has ended once.
            if(cachedWeaponAmmoState != null)
            {
                currentWeapon.ammoCount = cachedWeaponAmmoState.ammoCount;
                currentWeapon.maxAmmoCount = cachedWeaponAmmoState.maxAmmoCount;
                currentWeapon.totalAmmoCount = cachedWeaponAmmoState.totalAmmoCount;
            }
            weaponIK.currentWeapon = currentWeapon;
            controller.EnterShootMode();
            CanvasController.instance.ActivateShootModeCanvas(true);
            currentWeapon.OnStickmanEquip();
            SinglentonMonoBehaviour<SlowmotionManager>.instance.StopSlowmotion();
            SinglentonMonoBehaviour<SlowmotionManager>.instance.CreateSlowmotion(new SlowmotionManager.SlowmotionParams(0.05f, 0.5f, 6, 0.5f,EndShootTrigger));
            // After 15 real seconds this session, if it still runs, is flagged to stop;
            // EndShootTrigger acts on the flag.
            SWeapon sessionWeapon = currentWeapon;
            SinglentonMonoBehaviour<CoroutineManager>.instance.RunActionNonDeltaTime(()=> {
                // The captured weapon makes a timer left over from an earlier session do nothing
                // once a new weapon has been spawned.
                if (!forcedShootStop && currentWeapon == sessionWeapon)
                {
                    StopShooting();
                }
            }, maxShootModeRealTimeDuration);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when the flag was set and the session was actually ended.
    /// </summary>
    public bool EndShootTrigger()
    {
        if (forcedShootStop)
        {
            EndShootMode();
            return true;
        }
        return false;
    }

    public void EndShootMode()
    {
        state = SWeaponControllerState.none;
        // Ammo is read before RemoveWeapon, because that call destroys the weapon object once its
        // shrink tween finishes.
        cachedWeaponAmmoState = new WeaponAmmoState()
        {
            ammoCount = currentWeapon.ammoCount,
            maxAmmoCount = currentWeapon.maxAmmoCount,
            totalAmmoCount = currentWeapon.totalAmmoCount
        };
        currentWeapon.RemoveWeapon();
        weaponIK.currentWeapon = null;
        currentWeapon = null;
        controller.ExitShootMode();
        CanvasController.instance.ActivateShootModeCanvas(false);
        InGameCanvas.instance.ActivateShootModeButton(true);
    }
    private void Update()
    {
        if (state == SWeaponControllerState.shoot)
        {
            if (GameController.instance.gameState == GameState.gameplay)
            {
                ShootModeCanvas.instance.DoUpdate();
                weaponIK.UpdateWeaponIK();
                weaponIK.UpdateWeaponPosition();
            }
        }
    }

    public void RotateInput(int direction)
    {
        // Uses unscaled time so aiming speed is unaffected by slowmotion. With rotateSpeed 10,
        // holding direction 1 adds 10 degrees per real second to aimingAngle.
        weaponIK.RotateAim(direction * Time.unscaledDeltaTime * rotateSpeed);
    }

    public void StopShooting()
    {
        forcedShootStop = true;
    }

    public void ShootInput()
    {
        currentWeapon.Shoot();
    }

    /// <summary>
    /// Linear search on exact name; the first match wins and null means no entry.
    /// </summary>
    public WeaponSpawnPrefab GetWeaponPrefab(string weaponName)
    {
        for (int i = 0; i < prefabs.Count; i++)
        {
            if(prefabs[i].weaponName == weaponName)
            {
                return prefabs[i];
            }
        }
        return null;
    }
}
[System.Serializable]
public class WeaponSpawnPrefab
{
    public string weaponName;
    public Transform weaponPrefab;
}

[System.Serializable]
public class WeaponAmmoState
{
    public int maxAmmoCount;
    public int totalAmmoCount;
    public int ammoCount;
}
