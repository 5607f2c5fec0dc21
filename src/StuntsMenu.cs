/*
 * Drives the stunt preview. A fan object spins every frame, and each menu activation turns the
 * preview controller's physics on or off, applying the player's outfit whenever the menu is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class StuntsMenu : MonoBehaviour
{
    public ShopStuntButton shopStuntButton;
    public SController controller;

    public Transform fan;
    public float fanRotateSpeed;

    private bool initialized = false;

    private void Update()
    {
        fan.rotation *= Quaternion.Euler(0, fanRotateSpeed * Time.deltaTime, 0);
    }

    public void OnMenuActivate(bool activate)
    {
        if (activate == true)
        {
            // The controller is set up only on the first activation; later activations only
            // reapply the outfit and physics.
            if (initialized == false)
            {
                controller.gameObject.SetActive(true);
                controller.InitializeWithSettings(controller.startInitSettings);
                controller.ShowSAnimationObjectGraphics(false);
                controller.controllerState = SCState.physics;
                initialized = true;
            }

            CanvasController.instance.outfitCanvasManager.ApplyOutfitToPlayer(controller);

            controller.EnableSPhysicsObject(true);
            controller.ShowSAnimationObjectGraphics(false);
        }
        else
        {
            controller.EnableSPhysicsObject(false);
        }
    }


}
