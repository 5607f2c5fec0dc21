// Stand-in for UnityEngine (engine not available here): the deep copy behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).gameObject;
            if (src == null)
            {
                // Every field is copied here, including ones Unity would not serialize, such as
                // private fields without SerializeField, dictionaries and delegates; Unity's
                // Instantiate of a non-GameObject copies only serialized state.
                Object copy = (Object)memberwise.Invoke(original, null);
                copy.id = 0;
                map[original] = copy;
                CopyFields(original, copy, map, true);
                return copy;
            }

            GameObject root = CopyTree(src, map);
            root.objName = src.objName + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component c = pair.Key as Component;
                if (c == null) continue;
                Component d = (Component)pair.Value;
                CopyFields(c, d, map, false);
                if (c is Behaviour) ((Behaviour)d).isEnabled = ((Behaviour)c).isEnabled;
                if (c is Transform) ((Transform)d).CopyLocal((Transform)c);
            }

            Transform rt = root.transform;
            if (!ReferenceEquals(parent, null) && !parent.destroyed)
            {
                rt.parentT = parent;
                parent.children.Add(rt);
            }
            if (!place && ReferenceEquals(parent, null) && !ReferenceEquals(src.transform.parentT, null))
            {
                place = true;
                position = src.transform.position;
                rotation = src.transform.rotation;
            }
            if (place)
            {
                rt.position = position;
                rt.rotation = rotation;
            }
            Engine.ActiveChanged(root, false);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.objName);
            if (src.transform is RectTransform) go.ReplaceTransform(new RectTransform());
            go.layer = src.layer;
            go.tag = src.tag;
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            for (int i = 1; i < src.components.Count; i++)
            {
                Component c = src.components[i];
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(d);
                map[c] = d;
            }
            foreach (Transform ch in src.transform.children)
            {
                Transform t = CopyTree(ch.gameObject, map).transform;
                t.parentT = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }

        static bool IsCore(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            for (Type t = src.GetType(); !IsCore(t) && t != typeof(ValueType); t = t.BaseType)
            {
                bool whole = all || t.Assembly == stubs;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!whole && !Serialized(f)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Custom(t);
        }

        static bool Custom(Type t)
        {
            return t.Assembly == stubs || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
        }

        static bool Plain(Type t)
        {
            bool result;
            if (plain.TryGetValue(t, out result)) return result;
            result = true;
            if (!t.IsPrimitive && !t.IsEnum)
            {
                for (Type b = t; b != null && b != typeof(ValueType); b = b.BaseType)
                {
                    foreach (FieldInfo f in b.GetFields(Fields))
                    {
                        Type ft = f.FieldType;
                        if (!(ft.IsValueType && ft != t && Plain(ft))) result = false;
                    }
                }
            }
            plain[t] = result;
            return result;
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy, whereas Unity's serializer gives a null field
            // whose type is a serializable class a new instance.
            if (v == null || v is string) return v;
            Type t = v.GetType();
            if (t.IsValueType)
            {
                if (Plain(t)) return v;
                CopyFields(v, v, map, true);
                return v;
            }
            object mapped;
            // An object met before reuses its first copy, so shared references and cycles stay
            // shared; Unity serializes plain serializable classes by value, so each field there
            // gets its own copy.
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            Delegate d = v as Delegate;
            if (d != null)
            {
                Delegate result = null;
                foreach (Delegate one in d.GetInvocationList())
                {
                    object target;
                    if (one.Target != null && map.TryGetValue(one.Target, out target))
                    {
                        result = Delegate.Combine(result, Delegate.CreateDelegate(one.GetType(), target, one.Method));
                    }
                    else
                    {
                        result = Delegate.Combine(result, one);
                    }
                }
                return result;
            }
            Array arr = v as Array;
            if (arr != null)
            {
                Array a = (Array)arr.Clone();
                map[v] = a;
                for (int i = 0; i < a.Length; i++) a.SetValue(CloneValue(arr.GetValue(i), map), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                map[v] = list;
                foreach (object item in (IList)v) list.Add(CloneValue(item, map));
                return list;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dict = (IDictionary)Activator.CreateInstance(t);
                map[v] = dict;
                foreach (DictionaryEntry e in (IDictionary)v) dict[CloneValue(e.Key, map)] = CloneValue(e.Value, map);
                return dict;
            }
            if (!Custom(t)) return v;
            object copy = memberwise.Invoke(v, null);
            map[v] = copy;
            CopyFields(v, copy, map, true);
            return copy;
        }
    }
}
