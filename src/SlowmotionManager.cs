using System;
using UnityEngine;

/// <summary>
/// Slow motion: eases Time.timeScale down to a target, holds it (for a time, until StopSlowmotion,
/// or until the end trigger returns true), then eases it back to 1. Runs in real time.
/// </summary>
public class SlowmotionManager : SinglentonMonoBehaviour<SlowmotionManager>
{
    public class SlowmotionParams
    {
        public float timeScale = 0f;
        public float inTime = 0.3f;
        public float holdTime = float.PositiveInfinity;
        public float outTime = 0.3f;
        public Func<bool> endTrigger;
        public bool useSound = true;

        /// <summary>
        /// Without arguments: a pause that lasts until StopSlowmotion.
        /// </summary>
        public SlowmotionParams()
        {
        }

        public SlowmotionParams(float timeScale, float inTime, float holdTime, float outTime)
        {
            this.timeScale = timeScale;
            this.inTime = inTime;
            this.holdTime = holdTime;
            this.outTime = outTime;
        }

        /// <summary>
        /// With an end trigger the hold lasts until the trigger returns true.
        /// </summary>
        public SlowmotionParams(float timeScale, float inTime, float holdTime, float outTime, Func<bool> endTrigger)
            : this(timeScale, inTime, holdTime, outTime)
        {
            this.endTrigger = endTrigger;
        }
    }

    enum Phase
    {
        none,
        easeIn,
        hold,
        easeOut
    }

    public bool canStopSlowmotion = true;

    private SlowmotionParams current;
    private Phase phase;
    private float phaseTime;
    private float fromScale;

    public void CreateSlowmotion(SlowmotionParams p)
    {
        current = p;
        fromScale = Time.timeScale;
        phase = Phase.easeIn;
        phaseTime = 0f;
        if (p.useSound)
        {
            SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce("slowmotion", new SoundPlaySettings { pitch = 1f, volume = 0.1f, spatialBlend = 0f, unscaledTime = true });
        }
    }

    /// <summary>
    /// Ignored while canStopSlowmotion is false.
    /// </summary>
    public void StopSlowmotion()
    {
        if (canStopSlowmotion && current != null && phase != Phase.easeOut)
        {
            BeginEaseOut();
        }
    }

    /// <summary>
    /// Back to normal time at once, whatever runs (used when leaving the scene).
    /// </summary>
    public void ResetTimeScale()
    {
        current = null;
        phase = Phase.none;
        Time.timeScale = 1f;
    }

    void BeginEaseOut()
    {
        phase = Phase.easeOut;
        phaseTime = 0f;
        fromScale = Time.timeScale;
    }

    void Update()
    {
        if (current == null)
        {
            return;
        }
        SlowmotionParams p = current;
        phaseTime += Time.unscaledDeltaTime;

        if ((phase == Phase.easeIn || phase == Phase.hold) && p.endTrigger != null && p.endTrigger())
        {
            // The trigger may have started another slow motion.
            if (current == p && phase != Phase.easeOut)
            {
                BeginEaseOut();
            }
            return;
        }

        switch (phase)
        {
            case Phase.easeIn:
                Time.timeScale = Ease(fromScale, p.timeScale, p.inTime);
                if (phaseTime >= p.inTime)
                {
                    phase = Phase.hold;
                    phaseTime = 0f;
                }
                break;
            case Phase.hold:
                if (p.endTrigger == null && phaseTime >= p.holdTime)
                {
                    BeginEaseOut();
                }
                break;
            case Phase.easeOut:
                Time.timeScale = Ease(fromScale, 1f, p.outTime);
                if (phaseTime >= p.outTime)
                {
                    Time.timeScale = 1f;
                    current = null;
                    phase = Phase.none;
                }
                break;
        }
    }

    float Ease(float from, float to, float duration)
    {
        return duration > 0f ? Mathf.Lerp(from, to, phaseTime / duration) : to;
    }
}
