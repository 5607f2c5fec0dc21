using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kept across scenes. Plays named sounds from its clip library through a pool of AudioSources and
/// summons pooled particles (the menu warms the pools before a level needs them).
/// </summary>
public class EffectsManager : SinglentonMonoBehaviour<EffectsManager>
{
    public List<AudioClip> sounds = new List<AudioClip>();
    public List<PooledParticle> particlePrefabs = new List<PooledParticle>();

    private readonly List<AudioSource> sources = new List<AudioSource>();
    private readonly Dictionary<string, float> lastPlayTimes = new Dictionary<string, float>();
    private readonly Dictionary<Type, List<PooledParticle>> particlePools = new Dictionary<Type, List<PooledParticle>>();

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Plays soundName unless the same tag (or, untagged as "null", the same sound) played less
    /// than minInterval ago. Sounds not in unscaled time follow the time scale in pitch.
    /// </summary>
    public void PlaySoundOnce(string soundName, SoundPlaySettings settings, float minInterval = 0f, string tag = "null")
    {
        string key = tag == "null" ? soundName : tag;
        float now = settings.unscaledTime ? Time.unscaledTime : Time.time;
        float last;
        if (minInterval > 0f && lastPlayTimes.TryGetValue(key, out last) && now - last < minInterval)
        {
            return;
        }
        AudioClip clip = GetClip(soundName);
        if (clip == null)
        {
            Debug.LogWarning("Sound not found: " + soundName);
            return;
        }
        lastPlayTimes[key] = now;

        float pitch = settings.pitch * (settings.unscaledTime ? 1f : Time.timeScale);
        AudioSource source = GetFreeSource();
        source.transform.position = settings.position;
        source.clip = clip;
        source.volume = settings.volume;
        source.pitch = pitch;
        source.spatialBlend = settings.spatialBlend;
        source.minDistance = settings.minDistance;
        source.maxDistance = settings.maxDistance;
        source.Play();
    }

    public void PlayClickSound()
    {
        PlaySoundOnce("click", new SoundPlaySettings { pitch = 1f, volume = 0.2f, spatialBlend = 0f, unscaledTime = true });
    }

    public void PlayPurchaseSound()
    {
        PlaySoundOnce("purchase", new SoundPlaySettings { pitch = 0.92f, volume = 0.1f, spatialBlend = 0f, unscaledTime = true });
    }

    public void PlayExplosionSound(Vector3 position)
    {
        PlaySoundOnce("explosion", new SoundPlaySettings { pitch = UnityEngine.Random.Range(0.9f, 1.1f), volume = 0.3f, position = position }, 0.1f);
    }

    public void PlayPlayerImpact(Vector3 position)
    {
        PlaySoundOnce("impact_" + UnityEngine.Random.Range(0, 2), new SoundPlaySettings { pitch = UnityEngine.Random.Range(0.8f, 1.1f), volume = 0.15f, position = position }, 0.1f, "player_impact");
    }

    public void PlayPlayerScream(Vector3 position)
    {
        PlaySoundOnce("scream_" + UnityEngine.Random.Range(0, 2), new SoundPlaySettings { pitch = UnityEngine.Random.Range(0.9f, 1.1f), volume = 0.2f, position = position }, 1f, "player_scream");
    }

    /// <summary>
    /// strength 0..1 (it may go past 1) sets the loudness; each body ("player", "enemy") cracks at
    /// most every 0.1 s.
    /// </summary>
    public void PlayBoneCrackImpact(float strength, string who, Vector3 position)
    {
        PlaySoundOnce("bone_crack", new SoundPlaySettings
        {
            pitch = UnityEngine.Random.Range(0.8f, 1.1f),
            volume = Mathf.Lerp(0.05f, 0.25f, Mathf.Clamp01(strength)),
            position = position
        }, 0.1f, "bone_crack_" + who);
    }

    /// <summary>
    /// A dramatic moment: the camera zooms on target for a while; a higher level holds longer and
    /// closer. Time is left alone so a running slow motion (shoot mode) keeps its own end.
    /// </summary>
    public void ActionMomentEffect(Transform target, int level)
    {
        if (CameraFollow.instance == null)
        {
            return;
        }
        CameraFollow.instance.TempFollow(new TempFollowSettings
        {
            target = target,
            offset = new Vector3(0f, 0f, -10f),
            delayBeforeFollow = 0f,
            inTransitionTime = 0.2f,
            followTime = 0.25f * level,
            outTransitionTime = 0.5f,
            targetCamSize = Mathf.Max(2f, 7f - level),
            useTimeDelta = false
        });
    }

    public void CircularSawActionMoment(Transform target, int level)
    {
        PlaySoundOnce("saw_cut", new SoundPlaySettings { pitch = UnityEngine.Random.Range(0.9f, 1.1f), volume = 0.2f, position = target.position }, 0.5f);
        ActionMomentEffect(target, level);
    }

    /// <summary>
    /// Takes a free particle of type T from its pool (creating one when all are busy), places and
    /// runs it and, with play, hands it to onSpawn. Without play (warming, out of view) it is busy
    /// for its life time too, so warming a pool that is already warm adds nothing.
    /// </summary>
    public T SummonParticle<T>(Vector3 position, Quaternion rotation, Action<T> onSpawn = null, bool play = true) where T : PooledParticle
    {
        List<PooledParticle> pool;
        if (!particlePools.TryGetValue(typeof(T), out pool))
        {
            pool = new List<PooledParticle>();
            particlePools.Add(typeof(T), pool);
        }
        T particle = null;
        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i] != null && !pool[i].gameObject.activeSelf)
            {
                particle = (T)pool[i];
                break;
            }
        }
        if (particle == null)
        {
            particle = CreateParticle<T>();
            pool.Add(particle);
        }
        particle.transform.position = position;
        particle.transform.rotation = rotation;
        particle.Play();
        if (play && onSpawn != null)
        {
            onSpawn(particle);
        }
        return particle;
    }

    private T CreateParticle<T>() where T : PooledParticle
    {
        T particle = null;
        for (int i = 0; i < particlePrefabs.Count; i++)
        {
            if (particlePrefabs[i] is T)
            {
                particle = (T)Instantiate(particlePrefabs[i]);
                break;
            }
        }
        if (particle == null)
        {
            particle = new GameObject(typeof(T).Name).AddComponent<T>();
        }
        particle.transform.SetParent(transform);
        particle.gameObject.SetActive(false);
        return particle;
    }

    private AudioClip GetClip(string soundName)
    {
        for (int i = 0; i < sounds.Count; i++)
        {
            if (sounds[i] != null && sounds[i].name == soundName)
            {
                return sounds[i];
            }
        }
        return null;
    }

    private AudioSource GetFreeSource()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (!sources[i].isPlaying)
            {
                return sources[i];
            }
        }
        GameObject go = new GameObject("sound");
        go.transform.SetParent(transform);
        AudioSource source = go.AddComponent<AudioSource>();
        sources.Add(source);
        return source;
    }
}
