/*
 * Fires a grappling rope from the character's hands and keeps it wrapped around level geometry.
 * CreateRope raycasts along the averaged spine direction. On a hit it spawns a handle body fixed
 * to an arm limb and a base anchor at the hit point, then joins the two with a hinge. The anchors
 * list runs from the base to the newest bend. Whenever that list changes, the hinge is destroyed
 * and rebuilt between the handle and the last anchor. Each physics step CheckBending adds or
 * removes bends, Update redraws the polyline, and ChangeHookLength reels by shifting the joint
 * anchor.
 */
using System.Collections.Generic;
using UnityEngine;

public class HookController : MonoBehaviour
{
   public SPlayer player;

   public SPController p;
   public SAController a;

   public LayerMask ropeBendMask;

   public float maxRopeDistance = 20;
   public float stickSkinWidth = 0.1f;
   public float ropeRadius = 0.2f;
   /// <summary>
   /// Smallest distance a new bend may sit from the last anchor, so anchors do not pile up at one
   /// corner.
   /// </summary>
   public float minAnchorsDst = 0.1f;
   public float sphereCheckFrequency = 0.2f;
   /// <summary>
   /// Length at the handle end of the free segment that CheckBending never probes.
   /// </summary>
   public float grabNonBendingZone = 1;
   public float hookGrabJointBreakForce = 20000;

   [Header("HookLength")]
   public float lengthChangeSpeed = 3f;
   public float minTotalRopeLength = 1f;
   public float minRopePieceLength = 0.3f;
   public float toAnchorLength;
   public float totalRopeLength;

   //prefabs
   public Transform hookHandlePrefab;
   public Transform ropeAnchorPrefab;
   public Transform baseRopeAnchorPrefab;
   public Transform ropePiecePrefab;

   //instances
   public Rigidbody hookHandle;
   public Transform hookHandleRopeAnchor;
   public HingeJoint hookConnection;
   public GrabListener hookGrabListener;
   public HingeJointSettings hjs;
   public List<HookRopeAnchor> anchors;
   public LineRenderer line;
   public int ropeMotionDirection;

   private RaycastHit cachedHit;
   private FixedJoint cachedFixedJoint;
   private Vector3 lastRopeDirection;

   //states
   public bool isActive;
   /// <summary>
   /// Latched true the first frame the handle is grabbed while the hook is active; only UngrabHook
   /// and CreateRope clear it.
   /// </summary>
   public bool grabActived;
   [HideInInspector] public float lastHookTime;


   private void Awake()
   {
      anchors = new List<HookRopeAnchor>();
   }

   private void Update()
   {
      if (hookGrabListener != null)
      {
         if (isActive)
         {
            if (hookGrabListener.isGrabed)
            {
               grabActived = true;
            }
         }

         DrawRope();
      }
   }

   private void FixedUpdate()
   {
      if (hookGrabListener != null)
      {
         CheckBending();
      }
   }


   /// <summary>
   /// Detaches the hook from the arm and strips the handle's sprites and colliders. The handle
   /// body, anchors and hinge stay in place, and clearing isActive lets CreateRope fire again.
   /// </summary>
   public void UngrabHook()
   {
      Debug.Log("UngrabHook");
      isActive = false;
      grabActived = false;
      
      if (cachedFixedJoint != null)
      {
         Destroy(cachedFixedJoint);
      }
      
      if (hookHandle != null)
      {
         var spriteRenderers = hookHandle.GetComponentsInChildren<SpriteRenderer>();
         foreach (var spriteRenderer in spriteRenderers)
         {
            Destroy(spriteRenderer);
         }

         var colliders = hookHandle.GetComponentsInChildren<Collider>();
         foreach (var collider in colliders)
         {
            Destroy(collider);
         }
      }

      InGameCanvas.instance.ActivateHook(false);
   }

   /// <summary>
   /// Lists each anchor in order, base first, and ends at the handle's rope point, so n anchors
   /// give n + 1 points.
   /// </summary>
   private void DrawRope()
   {
      if (anchors.Count > 0)
      {
         List<Vector3> positions = new List<Vector3>();

         for (int i = 0; i < anchors.Count; i++)
         {
            positions.Add(anchors[i].t.position);
         }
         
         positions.Add(hookHandleRopeAnchor.position);

         line.positionCount = positions.Count;
         line.SetPositions(positions.ToArray());
      }
   }

