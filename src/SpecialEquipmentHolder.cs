/*
 * Spends the level's per-item use counts to start a jetpack, parachute or hook for one character.
 * Each activator returns false without counting a use when no uses remain or the item cannot
 * start. The jetpack and parachute need the character not to be grabbing, and the hook needs
 * CreateRope to succeed. On success, each records lastEquipedItemTime, counts one use and
 * refreshes the canvas counter.
 */
using UnityEngine;

public class SpecialEquipmentHolder : MonoBehaviour
{
    public SController controller;
    public SAController animationController;
    public SPController physicsController;
    public float lastEquipedItemTime;
    
    [Header("Jetpack")]
    public Transform jetpackPrefab;

    [Header("Parachute")] 
    public Transform parachutePrefab;

    [Header("Hook")] 
    public Transform hookPrefab;
    public HookController hookController;
    

    public bool ActivateJetpack()
    {
        if (LevelController.instance.GetUsesCount("jetpack") <= 0)
        {
            return false;
        }
        
        if (!physicsController.isGrabbing)
        {
            // The jetpack spawns at the "spine0" limb's position and rotation.
            SPhysicsLimb limb = physicsController.physicsLimbs[SUtils.GetLimb("spine0")];
            Transform jetpack = Instantiate(jetpackPrefab, limb.transform.position,
               limb.transform.rotation);
            
            // The animation pose is first aligned to the physics pose. The animation object is
            // then turned -90 degrees about z relative to "spine0" for 1 s before resetting to
            // identity.
            SUtils.AlignAnimationToPhysics(physicsController,
               animationController,
               controller.activeAnimation.pToAConvertions,
               null);

            animationController.animationObjectTransform.rotation = animationController.animationLimbs[SUtils.GetLimb("spine0")].transform.rotation * Quaternion.Euler(0,0, -90);
            controller.PlayStuntHard("jetpack_idle_0");

            SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() =>
            {
                animationController.animationObjectTransform.rotation = Quaternion.Euler(0, 0, 0);
                return;
            }, 1);

            jetpack.GetComponent<JetpackController>().EquipOnStickmanController(controller);
            lastEquipedItemTime = Time.time;
            LevelController.instance.CountSpecialEquipmentUse("jetpack", 1);
            
            InGameCanvas.instance.UpdateUsesCount();

            return true;
        }

        return false;
    }

    public bool ActivateParachute()
    {
        if (LevelController.instance.GetUsesCount("parachute") <= 0)
        {
            return false;
        }
        
        if (!physicsController.isGrabbing)
        {
            // The parachute spawns at the character's middle grab point.
            Instantiate(parachutePrefab, physicsController.GetMiddleGrabPoint(), Quaternion.identity);
            physicsController.StepGrab();
            lastEquipedItemTime = Time.time;
            LevelController.instance.CountSpecialEquipmentUse("parachute", 1);
            InGameCanvas.instance.UpdateUsesCount();

            return true;
        }

        return false;
    }

    public bool ActivateHook()
    {
        if (LevelController.instance.GetUsesCount("hook") <= 0)
        {
            return false;
        }
        
        // CreateRope fails when a hook is already active or its raycast misses, so no use is spent
        // in those cases.
        if (hookController.CreateRope())
        {
            lastEquipedItemTime = Time.time;
            LevelController.instance.CountSpecialEquipmentUse("hook", 1);
            
            InGameCanvas.instance.UpdateUsesCount();
            return true;
        }

        return false;
    }
}
