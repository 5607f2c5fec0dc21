/*
 * Shows one property as text with an icon. ShowProperty toggles both, and values are formatted
 * with two decimals, so 0.5 is shown as "0.50".
 */
using UnityEngine;
using UnityEngine.UI;

public class OutfitTextPropertyDisplayer : OutfitPropertyDisplayer
{
    /// <summary>
    /// The manager compares this against each property's name to decide which displayer receives a
    /// value.
    /// </summary>
    public string propertyName;
    public Text propertyValueText;
    public Image propertyIcon;
    public override string PropertyName()
    {
        return propertyName;
    }
    public override void ShowProperty(bool show)
    {
        propertyValueText.enabled = show;
        propertyIcon.enabled = show;
    }
    public override void SetPropertyValue(float value)
    {
        propertyValueText.text = value.ToString("F2");
    }
}
