/*
 * Extension helpers for Unity input and hierarchies: a test for the first touch being released,
 * removal of every child of a transform, and component lookups that either add the object itself
 * to its children's results or walk up through its parents. Each helper stands alone and keeps no
 * state between calls.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BraneNorExtensions
{
    /// <summary>
    /// Only the first touch counts. It returns true when that touch is ending or cancelled this
    /// frame, and false when there are no touches; the Input receiver itself is never read.
    /// </summary>
    public static bool GetTouchUp(this Input input)
    {
        if (Input.touchCount > 0)
        {
            if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
            {
                return true;
            }
        }

        return false;
    }

    public static void DestroyAllChildren(this Transform t)
    {
        // Children are gathered into a list first because DestroyImmediate detaches each child at
        // once, which would shift the indices of a loop over childCount. In play mode, Destroy is
        // deferred to the end of the frame.
        List<GameObject> childObjects = new List<GameObject>();

        for (int i = 0; i < t.childCount; i++)
        {
            childObjects.Add(t.GetChild(i).gameObject);
        }

        if (Application.isPlaying)
        {
            for (int i = 0; i < childObjects.Count; i++)
            {
                Object.Destroy(childObjects[i]);
            }
        }
        else
        {
            for (int i = 0; i < childObjects.Count; i++)
            {
                Object.DestroyImmediate(childObjects[i]);
            }
        }
    }

    /// <summary>
    /// The object's own component is appended after the children's results when they do not hold it
    /// already (an inactive object's children lookup leaves it out).
    /// </summary>
    public static T[] GetComponentsInChildrenIncludeSelf<T>(this Transform t)
    {
        List<T> components = new List<T>(t.GetComponentsInChildren<T>());

        if (t.GetComponent<T>() != null && !components.Contains(t.GetComponent<T>()))
        {
            components.Add(t.GetComponent<T>());
        }

        return components.ToArray();
    }

    /// <summary>
    /// GameObject counterpart of the Transform overload above, with the same order: the children
    /// lookup comes first, and the object's own component is added last only if it is missing.
    /// </summary>
    public static T[] GetComponentsInChildrenIncludeSelf<T>(this GameObject t)
    {
        List<T> components = new List<T>(t.GetComponentsInChildren<T>());

        if (t.GetComponent<T>() != null && !components.Contains(t.GetComponent<T>()))
        {
            components.Add(t.GetComponent<T>());
        }

        return components.ToArray();
    }

    /// <summary>
    /// Returns the first T found from this transform upward to the root, or null. With
    /// includeSource false, the search starts at the parent. A transform with no parent never
    /// enters the loop, so only its own component (when included) is checked.
    /// </summary>
    public static  T GetComponentInParentRecursively<T>(this Transform t, bool includeSource = true) where T: class
    {
        Transform currentSearchTransform = t;

        T component = null;

        if(includeSource)
        {
            component = t.GetComponent<T>();
        }

        while(component == null && t.parent != null && currentSearchTransform != null)
        {
            // The first pass lands on the source itself and reads it only when includeSource
            // allows, so excluding the source just moves on to its parent.
            if(currentSearchTransform == t)
            {
                if(includeSource)
                {
                    component = currentSearchTransform.GetComponent<T>();
                }
            }    
            else
            {
                component = currentSearchTransform.GetComponent<T>();
            }

            // Stepping past the root yields null, which ends the loop after the root has been
            // checked.
            currentSearchTransform = currentSearchTransform.parent;
        }

        return component;
    }

    public static Vector2 GetPosition(this RectTransform rectTransform)
    {
        return new Vector2(0, 0);
    }
}
