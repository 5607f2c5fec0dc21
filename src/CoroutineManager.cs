using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs delayed actions for objects that have no coroutine of their own (scaled or real time).
/// </summary>
public class CoroutineManager : SinglentonMonoBehaviour<CoroutineManager>
{
    public Coroutine RunAction(Action action, float delay)
    {
        return StartCoroutine(Run(action, delay, false));
    }

    public Coroutine RunActionNonDeltaTime(Action action, float delay)
    {
        return StartCoroutine(Run(action, delay, true));
    }

    public void Stop(Coroutine coroutine)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    IEnumerator Run(Action action, float delay, bool realTime)
    {
        if (realTime)
        {
            yield return new WaitForSecondsRealtime(delay);
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }
        action();
    }
}
