/*
 * Base for UI elements that show one property value, matched by name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public abstract class OutfitPropertyDisplayer : MonoBehaviour
{
    public abstract string PropertyName();
    public abstract void ShowProperty(bool show);
    public abstract void SetPropertyValue(float value);
}
