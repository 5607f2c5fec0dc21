/*
 * Draws a numeric outfit property as a bar whose width is a fraction of its original width. The
 * full size is captured the first time a value is set, so the bar must be at full width at that
 * moment; calling Initialize again captures the current, possibly shrunken, size.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutfitBarPropertyDisplayer : OutfitPropertyDisplayer {
    public string propertyName;
    public float value;
    public int separationsAmount;
    public RectTransform propertyValueRect;
    public Vector3 startSizeDelta;
    public FloatPropertyDrawerMode mode;

    private bool initialized = false;

    public enum FloatPropertyDrawerMode {
        percistent,
        integer
    }

    public void Initialize() {
        startSizeDelta = propertyValueRect.sizeDelta;
        initialized = true;
    }


    public override string PropertyName() {
        return propertyName;
    }
    public override void ShowProperty(bool show) {
        propertyValueRect.GetComponent<Image>().enabled = show;
    }

    public override void SetPropertyValue(float _value) {
        if (!initialized) {
            Initialize();
        }

        value = _value;

        if (mode == FloatPropertyDrawerMode.percistent) {
            Vector2 newPropertyValueRectSize = startSizeDelta * Mathf.Clamp01(value);
            // The height is kept, so only the width scales.
            newPropertyValueRectSize.y = propertyValueRect.sizeDelta.y;
            propertyValueRect.sizeDelta = newPropertyValueRectSize;
        } else if (mode == FloatPropertyDrawerMode.integer) {
            // Integer mode snaps to the nearest of separationsAmount steps. Example:
            // separationsAmount 5 and value 0.47 give 0.47 / 0.2 = 2.35, rounded to 2, then 2 / 5
            // = 0.4 of the full width.
            Vector2 newPropertyValueRectSize = startSizeDelta * Mathf.Clamp01(Mathf.RoundToInt( value/(1f/separationsAmount)) / (float)separationsAmount);
            newPropertyValueRectSize.y = propertyValueRect.sizeDelta.y; ;
            propertyValueRect.sizeDelta = newPropertyValueRectSize;
        }
    }
}
