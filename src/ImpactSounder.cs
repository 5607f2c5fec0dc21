/*
 * Plays a random impact sound at the first contact point when a collision from collisionMask is
 * strong enough. HandleCollision is virtual so subclasses can change the check, and the gizmos
 * show the sound's minimum and maximum distances.
 */
using ValdatixUtils.Common;
using UnityEngine;

public class ImpactSounder : MonoBehaviour
{
    public LayerMask collisionMask;
    public float minImpactDamage;

    public string[] soundsPull;
    public string soundPlayTag = "null";
    public bool tagAcrossAllInstances;
    public float soundPlayDelay = 0.25f;
    /// <summary>
    /// (min, max) ranges from which each play picks a random volume and pitch.
    /// </summary>
    public Vector2 volume = new Vector2(0.05f, 0.15f);
    public Vector2 pitch = new Vector2(0.7f, 1.1f);
    public Vector2 minMaxDistance = new Vector2(new SoundPlaySettings().minDistance, new SoundPlaySettings().maxDistance);


    void OnCollisionEnter(Collision collision)
    {
        HandleCollision(collision);
    }

    protected virtual void HandleCollision(Collision collision)
    {
        if (collisionMask.value == (collisionMask.value | (1 << collision.gameObject.layer)))
        {
            // The magnitude of PUtils.GetCollisionDamage is compared with minImpactDamage
            // inclusively.
            var impactForce = PUtils.GetCollisionDamage(collision).magnitude;
            if (impactForce >= minImpactDamage)
            {
                // The literal "null" requests no tag; otherwise one tag is shared by every
                // instance, or made unique per object with its instance ID.
                var tag = soundPlayTag == "null" ? "null" : tagAcrossAllInstances ? soundPlayTag : (soundPlayTag + GetInstanceID());
                EffectsManager.instance.PlaySoundOnce(FUtils.GetRandomFromList(soundsPull),
                new SoundPlaySettings
                {
                    volume = Random.Range(volume.x, volume.y),
                    pitch = Random.Range(pitch.x, pitch.y),
                    position = collision.contacts[0].point,
                    spatialBlend = 1f,
                    minDistance = minMaxDistance.x,
                    maxDistance = minMaxDistance.y,
                }, soundPlayDelay, tag);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, minMaxDistance.x);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, minMaxDistance.y);
    }
}