   private void CheckBending()
   {
      // Each physics step either unwraps the newest bend or adds at most one new bend, working on
      // the free segment from the last anchor to the handle.
      Vector3 lastAnchorPos = anchors[anchors.Count - 1].t.position;
      float dst;
      Vector3 dirToRopeAnchor = hookHandle.transform.position - lastAnchorPos;
      
      // Sign of the turn about z from last step's segment to this one. Mathf.Sign returns 1 for
      // zero, so a motionless rope counts as +1.
      ropeMotionDirection = Mathf.RoundToInt(Mathf.Sign(Vector3.SignedAngle(lastRopeDirection, dirToRopeAnchor, new Vector3(0,0,1))));

      // Probing starts grabNonBendingZone short of the handle; for a 5-unit segment and a zone of
      // 1, the first probe is 4 units from the anchor.
      dst = dirToRopeAnchor.magnitude - grabNonBendingZone;
      
      //delete anchor
      if (anchors.Count > 1 && ropeMotionDirection != anchors[anchors.Count - 1].bendDirection &&
          Mathf.RoundToInt(Mathf.Sign(Vector3.SignedAngle(dirToRopeAnchor,
             anchors[anchors.Count - 2].t.position - anchors[anchors.Count - 1].t.position,
             new Vector3(0, 0, 1)))) == -anchors[anchors.Count - 1].bendDirection)
      {
         // The newest bend is removed once the swing no longer matches the side it wrapped on and
         // the segment has crossed back over the previous segment's line. The hinge is then
         // rebuilt to the new last anchor, and the early return leaves lastRopeDirection
         // unchanged.
         Destroy(anchors[anchors.Count - 1].t.gameObject);
         anchors.RemoveAt(anchors.Count - 1);
         lastAnchorPos = anchors[anchors.Count - 1].t.position;
         
         HingeJointSettings s = hjs;
         s.connectedBody = anchors[anchors.Count - 1].rb;
         s.anchor = hookHandle.transform.InverseTransformPoint(anchors[anchors.Count - 1].t.position);
         s.autoConfigureConnectedAnchor = true;
         
         Destroy(hookConnection);
         hookConnection = HingeJointUtils.GetJoint(hookHandle, s);
         
         SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(anchors[anchors.Count - 1].t.position,lastAnchorPos + dirToRopeAnchor.normalized * dst, Color.red, "lastBendedLine");
         return;
      }
      
      // Marches from the handle end toward the anchor. With dst 4, step 0.2 and radius 0.2, probes
      // fall at 4.0, 3.8 and so on until dst no longer exceeds ropeRadius.
      while (dst > ropeRadius)
      {
         if (Physics.CheckSphere( 
                lastAnchorPos + dirToRopeAnchor.normalized * dst,
                ropeRadius,
                ropeBendMask))
         {
            Collider[] colliders = Physics.OverlapSphere(
               lastAnchorPos + dirToRopeAnchor.normalized * dst,
               ropeRadius,
               ropeBendMask,
               QueryTriggerInteraction.Ignore);
            //closest
            Vector3 nextAnchorPos = PUtils.GetClosestColliderPoint(colliders, lastAnchorPos + dirToRopeAnchor.normalized * dst);
            // Side of the segment the nearest obstacle point lies on, using the same sign
            // convention as ropeMotionDirection.
            int localBendDirection = Mathf.RoundToInt(Mathf.Sign(Vector3.SignedAngle(dirToRopeAnchor,
               nextAnchorPos - lastAnchorPos,
               new Vector3(0, 0, 1))));

            // A bend is made only when the obstacle is on the side the rope is sweeping toward;
            // obstacles behind the swing are ignored.
            if (localBendDirection== ropeMotionDirection)
            {
               var dist = Vector3.Distance(lastAnchorPos + dirToRopeAnchor.normalized * dst, anchors[anchors.Count -  1].t.position);
               
               if (dist >= minAnchorsDst)
               {
                  // The anchor goes at the probe point on the rope, not at the surface point, and
                  // is turned so its up axis follows the segment.
                  Transform anchor = Instantiate(ropeAnchorPrefab, lastAnchorPos + dirToRopeAnchor.normalized * dst,
                     Quaternion.FromToRotation(Vector3.up, dirToRopeAnchor.normalized));
                  HookRopeAnchor an = new HookRopeAnchor()
                  {
                     t = anchor,
                     rb = anchor.GetComponent<Rigidbody>(),
                     bendDirection = ropeMotionDirection
                  };
                  anchors.Add(an);

                  HingeJointSettings s = hjs;
                  s.connectedBody = anchors[anchors.Count - 1].rb;
                  s.anchor = hookHandle.transform.InverseTransformPoint(anchors[anchors.Count - 1].t.position);
                  s.autoConfigureConnectedAnchor = true;

                  Destroy(hookConnection);
                  hookConnection = HingeJointUtils.GetJoint(hookHandle, s);
                  SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(anchors[anchors.Count - 1].t.position,
                     lastAnchorPos + dirToRopeAnchor.normalized * dst, Color.red, "lastBendedLine");

                  // Stops after the first bend found, the one nearest the handle; any further
                  // bends are found in later steps.
                  break;
               }
            }
         }

         dst -= sphereCheckFrequency;
      }

      lastRopeDirection = dirToRopeAnchor;
   }
   
