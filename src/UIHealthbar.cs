/*
 * Animates a vertical bar toward a fraction of its original height. SetValue clamps the target to
 * the range 0 to 1 and switches on smoothing, which Update runs with Mathf.SmoothDamp until the
 * value is within percistence of the target. SetValueHard jumps straight to a value. Both scale
 * only the height and hide the image below 0.01.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHealthbar : MonoBehaviour
{
    public float smoothTime = 0.3f;
    public RectTransform healthbarStrip;

    public float value = 1;
    public float targetValue = 1;
    public float percistence = 0.01f;

    private float smoothDamp;
    Vector2 startSizeDelta;

    private bool calculate;

    private void Awake()
    {
        // The height captured at Awake counts as full; e.g. a strip 200 high with a value of 0.25
        // becomes 50 high.
        startSizeDelta = healthbarStrip.sizeDelta;
    }

    private void Update()
    {
        if (calculate)
        {
            // Smoothing stops once the value is within percistence of the target, so it can end up
            // to 0.01 short of it.
            if (Mathf.Abs(targetValue - value) < percistence)
            {
                calculate = false;
            }
            else
            {
                value = Mathf.SmoothDamp(value, targetValue, ref smoothDamp, smoothTime);

                healthbarStrip.sizeDelta = new Vector2(startSizeDelta.x, startSizeDelta.y * value);

                // Hides the image near zero, and shows it again above.
                if (value < 0.01f)
                    healthbarStrip.GetComponent<Image>().enabled = false;
                else
                    healthbarStrip.GetComponent<Image>().enabled = true;
            }
        }
    }

    public void SetValueHard(float _value)
    {
        // Stops any running animation; targetValue is left unchanged, and the value given here is
        // not clamped.
        calculate = false;
        value = _value;
        healthbarStrip.sizeDelta = new Vector2(startSizeDelta.x, startSizeDelta.y * value);
        healthbarStrip.GetComponent<Image>().enabled = value >= 0.01f;
    }

    public void SetValue(float _value)
    {
        targetValue = Mathf.Clamp01(_value);
        calculate = true;
    }
}
