/*
 * Base for a named outfit property that returns a typed value.
 */
using UnityEngine;

public abstract class OutfitProperty<T>
{
    public abstract T GetValue();
    public abstract string GetPropertyName();
}
