/*
 * Drives a ragdoll made of SPhysicsLimb rigidbodies joined by hinge joints. InitializePhysics sets
 * each limb's joint limits, mirroring, kinematic flag and spring preset, and the rest of the class
 * adds launches, steering torque and upright stabilization on top of the simulation. Grabbing runs
 * through StepGrab: a free hand probes around its grab point, joins itself to what it finds with a
 * new HingeJoint and notifies IGrabListener components; a held hand whose joint has gone is
 * released on a later call. Grab state lives in the GrabLimb entries, which isGrabbing,
 * isGrounded, Ungrab and the ungrab button logic all read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SPController : MonoBehaviour , ISLimbsHolder
{
    /// <summary>
    /// The same index is used into SUtils.leftLimbsAnglesLimits and into each preset's jointParams,
    /// so those lists must follow this array's limb order.
    /// </summary>
    public SPhysicsLimb[] physicsLimbs;
    /// <summary>
    /// Set by InitializePhysics; SetJointsSpringAngles reads its orientation, so that method needs
    /// InitializePhysics to have run first.
    /// </summary>
    private PInitSettings initializationSettings;

    [Header("Graphics")]
    public List<SpriteRenderer> allGraphics;

    [Header("ControllTorque")]
    public SPhysicsLimb[] torqueControllLimbs;
    /// <summary>
    /// The bodies StabilizeStickman keeps upright.
    /// </summary>
    public Rigidbody[] stabilizationLimbs;
    public float stabilizationTorque;

    [Header("Collisions")]
    public LayerMask groundedLayerMask;

    [Header("Grabbing")]
    public GrabLimb[] grabLimbs;
    public GrabSettings grabSettings;
    /// <summary>
    /// canGrab from the previous StepGrab, so the sound and button change only fire when the
    /// holding state flips.
    /// </summary>
    private bool lastCanGrabState;
    /// <summary>
    /// Time of the last periodic ungrab-button check, which limits that check to once every 0.2
    /// seconds.
    /// </summary>
    private float lastUngrabButtonCheck;

    [Header("Outfit")]
    public List<OutfitItem> currentModelEquipedItems;

    [Header("JointParams")]
    public JointsParamsState jointParamsState;
    public List<JointParamsPreset> paramsPresets;

    [Header("RunJump")]
    public float runJumpForce = 15;
    [Header("Jump")]
    public float jumpForce = 15;
    [Header("DismountJump")]
    public float dismountJumpForce = 10;
    public float groundTorque = 100;
    public float airTorque = 100;
    public float hangingTorque = 100;

    /// <summary>
    /// Holding something overrides ground contact: this is true only when no hand is in the grab
    /// state and at least one limb has its isGrounded flag set.
    /// </summary>
    public bool isGrounded
    {
        get
        {
            if(isGrabbing)
            {
                return false;
            }

            if(GetGroundedLimbsCount() > 0)
            { 
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// For each child limb, copies that index's min and max from the left-facing limit table and
    /// then calls PUtils.SwapHingeJointOrientation when the orientation is left. Every limb then
    /// gets the kinematic flag and its Initialize call. The spring preset is applied last, after
    /// all limbs are set up.
    /// </summary>
    public void InitializePhysics(PInitSettings s)
    {
        initializationSettings = s;
        allGraphics = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
        LimbAngleLimits[] limbLimits = SUtils.leftLimbsAnglesLimits;
        for (int i = 0;i < physicsLimbs.Length;i++)
        {
            if(physicsLimbs[i].type == SPLimbType.child)
            {
                // JointLimits is a struct, so the copy is edited and written back; changing the
                // property's result directly would be lost.
                JointLimits l = physicsLimbs[i].hj.limits;
                l.min = limbLimits[i].min;
                l.max = limbLimits[i].max;
                physicsLimbs[i].hj.limits = l;

                if(s.orientation == SOrientation.left)
                {
                    PUtils.SwapHingeJointOrientation(ref physicsLimbs[i].hj);
                }
            }
            else
            {

            }

            physicsLimbs[i].rb.isKinematic = s.kinematic;
            physicsLimbs[i].Initialize(this);

            // For right orientation, the head's skeleton sprite is flipped on x and any limb whose
            // name contains "leg3" is flipped on y.
            if(s.orientation == SOrientation.right)
            {
                if(physicsLimbs[i].GetName() == "head")
                {
                    Vector3 temp = physicsLimbs[i].skeletonSpriteRenderer.transform.localScale;
                    temp.x *= -1;
                    physicsLimbs[i].skeletonSpriteRenderer.transform.localScale = temp;
                }
                else if(physicsLimbs[i].GetName().Contains("leg3"))
                {
                    Vector3 temp = physicsLimbs[i].skeletonSpriteRenderer.transform.localScale;
                    temp.y *= -1;
                    physicsLimbs[i].skeletonSpriteRenderer.transform.localScale = temp;
                }
            }
        }

        SetJointParams(initializationSettings.jointParamsState);
    }

    /// <summary>
    /// Uses three bands of the signed angle around z from the limb's up to world up. Past 60° it
    /// only lowers drag and lets the limb tumble. Between 30° and 60° it pushes toward upright with
    /// a torque growing as |a|^1.5: at a = 45 that is about 301.9 × stabilizationTorque ×
    /// fixedDeltaTime. Under 30° it stops all spin and raises drag to 1 to hold the pose.
    /// </summary>
    public void StabilizeStickman()
    {
        for(int i = 0;i < stabilizationLimbs.Length;i++)
        {
            float a = Vector3.SignedAngle(stabilizationLimbs[i].transform.up,Vector3.up,Vector3.forward);
            if(Mathf.Abs(a) > 60)
            {
                stabilizationLimbs[i].angularDrag = 0.05f;
            }
            else if(Mathf.Abs(a) > 30)
            {
                // Caps spin at 10 rad/s. No other band in this method sets the cap again.
                stabilizationLimbs[i].maxAngularVelocity = 10;
                stabilizationLimbs[i].AddTorque(new Vector3(0,0,stabilizationTorque*Mathf.Sign(a)* Mathf.Pow(Mathf.Abs(a),1.5f)* Time.fixedDeltaTime));
                stabilizationLimbs[i].angularDrag = 0.05f;
            }
            else
            {
                stabilizationLimbs[i].angularVelocity = Vector3.zero;
                stabilizationLimbs[i].angularDrag = 1f;
            }
        }
    }

    /// <summary>
    /// Repeats only the joint-limit step of InitializePhysics. initializationSettings and the
    /// sprite flips are left as they were.
    /// </summary>
    public void SwitchOrientation(SOrientation o)
    {
        LimbAngleLimits[] limbLimits = SUtils.leftLimbsAnglesLimits;
        for (int i = 0;i < physicsLimbs.Length;i++)
        {
            if(physicsLimbs[i].type == SPLimbType.child)
            {
                JointLimits l = physicsLimbs[i].hj.limits;
                l.min = limbLimits[i].min;
                l.max = limbLimits[i].max;
                physicsLimbs[i].hj.limits = l;

                if(o == SOrientation.left)
                {
                    PUtils.SwapHingeJointOrientation(ref physicsLimbs[i].hj);
                }
            }
        }
    }

    /// <summary>
    /// Applies every preset whose presetName equals the enum value's name. j runs over the preset's
    /// entries, so a preset must not hold more entries than there are limbs. Root limbs are
    /// skipped. When no preset matches, only jointParamsState changes.
    /// </summary>
    public void SetJointParams(JointsParamsState _state)
    {
        jointParamsState = _state;
        for(int i = 0;i < paramsPresets.Count;i++)
        {
            if(paramsPresets[i].presetName == _state.ToString())
            {
                for(int j = 0;j < paramsPresets[i].jointParams.Count;j++)
                {
                    if(physicsLimbs[j].type == SPLimbType.child)
                    {
                        // JointSpring is a struct too, so it is copied, edited and assigned back.
                        JointSpring s = physicsLimbs[j].hj.spring;
                        s.spring = paramsPresets[i].jointParams[j].spring;
                        s.damper = paramsPresets[i].jointParams[j].damp;
                        physicsLimbs[j].hj.spring = s;
                    }
                }
            }
        }
    }

    public ISLimb[] GetLimbs()
    {
        return physicsLimbs;
    }

    /// <summary>
    /// This holder has no graphics anchors and returns null, so callers must handle null.
    /// </summary>
    public Transform[] GetGraphicsAnchors()
    {
        return null;
    }

    public void LimbsRbAction(Action<Rigidbody> action)
    {
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            action(physicsLimbs[i].rb);
        }
    }

    /// <summary>
    /// Every limb gets the same velocity, so the body leaves as one piece. Direction is
    /// Vector3.right rotated jumpAngle degrees about z. Speed is jumpForce × jumpForceModifier:
    /// angle 90, force 15 and modifier 0.5 give (0, 7.5, 0). Each limb also gets a random spin
    /// between -1 and 1 rad/s.
    /// </summary>
    public void AddJumpForce(JumpArgs jumpArgs)
    {
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            physicsLimbs[i].rb.isKinematic = false;
            physicsLimbs[i].rb.angularVelocity = new Vector3(0,0,UnityEngine.Random.Range(-1f,1f));
            physicsLimbs[i].rb.velocity = Quaternion.Euler(0,0,jumpArgs.jumpAngle) * Vector3.right * jumpForce * jumpArgs.jumpForceModifier;
        }
    }

    /// <summary>
    /// Same as AddJumpForce except that jumpForceModifier is ignored, so the speed is always
    /// jumpForce.
    /// </summary>
    public void AddLadderJumpForce(JumpArgs jumpArgs)
    {
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            physicsLimbs[i].rb.isKinematic = false;
            physicsLimbs[i].rb.angularVelocity = new Vector3(0,0,UnityEngine.Random.Range(-1f,1f));
            physicsLimbs[i].rb.velocity = Quaternion.Euler(0,0,jumpArgs.jumpAngle) * Vector3.right * jumpForce;
        }
    }

    /// <summary>
    /// Copies the current animation pose onto the limbs through SUtils, then releases them with
    /// zero linear and angular velocity so the physics starts from rest.
    /// </summary>
    public void RunJumpAlignToAnimation(SController controller)
    {
        SUtils.AlignPhysicsToAnimation(this,controller.animationController,controller.activeAnimation.pToAConvertions);
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            physicsLimbs[i].rb.isKinematic = false;
            physicsLimbs[i].rb.angularVelocity = new Vector3(0,0,0f);
            physicsLimbs[i].rb.velocity = new Vector3(0,0,0);
        }

    }

    /// <summary>
    /// Overwrites each limb's velocity with fifty times the ladder velocity. It does not change the
    /// kinematic flag or the spin.
    /// </summary>
    public void AddLadderJumpForce(Vector3 ladderVelocity)
    {
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            physicsLimbs[i].rb.velocity = ladderVelocity * 50;
        }
    }

    /// <summary>
    /// Speed is speedPercent × runJumpForce: 0.5 × 15 gives 7.5 along the rotated direction.
    /// </summary>
    public void AddRunJumpForce(RunJumpArgs runJumpArgs)
    {
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            physicsLimbs[i].rb.isKinematic = false;
            physicsLimbs[i].rb.angularVelocity = new Vector3(0,0,UnityEngine.Random.Range(-1f,1f));
            physicsLimbs[i].rb.velocity = Quaternion.Euler(0,0,runJumpArgs.jumpAngle) * Vector3.right * runJumpArgs.speedPercent * runJumpForce;
        }
    }

    /// <summary>
    /// Covers the renderers gathered in InitializePhysics plus the equipped outfit items. Items are
    /// shown after the sprites and hidden before them.
    /// </summary>
    public void ShowAllGraphics(bool show)
    {
        if(show)
        {
            for(int i = 0;i < allGraphics.Count;i++)
            {
                allGraphics[i].enabled = true;
            }

            if(currentModelEquipedItems != null)
            {
                for(int i = 0;i < currentModelEquipedItems.Count;i++)
                {
                    currentModelEquipedItems[i].ShowGraphics(true);
                }
            }
        }
        else
        {
            if(currentModelEquipedItems != null)
            {
                for(int i = 0;i < currentModelEquipedItems.Count;i++)
                {
                    currentModelEquipedItems[i].ShowGraphics(false);
                }
            }
            for(int i = 0;i < allGraphics.Count;i++)
            {
                allGraphics[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// angles is indexed by limb, so it needs at least physicsLimbs.Length entries. The same
    /// assignment runs for either orientation. HingeJoint spring targets are in degrees.
    /// </summary>
    public void SetJointsSpringAngles(float[] angles)
    {
        if(initializationSettings.orientation == SOrientation.right)
        {
            for(int i = 0;i < physicsLimbs.Length;i++)
            {
                if(physicsLimbs[i].type == SPLimbType.child)
                {
                    JointSpring s = physicsLimbs[i].hj.spring;
                    s.targetPosition = angles[i];
                    physicsLimbs[i].hj.spring = s;
                }
            }
        }
        else
        {
            for(int i = 0;i < physicsLimbs.Length;i++)
            {
                if(physicsLimbs[i].type == SPLimbType.child)
                {
                    JointSpring s = physicsLimbs[i].hj.spring;
                    s.targetPosition = angles[i];
                    physicsLimbs[i].hj.spring = s;
                }
            }
        }
    }

    /// <summary>
    /// Chooses the torque size by type and negates it, so direction 1 with airTorque 100 gives -100
    /// about z on each control limb. A type other than the three listed does nothing.
    /// </summary>
    public void ApplyControllTorque(int direction,ControllTorqueType torqueType)
    {
        if(torqueType == ControllTorqueType.air)
        {
            ApplyControllTorque(-airTorque * direction);
        }
        else if(torqueType == ControllTorqueType.ground)
        {
            ApplyControllTorque(-groundTorque * direction);
        }
        else if(torqueType == ControllTorqueType.hanging)
        {
            ApplyControllTorque(-hangingTorque * direction);
        }
    }

    /// <summary>
    /// AddTorque uses the default force mode, so the effect depends on how often this is called per
    /// physics step.
    /// </summary>
    public void ApplyControllTorque(float torque)
    {
        for(int i = 0;i < torqueControllLimbs.Length;i++)
        {
            torqueControllLimbs[i].rb.AddTorque(new Vector3(0,0,torque));
        }
    }

    /// <summary>
    /// Speed is vehicleVelocity × vehicleDismountForce × dismountJumpForce: 5 × 2 × 10 gives 100. A
    /// negative vehicle velocity sends the body the opposite way along the rotated direction.
    /// </summary>
    public void VehicleDismountJump(float angle,float vehicleVelocity,float vehicleDismountForce)
    {
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            physicsLimbs[i].rb.isKinematic = false;
            physicsLimbs[i].rb.angularVelocity = new Vector3(0,0,UnityEngine.Random.Range(-1f,1f));
            physicsLimbs[i].rb.velocity = Quaternion.Euler(0,0,angle) * Vector3.right * vehicleVelocity * vehicleDismountForce * dismountJumpForce;
        }
    }

    #region Grabbing

    /// <summary>
    /// Average of all grab points. It needs at least one grab limb, since dividing by zero would
    /// give non-finite components.
    /// </summary>
    public Vector3 GetMiddleGrabPoint()
    {
        Vector3 v = new Vector3(0,0,0);
        for(int i = 0;i < grabLimbs.Length;i++)
        {
            v += grabLimbs[i].grabPoint.position;
        }

        v /= grabLimbs.Length;

        return v;
    }

    /// <summary>
    /// Call repeatedly. Each free hand can latch onto the first collider its sphere overlaps, and
    /// each held hand whose joint is gone is released and its listener told. It then sets the
    /// ungrab button and the swoosh from the change in holding state.
    /// </summary>
    public void StepGrab()
    {
        bool canGrab = false;
        for(int i = 0;i < grabLimbs.Length;i++)
        {
            if(grabLimbs[i].state == GrabLimbState.none)
            {
                // OverlapSphere returns an empty array, not null, when nothing overlaps, so the
                // length test is what matters.
                Collider[] cs = Physics.OverlapSphere(grabLimbs[i].grabPoint.position,grabSettings.grabRadius,grabSettings.grabMask);
                if(cs != null && cs.Length > 0)
                {
                    GameObject second = cs[0].gameObject;
                    
                    // A re-grab is allowed once onGrabLostDelay has passed since the hand's last
                    // grab or release, or at once if the new object has a different root from the
                    // last one. With a delay of 0.75 and a release at t = 10, the same object
                    // becomes grabbable after t = 10.75.
                    if(Time.time > grabLimbs[i].lastGrabTime + grabSettings.onGrabLostDelay || (grabLimbs[i].lastGrabObject != null && second.transform.root != grabLimbs[i].lastGrabObject.root))
                    {
                        grabLimbs[i].lastGrabObject = second.transform;
                        // The joint's far end is set at the collider point closest to the hand in
                        // the xy plane.
                        Vector3 point = PUtils.GetClosestColliderPoint(cs,new Vector2(grabLimbs[i].grabPoint.position.x,grabLimbs[i].grabPoint.position.y));
                        grabLimbs[i].connectionHJ = grabLimbs[i].limb.gameObject.AddComponent<HingeJoint>();
                        HingeJoint h = grabLimbs[i].connectionHJ;

                        Rigidbody secondBody = null;

                        // The joint needs a body. It uses the object's own Rigidbody, else one
                        // found through its parents, else it adds a kinematic Rigidbody that stays
                        // on the grabbed object.
                        if(second.GetComponent<Rigidbody>())
                        {
                            secondBody = second.GetComponent<Rigidbody>();
                        }
                        else if(second.transform.GetComponentInParentRecursively<Rigidbody>(false))
                        {
                            secondBody = second.transform.GetComponentInParentRecursively<Rigidbody>(false);
                        }
                        else
                        {
                            secondBody = second.AddComponent<Rigidbody>();
                            secondBody.isKinematic = true;
                        }

                        // Anchors are set by hand, and the axis is z, so the hand swings within
                        // the 2D plane.
                        h.autoConfigureConnectedAnchor = false;
                        h.axis = new Vector3(0,0,1);
                        h.enablePreprocessing = false;
                        h.connectedBody = secondBody;
                        // Both anchors are converted into each body's local space so the joint
                        // holds the hand at the exact grab point.
                        h.anchor = grabLimbs[i].limb.transform.InverseTransformPoint(grabLimbs[i].grabPoint.position);
                        h.connectedAnchor = secondBody.transform.InverseTransformPoint(point);
                       
                        // When these limits are exceeded the joint breaks and is destroyed, which
                        // the grab branch below sees as connectionHJ becoming null.
                        h.breakForce = grabSettings.grabBreakForce;
                        h.breakTorque = grabSettings.grabBreakTorque;
                        grabLimbs[i].state = GrabLimbState.grab;
                        grabLimbs[i].lastGrabTime = Time.time;

                        // A listener that another hand already holds is not told again.
                        IGrabListener secondGrab = second.GetComponent<IGrabListener>();
                        if(secondGrab == null || !GrabListenerIsPresent(secondGrab))
                            {
                             // Both the object's own listener and one found through its parents
                             // are notified when either exists.
                             if(second.GetComponent<IGrabListener>() != null)
                            {
                                second.GetComponent<IGrabListener>().OnGrab(grabLimbs[i],h.connectedBody);
                            }
                            
                            if(second.transform.GetComponentInParentRecursively<IGrabListener>(false) != null)
                            {
                                second.transform.GetComponentInParentRecursively<IGrabListener>(false).OnGrab(grabLimbs[i],h.connectedBody);
                            }
                        }
                        // Only the object's own listener is recorded, and it may be null;
                        // GrabListenerIsPresent compares against this field.
                        grabLimbs[i].lastGrabListener = secondGrab;
                    }
                }
            }
            else if(grabLimbs[i].state == GrabLimbState.grab)
            {
                // A destroyed joint compares equal to null, so a broken grip lands here and the
                // hand is released with a fresh lastGrabTime, which starts the re-grab delay.
                if(grabLimbs[i].connectionHJ == null)
                {
                    grabLimbs[i].state = GrabLimbState.none;
                    grabLimbs[i].lastGrabTime = Time.time;
                    grabLimbs[i].lastGrabListener = null;
                    if(grabLimbs[i].lastGrabObject.GetComponentInParentRecursively<IGrabListener>(true) != null)
                    {
                        grabLimbs[i].lastGrabObject.GetComponentInParentRecursively<IGrabListener>(true).OnUngrab(grabLimbs[i]);
                    }
                }
                else
                {
                    // canGrab ends up true when at least one hand holds an intact joint.
                    canGrab = true;
                }
            }
        }

        // canUngrab is true when no hand is in the grab state, so it is the opposite of
        // isGrabbing.
        bool canUngrab = true;
        for(int i = 0;i < grabLimbs.Length;i++)
        {
            if(grabLimbs[i].state == GrabLimbState.grab)
            {
                canUngrab = false;
                break;
            }
        }

        // On a change to holding, plays a swoosh at the first grab point and shows the ungrab
        // button if this ragdoll is the player's. On a change to not holding, the button is
        // hidden.
        if(lastCanGrabState != canGrab)
        {
            if(canGrab && !canUngrab)
            {
                SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce("swoosh",new SoundPlaySettings{
                    volume = UnityEngine.Random.Range(0.1f,0.2f),
                    pitch = UnityEngine.Random.Range(0.6f,1.0f),
                    position = grabLimbs[0].grabPoint.position,
                    spatialBlend = 1f
                },0.1f);

                if(SPlayer.instance.controller.physicsController == this)
                    InGameCanvas.instance.ShowUngrabButton(true);
            }
            else
            {
                if(SPlayer.instance.controller.physicsController == this)
                InGameCanvas.instance.ShowUngrabButton(false);
            }
        }
        // Every 0.2 seconds, shows the button again if the player is in the physics state, is
        // holding, and grabButton is inactive.
        if(Time.time > lastUngrabButtonCheck + 0.2f)
        {
            lastUngrabButtonCheck = Time.time;
            if(SPlayer.instance.controller.controllerState == SCState.physics && !canUngrab && SPlayer.instance.controller.physicsController == this && !InGameCanvas.instance.grabButton.activeSelf)
            {
                    InGameCanvas.instance.ShowUngrabButton(true);
            }
        }
        lastCanGrabState = canGrab;
    }

    /// <summary>
    /// Uses reference equality against each hand's recorded listener.
    /// </summary>
    public bool GrabListenerIsPresent(IGrabListener grabListener)
    {
        for(int i = 0;i < grabLimbs.Length;i++)
        {
            if(grabLimbs[i].lastGrabListener == grabListener)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts limbs whose collision callbacks flagged them as touching a grounded layer.
    /// </summary>
    int GetGroundedLimbsCount()
    {
        int groundedLimbCount = 0;
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            if(physicsLimbs[i].isGrounded)
            {
                groundedLimbCount++;
            }
        }

        return groundedLimbCount;
    }

    public bool isGrabbing
    {
        get
            {
                
                for(int i = 0;i < grabLimbs.Length;i++)
                {
                    if(grabLimbs[i].state == GrabLimbState.grab)
                    {
                        return true;
                    }
                }

                return false;
            }
    }

    /// <summary>
    /// Destroys the joints and stamps lastGrabTime but leaves the state as grab and sends no
    /// OnUngrab. The next StepGrab sees the null joint and runs the release path, which notifies
    /// the listeners. Destroy is deferred, so the field is cleared here by hand.
    /// </summary>
    public void ClearGrab()
    {
        for(int i = 0;i < grabLimbs.Length;i++)
        {
            if(grabLimbs[i].connectionHJ != null)
            {
                grabLimbs[i].lastGrabTime = Time.time;
                GameObject.Destroy(grabLimbs[i].connectionHJ);
                grabLimbs[i].connectionHJ = null;
            }
        }
    }

    /// <summary>
    /// Does nothing when no hand is holding. Otherwise it resets every hand, tells each distinct
    /// listener on the last grabbed objects once, and destroys the joints.
    /// </summary>
    public void Ungrab(bool backend = false)
    {
        bool canUngrab = true;
        for(int i = 0;i < grabLimbs.Length;i++)
        {
            if(grabLimbs[i].state == GrabLimbState.grab)
            {
                canUngrab = false;
                break;
            }
        }

        if(canUngrab)
        {

        }
        else
        {
            List<IGrabListener> notifiedListeners = new List<IGrabListener>();
            for(int i = 0;i < grabLimbs.Length;i++)
            {
                grabLimbs[i].lastGrabTime = Time.time;
                grabLimbs[i].state = GrabLimbState.none;
                grabLimbs[i].lastGrabListener = null;
                if(grabLimbs[i].connectionHJ != null)
                {
                    // The listener is looked up only for hands that still have a joint.
                    IGrabListener listener = grabLimbs[i].lastGrabObject.GetComponentInParentRecursively<IGrabListener>(true);
                    if(listener != null && !notifiedListeners.Contains(listener))
                    {
                        notifiedListeners.Add(listener);
                        listener.OnUngrab(grabLimbs[i]);
                    }
                    GameObject.Destroy(grabLimbs[i].connectionHJ);
                    
                    grabLimbs[i].connectionHJ = null;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Sets ignore-collision for every pair of limb and collider, so the cost grows with limbs ×
    /// colliders. Passing true restores collisions.
    /// </summary>
    public void EnableCollisonWith(Collider[] colliders,bool enable)
    {
        for(int i = 0;i < physicsLimbs.Length;i++)
        {
            for(int j = 0;j < colliders.Length;j++)
            {
                Physics.IgnoreCollision(physicsLimbs[i].col,colliders[j],!enable);
            }
        }
    }

    public List<OutfitItem> GetCurrentEquipedItems()
    {
        return currentModelEquipedItems;
    }

    /// <summary>
    /// Stores the caller's list itself, so later changes to that list show through here.
    /// </summary>
    public void SetCurrentEquipedItems(List<OutfitItem> items)
    {
        currentModelEquipedItems = items;
    }
}

[System.Serializable]
public class GrabSettings
{
    public LayerMask grabMask;
    public float grabBreakForce;
    public float grabBreakTorque;
    /// <summary>
    /// Radius of the probe sphere around each grab point.
    /// </summary>
    public float grabRadius;
    public float autoGrabUpdateRate;
    private float lastAutoGrabUpdate;
    /// <summary>
    /// Seconds, compared with Time.time, before a hand may grab the same root object again.
    /// </summary>
    public float onGrabLostDelay = 0.75f;
}

[System.Serializable]
public class GrabLimb
{
    /// <summary>
    /// The body the grab joint is added to.
    /// </summary>
    public Rigidbody limb;
    /// <summary>
    /// Centre of the probe sphere and the hand-side joint anchor.
    /// </summary>
    public Transform grabPoint;
    public string limbName;
    public HingeJoint connectionHJ;
    /// <summary>
    /// Time of the hand's last grab or release, the base for the re-grab delay.
    /// </summary>
    public float lastGrabTime;
    public Transform lastGrabObject;
    public GrabLimbState state;
    public IGrabListener lastGrabListener;
}

[System.Serializable]
public class JointParamsPreset
{
    /// <summary>
    /// Matched against the JointsParamsState value's name; jointParams is in physicsLimbs order.
    /// </summary>
    public string presetName;
    public List<JointParams> jointParams;
}
