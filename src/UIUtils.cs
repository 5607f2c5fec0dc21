using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI tween helpers: click bounce and appear (scale) animations that ignore the time scale.
/// </summary>
public class UIUtils : SinglentonMonoBehaviour<UIUtils>
{
    public static float ButtonClickTweenDuration = 0.06f;

    private Dictionary<Transform, GoTween> animations = new Dictionary<Transform, GoTween>();

    public static GoTweenConfig ButtonClickTweenConfig(Vector3 startScale)
    {
        return new GoTweenConfig().vector3Prop("localScale", startScale * 1.1f).setEaseType(GoEaseType.QuadOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).setIterations(2, GoLoopType.PingPong);
    }

    public static GoTweenConfig AppearTweenConfig(Vector3 targetScale)
    {
        return new GoTweenConfig().vector3Prop("localScale", targetScale).setEaseType(GoEaseType.QuadOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
    }

    /// <summary>
    /// Refused (false) while an animation started here still runs on the same target, so repeated
    /// clicks do not stack bounces.
    /// </summary>
    public bool StartAnimation(Transform target, float duration, GoTweenConfig config)
    {
        GoTween running;
        if (animations.TryGetValue(target, out running) && running.state == GoTweenState.Running)
        {
            return false;
        }
        animations[target] = Go.to(target, duration, config);
        return true;
    }

    /// <summary>
    /// Replaces any running tween on the target.
    /// </summary>
    public void StartDefaultAppearAnimation(Transform target, Vector3 fromScale, Vector3 toScale, float duration)
    {
        Go.killAllTweensWithTarget(target);
        target.localScale = fromScale;
        Go.to(target, duration, AppearTweenConfig(toScale));
    }
}
