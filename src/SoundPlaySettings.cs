using UnityEngine;

/// <summary>
/// How EffectsManager plays one sound.
/// </summary>
public class SoundPlaySettings
{
    public float pitch = 1f;
    public float volume = 1f;
    public Vector3 position = Vector3.zero;
    public bool unscaledTime = false;
    public float spatialBlend = 1f;
    public float minDistance = 1f;
    public float maxDistance = 500f;
}
