/*
 * Draws a world-space health bar that follows a target and eases its fill toward a new value.
 * SetValue clamps the value to 0–1, shows the bar if it is hidden, and starts the easing that
 * Update runs each frame; SetValueHard jumps straight to a value. ShowHealthbar scales the
 * background in or out with a tween and toggles the two sprite renderers.
 */
using UnityEngine;

public class WorldHealthbar : MonoBehaviour
{
    [Header("Tracking")]
    public Transform followTarget;
    public Transform healthbarBackground;
    public Vector3 followOffset;

    [Header("Healthbar")]
    public Transform t;
    public SpriteRenderer aboveSpriteRenderer;
    public SpriteRenderer belowSpriteRenderer;

    public float smoothTime = 0.3F;
    public float value = 1;
    public float targetValue = 1;
    public float percistence = 0.01f;

    /// <summary>
    /// Velocity carried between SmoothDamp calls.
    /// </summary>
    private float smoothDamp;

    private Vector3 startBackgroundLocalScale;
    private Vector3 startLocalScale;

    private bool calculate;
    private bool isShowed;

    /// <summary>
    /// Starting scales are cached before any tween or fill changes them. The fill width is
    /// startLocalScale.x times value, and the show tween grows the background back to its cached
    /// scale.
    /// </summary>
    private void Awake()
    {
        startBackgroundLocalScale = healthbarBackground.transform.localScale;
        startLocalScale = t.localScale;
    }

    private void Update()
    {
        if (calculate)
        {
            // Easing stops once the value is within percistence of the target, without snapping.
            // For example, a target of 0.5 and a value of 0.495 leaves the bar at 0.495.
            if (Mathf.Abs(targetValue - value) < percistence)
            {
                calculate = false;
            }
            else
            {
                // The bar catches up in about smoothTime seconds.
                value = Mathf.SmoothDamp(value, targetValue, ref smoothDamp, smoothTime);
                t.localScale = new Vector2(startLocalScale.x*value, startLocalScale.y);
            }
        }

        // Runs every frame, even when not easing, and shifts the position by half the fill's
        // starting local scale; a scale of (2, 0.2, 1) shifts it by (-1, -0.1, -0.5).
        healthbarBackground.position = followTarget.position + followOffset - startLocalScale*0.5f;
    }

    /// <summary>
    /// Unlike SetValue, this neither clamps nor shows the bar, and it cancels any easing in
    /// progress.
    /// </summary>
    public void SetValueHard(float _value)
    {
        calculate = false;
        value = _value;
        t.localScale = new Vector2(startLocalScale.x * value, startLocalScale.y);
    }

    public void ShowHealthbar(bool show)
    {
        isShowed = show;

        if (show)
        {
            aboveSpriteRenderer.enabled = true;
            belowSpriteRenderer.enabled = true;

            GoTweenConfig showTweenConfig = UIUtils.AppearTweenConfig(startBackgroundLocalScale);
            healthbarBackground.localScale = Vector3.zero;
            SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(healthbarBackground.transform, 1, showTweenConfig);
        }
        else
        {
            // When hiding, the renderers stay on during the shrink tween and are turned off in its
            // completion handler.
            GoTweenConfig hideTweenConfig = UIUtils.AppearTweenConfig(Vector3.zero);
            hideTweenConfig.onCompleteHandler += tween => {
                aboveSpriteRenderer.enabled = show;
                belowSpriteRenderer.enabled = show;
            };

            SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(healthbarBackground.transform, 1, hideTweenConfig);
        }
    }

    public void SetValue(float _value)
    {
        if(!isShowed)
        {
            ShowHealthbar(true);
        }

        targetValue = Mathf.Clamp01(_value);
        calculate = true;
    }
}
