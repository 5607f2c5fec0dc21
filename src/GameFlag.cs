/*
 * Marks a flag collected when a collider on activateMask enters its trigger: tweens the flag
 * colour, plays a sound, and after activateDelay seconds reports itself to GameController.
 */
using ValdatixUtils.Common;
using UnityEngine;

public class GameFlag : MonoBehaviour
{
    public LayerMask activateMask;

    private bool activated;
    public SpriteRenderer flagCanvas;
    public Color activatedColor;
    private float activateDelay = 1f;

    public void ActivateFlag()
    {
        Go.to(flagCanvas, 0.5f, new GoTweenConfig().colorProp("color", activatedColor));
        CoroutineManager.instance.RunAction(() => { GameController.instance.ActivateGameFlag(this); }, activateDelay);
        // Set immediately, so triggers during the delay do not activate the flag again.
        activated = true;
        EffectsManager.instance.PlaySoundOnce("flag_collect", new SoundPlaySettings() { pitch = 1f, volume = 0.1f, unscaledTime = true, position = transform.position, spatialBlend = 0f }, 0f);
    }


    void OnTriggerEnter(Collider other)
    {

        if (activateMask.value == (activateMask.value | (1 << other.gameObject.layer)))
        {
            if (!activated)
            {
                ActivateFlag();
            }
        }
    }
}
