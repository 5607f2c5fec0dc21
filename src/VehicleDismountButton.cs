/*
 * Hold-to-charge dismount button. While it is held after the first press, a fill oscillates
 * between 0 and 1 and moves the stage arrow. Releasing fires one dismount with the fill value at
 * that moment. The state goes none, active, end, so only the first press and release count until
 * Initialize resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VehicleDismountButton : UIButton
{
    public VehicleDismountButtonState vehicleDismountButtonState;

    public enum VehicleDismountButtonState
    {
        none,
        active,
        end
    }

    public Image progressImage;

    private float rawProgress;

    public float speed = 5;

    /// <summary>
    /// rawProgress starts at -π/2, where sin is -1, so progress starts at 0. At speed 5 it reaches
    /// 1 after π/5 ≈ 0.63 s of holding, then falls back, and the cycle repeats.
    /// </summary>
    private float GetProgress() { return 0.5f + Mathf.Sin(rawProgress) * 0.5f; }

    private void Awake()
    {
        Initialize();
        OnDownEvent += OnDown;
        OnUpEvent += OnUp;
        // A click also goes to OnUp. Because the state becomes end, a second call cannot dismount
        // again.
        OnClickEvent += OnUp;
    }

    public void Initialize()
    {
        rawProgress = -0.5f * Mathf.PI;
        progressImage.fillAmount = 0;
        vehicleDismountButtonState = VehicleDismountButtonState.none;
    }

    private void Update()
    {
        if(vehicleDismountButtonState == VehicleDismountButtonState.active)
        {
            if (state == UIButtonState.pressed)
            {
                rawProgress += Time.deltaTime * speed;

                progressImage.fillAmount = GetProgress();

                VehicleStageController.instance.UpdateArrowLocation(GetProgress());
            }
        }
        
    }

    private void OnDown(PointerEventData e)
    {
        if(vehicleDismountButtonState == VehicleDismountButtonState.none)
        {
            vehicleDismountButtonState = VehicleDismountButtonState.active;
        }
    }

    private void OnUp(PointerEventData e)
    {
        if(vehicleDismountButtonState == VehicleDismountButtonState.active)
        {
            vehicleDismountButtonState = VehicleDismountButtonState.end;

            VehicleStageController.instance.VehicleDismount(GetProgress());  
        }
    }

}
