using UnityEngine;

/// <summary>
/// Blood splash at a hit point; its size follows the damage.
/// </summary>
public class BloodParticle : PooledParticle
{
    public float baseScale = 1f;

    public override void Play()
    {
        transform.localScale = Vector3.one * baseScale;
        base.Play();
    }

    public void SetupParticle(float scale)
    {
        transform.localScale = Vector3.one * (baseScale * scale);
    }
}
