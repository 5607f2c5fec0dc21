/*
 * Slows any rigidbody touching the saw, cuts physics limbs, and keeps a saw sound audible only
 * while recent contacts come from layers in audioPlayMask. The collision callbacks stamp
 * sawSoundDisableTime, which Update reads each frame to mute or unmute audioSource.
 */
using UnityEngine;

public class CircularSaw : MonoBehaviour
{
    public float magnetForce = 100f;
    public float damage;
    public float startVolume;
    /// <summary>
    /// Starts at float.MinValue, so the sound stays muted until the first qualifying contact.
    /// </summary>
    public float sawSoundDisableTime = float.MinValue;
    public float sawSoundDelay = 1f;

    public AudioSource audioSource;
    public LayerMask audioPlayMask;

    void Start()
    {
        if (GetComponent<AudioSource>())
        {
            startVolume = GetComponent<AudioSource>().volume;
            // Scales the configured volume by the saved effectsVolume preference, which defaults
            // to 1.
            GetComponent<AudioSource>().volume = startVolume * PlayerPrefs.GetFloat("effectsVolume", 1f);
        }
    }

    void Update()
    {
        if (Time.time > sawSoundDisableTime + sawSoundDelay) // if sound was triggered more that 1 sec back, disable sound
        {
            audioSource.mute = true;
        }
        else
        {
            audioSource.mute = false;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        var rb = collision.gameObject.GetComponent<Rigidbody>();
        if (rb)
        {
            // Speed is halved and capped at 2 while direction is kept: 10 becomes 2 and 3 becomes
            // 1.5.
            rb.velocity = rb.velocity.normalized * Mathf.Clamp(rb.velocity.magnitude * 0.5f, 0, 2);
            // True only when the body's layer bit is already set in the mask.
            if (audioPlayMask.value == (audioPlayMask.value | (1 << collision.gameObject.layer)))
            {
                sawSoundDisableTime = Time.time;
            }
        }
        if (collision.gameObject.GetComponent<SPhysicsLimb>())
        {
            // Damage is multiplied by deltaTime, so the damage field acts as a per-second rate.
            collision.gameObject.GetComponent<SPhysicsLimb>().GetDamage(new CutDamageArgs() { c = collision, damage = damage * Time.deltaTime });
        }
    }

    void OnCollisionStay(Collision collision)
    {
        var rb = collision.gameObject.GetComponent<Rigidbody>();
        if (rb)
        {
            // Each frame of contact applies the same halving and cap again.
            rb.velocity = rb.velocity.normalized * Mathf.Clamp(rb.velocity.magnitude * 0.5f, 0, 2);
            if (audioPlayMask.value == (audioPlayMask.value | (1 << collision.gameObject.layer)))
            {
                sawSoundDisableTime = Time.time;
            }
        }

        if (collision.gameObject.GetComponent<SPhysicsLimb>())
        {
            collision.gameObject.GetComponent<SPhysicsLimb>().GetDamage(new CutDamageArgs() { c = collision, damage = damage * Time.deltaTime });
        }
    }

}
