/*
 * Fades UI by scaling the alpha of every Graphic under a target by one shared factor. Lerp picks
 * the start value and goes through a single UIAlphaFade component per target. UIAlphaFade runs the
 * fade as a coroutine and multiplies each Graphic's first-seen alpha by the current factor.
 * Stopping the old coroutine keeps the reached factor, so a new fade continues from there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades every UI Graphic under an object: a fade-in activates the object first, a fade-out
/// deactivates it at the end. A new fade on the same object replaces the running one.
/// </summary>
public static class UIAlpha
{
    public static void Lerp(GameObject target, bool show, float duration = 0.3f, bool unscaledTime = true)
    {
        if (show)
        {
            bool wasHidden = !target.activeSelf;
            target.SetActive(true);
            UIAlphaFade fade = UIAlphaFade.Get(target);
            // A hidden target starts from 0. A visible one resumes from its current factor, for
            // example 0.4 midway through a fade-out, so the fade-in does not jump.
            fade.Fade(wasHidden ? 0f : fade.factor, 1f, duration, unscaledTime, false, null);
        }
        else if (target.activeSelf)
        {
            // Reached only for a target that is still active, so hiding an already hidden object
            // does nothing.
            UIAlphaFade fade = UIAlphaFade.Get(target);
            fade.Fade(fade.factor, 0f, duration, unscaledTime, true, null);
        }
    }
}

/// <summary>
/// Runs the fades of one object; keeps the authored alpha of each Graphic so fades can be
/// interrupted.
/// </summary>
public class UIAlphaFade : MonoBehaviour
{
    public float factor = 1f;

    /// <summary>
    /// Holds the alpha each Graphic had when first seen. Later fades multiply this value rather
    /// than the faded color, so a factor of 0 does not lose the authored alpha.
    /// </summary>
    private Dictionary<Graphic, float> baseAlpha = new Dictionary<Graphic, float>();
    private List<Graphic> excluded = new List<Graphic>();

    public static UIAlphaFade Get(GameObject target)
    {
        UIAlphaFade fade = target.GetComponent<UIAlphaFade>();
        if (fade == null)
        {
            fade = target.AddComponent<UIAlphaFade>();
        }
        return fade;
    }

    public void Fade(float from, float to, float duration, bool unscaledTime, bool deactivateAtEnd, GameObject[] exceptions)
    {
        // Exclusions are rebuilt on every call, so a Graphic excluded by an earlier fade is faded
        // again unless it is listed anew. Excluded Graphics keep whatever color they have.
        excluded.Clear();
        if (exceptions != null)
        {
            for (int i = 0; i < exceptions.Length; i++)
            {
                excluded.AddRange(exceptions[i].GetComponentsInChildren<Graphic>(true));
            }
        }
        StopAllCoroutines();
        Apply(from);
        // Coroutines cannot run on an inactive object, so in that case the end value and any
        // deactivation are applied at once.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Run(from, to, duration, unscaledTime, deactivateAtEnd));
        }
        else
        {
            Apply(to);
            if (deactivateAtEnd)
            {
                gameObject.SetActive(false);
            }
        }
    }

    IEnumerator Run(float from, float to, float duration, bool unscaledTime, bool deactivateAtEnd)
    {
        float t = 0f;
        while (t < duration)
        {
            // With duration 0.3 and 0.1 s frames, t reaches 0.1, 0.2 and then about 0.3, applying
            // a third, two thirds and the full change. Mathf.Lerp clamps t / duration above 1. A
            // duration of 0 skips the loop.
            t += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            Apply(Mathf.Lerp(from, to, t / duration));
            yield return null;
        }
        Apply(to);
        if (deactivateAtEnd)
        {
            gameObject.SetActive(false);
        }
    }

    void Apply(float value)
    {
        factor = value;
        // Children are queried again on every step, inactive ones included, so Graphics added
        // mid-fade are picked up and get their base alpha on first sight.
        Graphic[] graphics = GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < graphics.Length; i++)
        {
            Graphic g = graphics[i];
            if (excluded.Contains(g))
            {
                continue;
            }
            float a;
            if (!baseAlpha.TryGetValue(g, out a))
            {
                a = g.color.a;
                baseAlpha[g] = a;
            }
            Color c = g.color;
            c.a = a * value;
            g.color = c;
        }
    }
}
