// Stand-in for the GoKit tween library: the Go runner (a hidden kept GameObject) and its static API.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This stub has only seven ease types. GoKit's GoEaseType has many more, including the back,
/// bounce and elastic families.
/// </summary>
public enum GoEaseType
{
    Linear, QuadOut, QuadInOut, SineIn, SineOut, ExpoIn, ExpoInOut
}

public enum GoLoopType
{
    RestartFromBeginning, PingPong
}

public enum GoUpdateType
{
    Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate
}

public enum GoTweenState
{
    Running, Paused, Complete, Destroyed
}

public class Go : MonoBehaviour
{
    public static GoEaseType defaultEaseType = GoEaseType.Linear;
    public static GoUpdateType defaultUpdateType = GoUpdateType.Update;

    private static Go _instance;
    private static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    static Go()
    {
        Engine.OnReset += () =>
        {
            tweens.Clear();
            _instance = null;
            defaultEaseType = GoEaseType.Linear;
            defaultUpdateType = GoUpdateType.Update;
        };
    }

    public static Go instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("GoKit");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<Go>();
            }
            return _instance;
        }
    }

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config, false);
        tween.play();
        return tween;
    }

    public static GoTween from(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config, true);
        tween.play();
        return tween;
    }

    public static List<GoTween> tweensWithTarget(object target)
    {
        List<GoTween> list = new List<GoTween>();
        foreach (AbstractGoTween t in tweens)
        {
            GoTween gt = t as GoTween;
            if (gt != null && ReferenceEquals(gt.target, target))
            {
                list.Add(gt);
            }
        }
        return list;
    }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (GoTween t in tweensWithTarget(target))
        {
            t.destroy();
        }
    }

    internal static void addTween(AbstractGoTween tween)
    {
        _ = instance;
        if (!tweens.Contains(tween))
        {
            tweens.Add(tween);
        }
    }

    internal static void removeTween(AbstractGoTween tween)
    {
        tweens.Remove(tween);
    }

    private static void advance(GoUpdateType type, float deltaTime)
    {
        foreach (AbstractGoTween t in tweens.ToArray())
        {
            if (t.state != GoTweenState.Running || t.updateType != type)
            {
                continue;
            }
            GoTween gt = t as GoTween;
            if (gt != null && gt.target is Object && (Object)gt.target == null)
            {
                t.destroy();
                continue;
            }
            if (t.update(deltaTime) && t.state == GoTweenState.Complete)
            {
                tweens.Remove(t);
            }
        }
    }

    private void Update()
    {
        advance(GoUpdateType.Update, Time.deltaTime);
        advance(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
    }

    private void LateUpdate()
    {
        advance(GoUpdateType.LateUpdate, Time.deltaTime);
    }

    private void FixedUpdate()
    {
        advance(GoUpdateType.FixedUpdate, Time.fixedDeltaTime);
    }
}
