using UnityEngine;

/// <summary>
/// Base of the particle effects EffectsManager keeps in pools: a summoned particle plays and goes
/// back to its pool (inactive) when its life time is over.
/// </summary>
public class PooledParticle : MonoBehaviour
{
    public float lifeTime = 1f;
    float endTime;

    public virtual void Play()
    {
        endTime = Time.time + lifeTime;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (Time.time >= endTime)
        {
            gameObject.SetActive(false);
        }
    }
}
