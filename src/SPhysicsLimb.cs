/*
 * One ragdoll limb holding its rigidbody, hinge joint, collider and sprites. SPController calls
 * Initialize during setup, which sets mass and sorting order from SUtils tables keyed by the limb
 * name and stores the controller. Collision callbacks keep isGrounded in step with the
 * controller's grounded layers and pass every contact to OnLimbCollision. Damage is forwarded to
 * OnGetDamage.
 */
using UnityEngine;
using System;

public class SPhysicsLimb : MonoBehaviour , ISLimb,IDamagable
{
    [Header("Limb")]
    public SPLimbType type;
    public string limbName;
    public Transform t;
    /// <summary>
    /// Set on entering and cleared on leaving any grounded-layer collider, so leaving one of two
    /// ground contacts clears it.
    /// </summary>
    public bool isGrounded;
    [Header("Physics")]
    public Rigidbody rb;
    public HingeJoint hj;
    public Collider col;
    public DontGoThroughThings dontGoThroughThings;

    [Header("System")]
    public SAnimationLimb animationLimb;
    public SPController physicsController;

    public Action<LimbCollisionInfo> OnLimbCollision;
    public Action<SPhysicsLimb,DamageArgs> OnGetDamage;

    public SpriteRenderer skeletonSpriteRenderer;
    public Color targetSkeletonColor;

    public SpriteRenderer limbSpriteRenderer;

    public Color startColor;


    public void ResetDontGoThroughThings()
    {
        if(dontGoThroughThings != null)
        {
            dontGoThroughThings.ResetDontGoThroughThings();
        }
    }

    /// <summary>
    /// Must run before any collision, since the callbacks read physicsController. The startColor
    /// captured here is what HitColorAnimation fades back to.
    /// </summary>
    public void Initialize(SPController _physicsController)
    {
        limbSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        startColor = limbSpriteRenderer.color;
        dontGoThroughThings = GetComponent<DontGoThroughThings>();
        rb.mass = SUtils.physicsLimbsInfo[limbName].defaultLimbMass;
        limbSpriteRenderer.sortingOrder = SUtils.limbsOrderLayers[GetName()];
        physicsController = _physicsController;
    }

    public string GetName()
    {
        return limbName;
    }

    public Transform GetTransform()
    {
        return t;
    }

    /// <summary>
    /// Shows the skeleton in its target colour at alpha percent, then fades it to clear over one
    /// second. Earlier tweens are killed, so a repeat call restarts the fade.
    /// </summary>
    public void SkeletonAnimation(float percent)
    {
        Go.killAllTweensWithTarget(skeletonSpriteRenderer);

        Color c = targetSkeletonColor;
        c.a = percent;
        skeletonSpriteRenderer.color = c;
        Go.to(skeletonSpriteRenderer,1,new GoTweenConfig()
        .colorProp("color", Color.clear)
        .setEaseType(GoEaseType.ExpoInOut));
    }

    /// <summary>
    /// Flashes the limb sprite to finalColor and fades it back to startColor over one second.
    /// </summary>
    public void HitColorAnimation(Color finalColor)
    {
        Go.killAllTweensWithTarget(limbSpriteRenderer);
        
        limbSpriteRenderer.color = finalColor;
        Go.to(limbSpriteRenderer,1,new GoTweenConfig()
        .colorProp("color", startColor)
        .setEaseType(GoEaseType.ExpoInOut));
    }

    public void OnCollisionEnter(Collision _collision)
    {
        if(PUtils.LayerIsInLayerMask(_collision.gameObject.layer,physicsController.groundedLayerMask))
        {
            isGrounded = true;
        }

        if(OnLimbCollision != null)
        {
            OnLimbCollision(new LimbCollisionInfo{
                limb = this,
                c = _collision
            });
        }
    }

    public void OnCollisionExit(Collision collision)
    {
        if(PUtils.LayerIsInLayerMask(collision.gameObject.layer,physicsController.groundedLayerMask))
        {
            isGrounded = false;
        }
    }

    public void OnJointBreak(float breakForce)
    {
    }

    public SpriteRenderer GetGraphics()
    {
        return limbSpriteRenderer;
    }

    /// <summary>
    /// Only forwards the damage; with no subscriber, it is ignored.
    /// </summary>
    public void GetDamage(DamageArgs args)
    {
        if(OnGetDamage != null)
        {
            OnGetDamage(this,args);
        }
    }
}
