/*
 * Drives a physics jetpack strapped to a character's spine by a fixed joint and pushed by the
 * player's torque input while fuel lasts. Equipping caches every limb's angular drag and replaces
 * it; ungrab, fuel expiry and restart each write the cached values back. Fuel drains per physics
 * step only while input is non-zero, and the indicator tracks how much remains. Once the player
 * lets go, it is flung off, flagged used, and keeps firing in random directions until the fuel is
 * gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class JetpackController : MonoBehaviour, IGrabListener
{
   private bool ungrabed;
   private bool used;
   private bool isCameraFollowing;
   private float lastRandomJetpackDirectionTime;
   private float beforeEndUseForce;

   public float forceAngle = 60f;
   public float torqueModifier = 5f;

   public float targetAngularDrag = 1f;

   public SController targetController;
   public Rigidbody rb;
   public FixedJoint playerSpineConnectionJoint;
   public GameObject grabObject;
   public float fuel;
   public float maxFuel;
   public Gradient indicatorColor;
   public SpriteRenderer indicatorSprite;
   public Transform indicatorTransform;
   public Vector3 startScale;
   public Vector3 endScale;
   public Transform graphicsHolder;

   public List<SPController> grabedControllers = new List<SPController>();

   public float input;
   public float force;
   public float verticalForce;

   public float maxRbVelocityMagnitude;

   public float[] cachedLimbsAngularDrags;

   public ParticleSystem[] effects;
   private bool effectsActive = true;
   public AudioSource audioSource;
   public float audioSourceVolume;

   private void Awake()
   {
      used = false;
      // A "custom-fuel" property in the player configuration overrides maxFuel; int.Parse throws
      // if the value is not an integer.
      PlayerCustomProperty fuelProp = LevelController.instance.initMapData.playerConfiguration.GetProperty("custom-fuel");
      if (fuelProp == null)
      {
         fuel = maxFuel;
      }
      else
      {
         maxFuel = int.Parse(fuelProp.propertyValue);
         fuel = maxFuel;
      }

      // Cached because force is overwritten with random values once the jetpack is used.
      beforeEndUseForce = force;
      
      SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnInGameRestartEvent>(OnInGameRestart);

      for (int i = 0; i < effects.Length; i++)
      {
         effects[i].gameObject.SetActive(true);
      }
      
      // effectsActive starts true, so this call does switch every effect's emission off.
      ActivateEffects(false);
   }

   public void OnInGameRestart(OnInGameRestartEvent e)
   {
      if (targetController != null)
      {
         if (playerSpineConnectionJoint != null)
         {
            Destroy(playerSpineConnectionJoint);
         }

         for (int i = 0; i < cachedLimbsAngularDrags.Length; i++)
         {
            targetController.physicsController.physicsLimbs[i].rb.angularDrag = cachedLimbsAngularDrags[i];
         }

         ungrabed = true;
         grabObject.layer = 0;
         rb.drag = 0f;
         rb.velocity = new Vector3(0, 0, 0);

         for (int i = 0; i < cachedLimbsAngularDrags.Length; i++)
         {
            targetController.physicsController.physicsLimbs[i].rb.angularDrag = cachedLimbsAngularDrags[i];
         }
         
         targetController = null;
         // After the velocity is zeroed, the body stays kinematic for 0.1 s, then physics resumes.
         rb.isKinematic = true;
         
         SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() =>
         {
            rb.isKinematic = false;
            return;
         },  0.1f);
      }
   }

   /// <summary>
   /// Also stops any temporary camera follow when the fuel is out.
   /// </summary>
   public bool FuelIsZero()
   {
      if (fuel <= 0f)
      {
         CameraFollow.instance.StopTempFollow();
         return true;
      }
      
      return false;
   }

   private void FixedUpdate()
   {
      // Reads as (equipped, fueled and not released) or (used and fueled), because && binds
      // tighter than ||.
      if (targetController != null && fuel > 0f && !ungrabed || used && fuel > 0f)
      {
         if (used)
         {
            // Every 2 s, a released jetpack picks a new input in [-1, 1], an angle in [0, 360) and
            // a force of 0.3 to 1.5 times the equipped force.
            if (Time.time > lastRandomJetpackDirectionTime + 2f)
            {
               lastRandomJetpackDirectionTime = Time.time;
               input = Random.Range(-1f, 1f);
               forceAngle = Random.Range(0f, 360f);
               force = Random.Range(0.3f, 1.5f) * beforeEndUseForce;
            }
         }
         else
         {
            input = SPlayer.instance.controller.torqueInput;            
         }

         if (input != 0)
         {
            // Unit vector at forceAngle from +x, with x scaled by input; at 60 degrees and input
            // -1 it is (-0.5, 0.87), pushing up and left.
            Vector3 dir = Quaternion.Euler(0, 0, forceAngle) * new Vector3(1, 0, 0);
            dir.x *= input;
            dir.Normalize();
            // Above maxRbVelocityMagnitude no force is added, but fuel still drains.
            if (rb.velocity.magnitude < maxRbVelocityMagnitude)
            {
               rb.AddForce(dir * force);
               audioSource.volume = audioSourceVolume;
               ActivateEffects(true);
            }
            
            // Fuel counts seconds of thrust: a maxFuel of 3 allows 3 s of held input.
            fuel -= Time.fixedDeltaTime;

            if (fuel <= 0)
            {
               fuel = 0;
               OnFuelExpire();
            }

            // Progress runs from 0 at full to 1 when empty, driving both the gradient colour and
            // the scale from startScale to endScale.
            indicatorSprite.color = indicatorColor.Evaluate(1f - Mathf.Clamp01(fuel / maxFuel));
            indicatorTransform.localScale = Vector3.Lerp(startScale, endScale, 1 - Mathf.Clamp01(fuel / maxFuel));
         }
         else
         {
            audioSource.volume = 0;
            ActivateEffects(false);
         }

         if(targetController != null &&!targetController.physicsController.isGrounded)
         {
             // Torque is the signed angle from the jetpack's up to world up, times torqueModifier.
             // A 30 degree tilt with modifier 5 gives 150 about z, righting the jetpack while the
             // wearer is airborne.
             rb.AddTorque(new Vector3(0, 0, Vector3.SignedAngle(rb.transform.up, Vector3.up, new Vector3(0, 0, 1)) * torqueModifier));
         }
      }
      
      // Once the jetpack is detached and used, the camera follows it a single time if some
      // controller still holds it.
      if (targetController == null && used && grabedControllers != null && grabedControllers.Count > 0 && !isCameraFollowing)
      {
         isCameraFollowing = true;
         CameraFollow.instance.TempFollow(new TempFollowSettings()
         {
            target = graphicsHolder,
            offset = Vector3.zero,
            delayBeforeFollow = 0f,
            useTimeDelta = false,
            targetCamSize = 4.2f,
            inTransitionTime = 0.2f,
            followTime = 3f,
            outTransitionTime = 0.3f
         });
      }
   }

   public void ActivateEffects(bool activate)
   {
      if (effectsActive != activate)
      {
         effectsActive = activate;
         for (int i = 0; i < effects.Length; i++)
         {
            effects[i].enableEmission = activate;
         }
      }
   }

   public void OnFuelExpire()
   {
      rb.drag = 0f;
      grabObject.layer = 0;
      audioSource.enabled = false;
      if (targetController != null)
      {
         for (int i = 0; i < cachedLimbsAngularDrags.Length; i++)
         {
            targetController.physicsController.physicsLimbs[i].rb.angularDrag = cachedLimbsAngularDrags[i];
         }
      }
      ActivateEffects(false);
   }

   /// <summary>
   /// Sets targetController, which FixedUpdate needs before it can thrust. It also joins the body
   /// to the "spine1" limb and swaps each limb's angular drag for targetAngularDrag after caching
   /// the old value.
   /// </summary>
   public void EquipOnStickmanController(SController c)
   {
      playerSpineConnectionJoint = rb.gameObject.AddComponent<FixedJoint>();
      playerSpineConnectionJoint.enablePreprocessing = false;
      playerSpineConnectionJoint.connectedBody = c.physicsController.physicsLimbs[SUtils.GetLimb("spine1")].rb;
      targetController = c;
      targetController.physicsController.StepGrab();
      
      cachedLimbsAngularDrags = new float[SUtils.limbsCount];
      for (int i = 0; i < cachedLimbsAngularDrags.Length; i++)
      {
         cachedLimbsAngularDrags[i] = targetController.physicsController.physicsLimbs[i].rb.angularDrag;
         targetController.physicsController.physicsLimbs[i].rb.angularDrag = targetAngularDrag;
      }
      
      // Tweens the graphics in from zero scale over 0.2 s, unaffected by time scale.
      Go.from(graphicsHolder, 0.2f, new GoTweenConfig().scale(0).setEaseType(GoEaseType.QuadInOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
   }

   public void OnGrab(GrabLimb grabLimb, Rigidbody connectionRb)
   {
      SPController c = grabLimb.limb.transform.GetComponentInParentRecursively<SPController>(true);
      if (!grabedControllers.Contains(c))
      {
         grabedControllers.Add(c);
      }
   }

   public void OnUngrab(GrabLimb grabLimb)
   {
      SPController c = grabLimb.limb.transform.GetComponentInParentRecursively<SPController>(true);
      // Only the player's first release detaches the jetpack; other holders are simply dropped
      // from grabedControllers.
      if (SPlayer.instance != null && c == SPlayer.instance.controller.physicsController)
      {
         if (!ungrabed)
         {
            used = true;
            ungrabed = true;
            grabObject.layer = 0;

            // The grab object leaves its layer, then returns to "grabable" after 2 s.
            SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => { grabObject.layer = LayerMask.NameToLayer("grabable"); }, 2f);
            rb.drag = 0f;
            // The kick is a random unit direction times 200 times mass. The integer
            // Random.Range(-1, 2) picks -1, 0 or 1, so the torque is -20, 0 or 20.
            rb.AddForce(Random.insideUnitCircle.normalized * rb.mass * 200);
            rb.AddTorque(new Vector3(0,0, Random.Range(-1, 2) * 20f));
            if (targetController != null)
            {
               for (int i = 0; i < cachedLimbsAngularDrags.Length; i++)
               {
                  targetController.physicsController.physicsLimbs[i].rb.angularDrag = cachedLimbsAngularDrags[i];
               }
            }
            InGameCanvas.instance.ActivateJetpack(false);
            targetController = null;
            Destroy(playerSpineConnectionJoint);
         }
      }

      if (grabedControllers.Contains(c))
      {
         grabedControllers.Remove(c);
      }
   }
}
