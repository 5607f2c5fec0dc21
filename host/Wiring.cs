// The scene/prefab editor's part: fills a component's empty serialized fields with child objects, and joins buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Wiring
{
    /// <summary>
    /// Instance fields of any visibility; FieldsOf adds DeclaredOnly so that each class level of
    /// the hierarchy is read once as the loop walks up.
    /// </summary>
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// Filling of nested plain classes, and of the fields of newly made components, is limited to
    /// types from the same assembly as GameData.
    /// </summary>
    static readonly Assembly game = typeof(GameData).Assembly;

    /// <summary>
    /// worldPositionStays is false, so the new child sits at its parent's origin; a null parent
    /// leaves it at the scene root.
    /// </summary>
    public static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Obj(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Ui<T>(string name, Transform parent) where T : Component
    {
        return Ui(name, parent).AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text)
    {
        Text t = Ui<Text>(name, parent);
        t.text = text;
        return t;
    }

    // The object made a button (an image that takes the click) whose onClick runs the handler its scene would call.
    public static Button Button(GameObject go, UnityEngine.Events.UnityAction onClick)
    {
        // An Image is added when there is none, so the button has a graphic to take the click.
        if (go.GetComponent<Image>() == null) go.AddComponent<Image>();
        // An existing Button is reused, so a second call adds another listener to the same button
        // rather than a second component.
        Button b = go.GetComponent<Button>() ?? go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// The component's own type starts the path, so a field of that same type is not built inside
    /// itself; the default depth of 3 bounds the nesting.
    /// </summary>
    public static void Fill(Component c, int depth = 3)
    {
        Fill(c, c.transform, depth, new HashSet<Type> { c.GetType() });
    }

    /// <summary>
    /// Static, readonly, const, [NonSerialized] and [HideInInspector] fields are skipped; the rest
    /// count when public or marked [SerializeField].
    /// </summary>
    static bool Serialized(FieldInfo f)
    {
        if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
        if (f.IsDefined(typeof(HideInInspector), true)) return false;
        return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
    }

    static IEnumerable<FieldInfo> FieldsOf(Type type)
    {
        // The walk stops at MonoBehaviour, or at object for a plain class, so engine base fields
        // are never touched.
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Flags | BindingFlags.DeclaredOnly))
            {
                if (Serialized(f)) yield return f;
            }
        }
    }

    /// <summary>
    /// A type with a public static member named instance, inherited ones included, is never created
    /// here; CameraFollow, with its static instance field, is one.
    /// </summary>
    static bool IsSingleton(Type t)
    {
        return t.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy) != null
            || t.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy) != null;
    }

    static void Fill(object target, Transform owner, int depth, HashSet<Type> path)
    {
        bool ui = owner is RectTransform;
        foreach (FieldInfo f in FieldsOf(target.GetType()))
        {
            Type ft = f.FieldType;
            object value = f.GetValue(target);
            if (ft == typeof(AnimationCurve))
            {
                if (value == null) f.SetValue(target, new AnimationCurve());
                continue;
            }
            if (ft == typeof(Gradient))
            {
                if (value == null) f.SetValue(target, new Gradient());
                continue;
            }
            if (ft.IsArray)
            {
                if (value == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                continue;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (value == null) f.SetValue(target, Activator.CreateInstance(ft));
                continue;
            }
            // A destroyed Object is not a null reference but compares equal to null through
            // Unity's overloaded operator; the cast makes such fields count as empty so they get
            // replaced.
            if (value != null && !(value is Object && (Object)value == null))
            {
                // An existing nested plain game class keeps its value and has its own empty fields
                // filled, under the same owner and one level less deep.
                if (depth > 0 && ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && ft.Assembly == game)
                {
                    Fill(value, owner, depth - 1, path);
                }
                continue;
            }
            if (ft == typeof(GameObject))
            {
                f.SetValue(target, Child(f.Name, owner, ui).gameObject);
            }
            else if (ft == typeof(Transform) || ft == typeof(RectTransform))
            {
                // A RectTransform field always gets a UI child, even under a plain owner;
                // GameObject and Transform children are made regardless of depth.
                f.SetValue(target, Child(f.Name, owner, ui || ft == typeof(RectTransform)));
            }
            else if (typeof(Component).IsAssignableFrom(ft))
            {
                // Graphic is abstract, so a Graphic field is given an Image; other abstract types
                // are skipped below.
                Type make = ft == typeof(Graphic) ? typeof(Image) : ft;
                if (make.IsAbstract || IsSingleton(make) || path.Contains(make) || depth <= 0) continue;
                // A type from the UnityEngine.UI namespace gets a RectTransform child even under a
                // plain owner.
                bool uiType = ui || make.Namespace == "UnityEngine.UI";
                Component c = Child(f.Name, owner, uiType).gameObject.AddComponent(make);
                f.SetValue(target, c);
                // Only game components are filled in turn, with their new child as owner. The type
                // sits in path just for that call, so it blocks an A→B→A loop but not a sibling
                // field of the same type.
                if (make.Assembly == game)
                {
                    path.Add(make);
                    Fill(c, c.transform, depth - 1, path);
                    path.Remove(make);
                }
            }
            else if (depth > 0 && ft.IsClass && ft.Assembly == game && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
            {
                object inner = Activator.CreateInstance(ft);
                f.SetValue(target, inner);
                Fill(inner, owner, depth - 1, path);
            }
        }
    }

    static Transform Child(string name, Transform parent, bool ui)
    {
        return ui ? Ui(name, parent).transform : Obj(name, parent).transform;
    }
}