   /// <summary>
   /// direction -1 reels in and +1 pays out by moving the joint's pinned point along its own
   /// direction at lengthChangeSpeed per second. At speed 3 and a 0.02 s frame, that is 0.06 units
   /// per call.
   /// </summary>
   public void ChangeHookLength(int direction)
   {
      if (hookConnection != null)
      {
         toAnchorLength = (anchors[anchors.Count - 1].t.position - hookHandleRopeAnchor.position).magnitude;
         totalRopeLength = 0;
         
         for (int i = 0; i < anchors.Count - 1; i++)
         {
            totalRopeLength += (anchors[i].t.position - anchors[i + 1].t.position).magnitude;
         }
         totalRopeLength += (anchors[anchors.Count - 1].t.position - hookHandleRopeAnchor.position).magnitude;
         
         // Reeling in is allowed while the free segment exceeds minRopePieceLength. Paying out is
         // allowed while the free segment is at or below that length, or while the total is under
         // maxRopeDistance.
         if((toAnchorLength > minRopePieceLength && direction == -1) || (toAnchorLength <= minRopePieceLength && direction == 1) || (totalRopeLength < maxRopeDistance  && direction == 1))
         {
            if (anchors.Count > 1)
            {
               // With auto-configure off, Unity stops recomputing the connected anchor to match,
               // so the shifted anchor changes the rope length.
               hookConnection.autoConfigureConnectedAnchor = false;
               hookConnection.anchor += hookConnection.anchor.normalized * lengthChangeSpeed * direction * Time.deltaTime;
            }
            else if(hookConnection.anchor.magnitude < 0.001f)
            {
               // With a single anchor and a joint anchor near zero, the length is held in
               // connectedAnchor, so that vector is scaled instead.
               hookConnection.autoConfigureConnectedAnchor = false;
               hookConnection.connectedAnchor += hookConnection.connectedAnchor.normalized * lengthChangeSpeed * direction * Time.deltaTime;
            }
            else
            {
               hookConnection.autoConfigureConnectedAnchor = false;
               hookConnection.anchor += hookConnection.anchor.normalized * lengthChangeSpeed * direction * Time.deltaTime;
            }
         }
         else
         {
            // Hitting a limit while bends exist removes the newest bend and rebuilds the joint, so
            // the free segment jumps back to the previous anchor.
            if (anchors.Count > 1)
            {
               Destroy(anchors[anchors.Count - 1].t.gameObject);
               anchors.RemoveAt(anchors.Count - 1);
               
               HingeJointSettings s = hjs;
               s.connectedBody = anchors[anchors.Count - 1].rb;
               s.anchor = hookHandle.transform.InverseTransformPoint(anchors[anchors.Count - 1].t.position);
               s.autoConfigureConnectedAnchor = true;
               
               Destroy(hookConnection);
               hookConnection = HingeJointUtils.GetJoint(hookHandle, s);
               
            }
         }
      }
   }

