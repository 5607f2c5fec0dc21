// Stand-in for the GoKit tween library: the fluent tween settings, tweened properties and ease curves.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// This stub's config offers only scale and float, Vector3 and Color members. It has no delay,
/// position or rotation settings, all of which GoKit's GoTweenConfig provides through methods such
/// as setDelay, position and rotation.
/// </summary>
public class GoTweenConfig
{
    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
    public int iterations = 1;
    public GoLoopType loopType;
    public GoEaseType easeType = Go.defaultEaseType;
    public GoUpdateType propertyUpdateType = Go.defaultUpdateType;
    public Action<AbstractGoTween> onCompleteHandler;

    private GoTweenConfig add(string name, object value, bool isRelative)
    {
        properties.Add(new GoTweenProperty(name, value, isRelative));
        return this;
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false)
    {
        return add("localScale", new Vector3(endValue, endValue, endValue), isRelative);
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return add("localScale", endValue, isRelative);
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        return add(propertyName, endValue, isRelative);
    }

    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
    {
        return add(propertyName, endValue, isRelative);
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        return add(propertyName, endValue, isRelative);
    }

    public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
    {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setUpdateType(GoUpdateType updateType)
    {
        propertyUpdateType = updateType;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> handler)
    {
        onCompleteHandler += handler;
        return this;
    }

    internal static float ease(GoEaseType type, float t)
    {
        const float halfPi = (float)(Math.PI / 2);
        switch (type)
        {
            case GoEaseType.QuadOut: return t * (2 - t);
            case GoEaseType.QuadInOut: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            case GoEaseType.SineIn: return 1 - (float)Math.Cos(t * halfPi);
            case GoEaseType.SineOut: return (float)Math.Sin(t * halfPi);
            case GoEaseType.ExpoIn: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
            case GoEaseType.ExpoInOut:
                if (t <= 0 || t >= 1)
                {
                    return t <= 0 ? 0 : 1;
                }
                return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, 10 - 20 * t)) / 2;
            default: return t;
        }
    }
}

// One tweened member (a property, or a field) of float, Vector3 or Color type, read and set by reflection.
internal class GoTweenProperty
{
    private const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    private readonly string name;
    private readonly object value;
    private readonly bool relative;
    private PropertyInfo property;
    private FieldInfo field;
    private float[] start;
    private float[] end;

    public GoTweenProperty(string name, object value, bool relative)
    {
        this.name = name;
        this.value = value;
        this.relative = relative;
    }

    public GoTweenProperty copy()
    {
        return new GoTweenProperty(name, value, relative);
    }

    public void init(object target, bool isFrom)
    {
        property = target.GetType().GetProperty(name, Flags);
        if (property == null)
        {
            field = target.GetType().GetField(name, Flags);
            if (field == null)
            {
                throw new ArgumentException("GoKit: " + target.GetType().Name + " has no property " + name);
            }
        }
        float[] current = toArray(property != null ? property.GetValue(target) : field.GetValue(target));
        float[] given = toArray(value);
        if (relative)
        {
            for (int i = 0; i < given.Length; i++)
            {
                given[i] += current[i];
            }
        }
        start = isFrom ? given : current;
        end = isFrom ? current : given;
    }

    public void apply(object target, float t)
    {
        float[] v = new float[start.Length];
        for (int i = 0; i < v.Length; i++)
        {
            v[i] = start[i] + (end[i] - start[i]) * t;
        }
        object boxed;
        if (value is float)
        {
            boxed = v[0];
        }
        else if (value is Vector3)
        {
            boxed = new Vector3(v[0], v[1], v[2]);
        }
        else
        {
            boxed = new Color(v[0], v[1], v[2], v[3]);
        }
        if (property != null)
        {
            property.SetValue(target, boxed);
        }
        else
        {
            field.SetValue(target, boxed);
        }
    }

    private static float[] toArray(object o)
    {
        if (o is Vector3)
        {
            Vector3 v = (Vector3)o;
            return new float[] { v.x, v.y, v.z };
        }
        if (o is Color)
        {
            Color c = (Color)o;
            return new float[] { c.r, c.g, c.b, c.a };
        }
        return new float[] { (float)o };
    }
}
