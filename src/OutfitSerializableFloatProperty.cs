/*
 * Inspector-editable float property whose name and value are stored as serialized fields. The
 * manager matches properties to displayers by name and sums their values by position.
 */
using System;
using UnityEngine;

[Serializable]
public class OutfitSerializableFloatProperty : OutfitProperty<float>
{
    [SerializeField]
    protected string name;
    [SerializeField]
    protected float value;

    public OutfitSerializableFloatProperty(string _name, float _value)
    {
        name = _name;
        value = _value;
    }

    public override float GetValue()
    {
        return value;
    }

    public override string GetPropertyName()
    {
        return name;
    }
}
