/*
 * Hold-to-charge gas button. The first press hides the before-game group and starts a fill that
 * oscillates between 0 and 1 while the button is held. The first release or click calls GasVehicle
 * with the fill value at that moment, and the end state blocks any repeat.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VehicleGasButton : UIButton
{
    public VehicleGasButtonState vehicleGasButtonState;

    public enum VehicleGasButtonState
    {
        none,
        active,
        end
    }

    public Image progressImage;

    private float rawProgress;

    public float speed = 5;

    /// <summary>
    /// Returns 0 at the start and 1 after π/speed seconds of holding, then falls back toward 0.
    /// </summary>
    private float GetProgress() { return  0.5f + Mathf.Sin(rawProgress) * 0.5f; }

    private void Awake()
    {
        Initialize();
        OnDownEvent += OnDown;
        OnUpEvent += OnUp;
        OnClickEvent += OnUp;
    }

    public void Initialize()
    {
        rawProgress = -0.5f * Mathf.PI;
        progressImage.fillAmount = 0;
        vehicleGasButtonState = VehicleGasButtonState.none;
    }

    private void Update()
    {
        if(vehicleGasButtonState == VehicleGasButtonState.active)
        {
            if (state == UIButtonState.pressed)
            {
                rawProgress += Time.deltaTime * speed;

                progressImage.fillAmount = GetProgress();
            }
        }
        
    }

    private void OnDown(PointerEventData e)
    {
        if(vehicleGasButtonState == VehicleGasButtonState.none)
        {
            CanvasController.instance.HideBeforeGameGroup();
            vehicleGasButtonState = VehicleGasButtonState.active;
        }
    }

    private void OnUp(PointerEventData e)
    {
        if(vehicleGasButtonState == VehicleGasButtonState.active)
        {
            vehicleGasButtonState = VehicleGasButtonState.end;

            VehicleStageController.instance.GasVehicle(GetProgress());
        }
    }


}