   /// <summary>
   /// Returns false and changes nothing when a hook is already active, or when no ropeBendMask
   /// surface lies within maxRopeDistance along the launch direction.
   /// </summary>
   public bool CreateRope()
   {
      if (isActive)
      {
         return false;
      }
      
      Vector3 launchDirection = GetRopeLaunchDirection();
      Vector3 startPosition = GetHandsMiddlePosition();
      
      RaycastHit hit;
      if (Physics.Raycast(startPosition, launchDirection, out hit, maxRopeDistance, ropeBendMask, QueryTriggerInteraction.Ignore))
      {
         // Any previous rope's handle and anchors are destroyed, and the list is emptied, before
         // the new rope is built.
         line.positionCount = 0;
         
         if (hookHandle != null)
         {
            Destroy(hookHandle.gameObject);
         }
         foreach (var v in anchors)
         {
            Destroy(v.rb.gameObject);
         }

         anchors.Clear();

         isActive = true;
         grabActived = false;

         SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(startPosition, hit.point, Color.green, "raycast");
         Transform handle = Instantiate(hookHandlePrefab, startPosition, Quaternion.FromToRotation(Vector3.right, launchDirection));
         hookHandle = handle.GetComponent<Rigidbody>();
         hookGrabListener = hookHandle.GetComponent<GrabListener>();
         hookGrabListener.OnUngrabEvent = OnUngrab;

         hookHandleRopeAnchor = handle.GetChild(0);
         
         // The base anchor sits ropeRadius off the surface along the hit normal.
         Transform firstAnchor = Instantiate(baseRopeAnchorPrefab, hit.point + hit.normal * ropeRadius,
            Quaternion.FromToRotation(-Vector3.right, hit.normal));
         anchors.Add(new HookRopeAnchor()
         {
            t = firstAnchor,
            rb = firstAnchor.GetComponent<Rigidbody>()
         });

         HingeJointSettings s = hjs;
         s.connectedBody = hookHandle;

         // Unlike later rebuilds, this first hinge sits on the base anchor body, with the handle
         // as its connected body.
         hookConnection = HingeJointUtils.GetJoint(firstAnchor.GetComponent<Rigidbody>(), s);

         // Holds the handle to the limb found by "rarm2"; it breaks above hookGrabJointBreakForce,
         // and UngrabHook destroys it.
         FixedJoint fj = handle.gameObject.AddComponent<FixedJoint>();
         fj.connectedBody = p.physicsLimbs[SUtils.GetLimb("rarm2")].rb;
         fj.enablePreprocessing = false;
         fj.breakForce = hookGrabJointBreakForce;
         cachedFixedJoint = fj;
         
         CameraFollow.instance.TempFollow(new TempFollowSettings()
         {
            target = firstAnchor,
            delayBeforeFollow = 0f,
            followTime = 0.75f,
            inTransitionTime = 0.3f,
            outTransitionTime = 1f,
            offset = new Vector3(0,0,-10),
            targetCamSize = 6f,
            useTimeDelta = false

         });
         
         SinglentonMonoBehaviour<SlowmotionManager>.instance.CreateSlowmotion(new SlowmotionManager.SlowmotionParams(0.1f, 0.5f, 1.5f, 0.5f));
         
         lastHookTime = Time.time;

         return true;
      }

      return false;
   }

   /// <summary>
   /// Sums the grab points of the limbs named "rarm2" and "larm2", then divides by the name count,
   /// 2.
   /// </summary>
   public Vector3 GetHandsMiddlePosition()
   {
      List<string> limbs = new List<string>() {"rarm2", "larm2"};
      Vector3 middlePosition = new Vector3(0, 0, 0);
      for (int i = 0; i < limbs.Count; i++)
      {
         for (int j = 0; j < p.grabLimbs.Length; j++)
         {
            if (p.grabLimbs[j].limbName == limbs[i])
            {
               middlePosition += p.grabLimbs[j].grabPoint.position;
            }
         }
      }

      middlePosition /= limbs.Count;
      return middlePosition;
   }

   /// <summary>
   /// Averages the up axes of the three spine limbs and normalizes the result, so the rope launches
   /// along the torso's mean up direction.
   /// </summary>
   public Vector3 GetRopeLaunchDirection()
   {
      List<string> limbs = new List<string>() {"spine0", "spine1", "spine2"};
      Vector3 averageDirection = new Vector3(0, 0, 0);
      for (int i = 0; i < limbs.Count; i++)
      {
         averageDirection += p.physicsLimbs[SUtils.GetLimb(limbs[i])].GetTransform().up;
      }

      averageDirection /= limbs.Count;

      SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(new Vector3(0, 0, 0),
         averageDirection.normalized * 10,
         Color.red, "average");
      
      return averageDirection.normalized;
   }

   public void OnUngrab(GrabLimb grabLimb)
   {
      UngrabHook();
   }
}

[System.Serializable]
public class HookRopeAnchor
{
   public Rigidbody rb;
   public Transform t;
   /// <summary>
   /// +1 or -1, copied from ropeMotionDirection when the bend was made; the base anchor keeps the
   /// default 0.
   /// </summary>
   public int bendDirection;
}
