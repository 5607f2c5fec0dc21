// Stand-in for the GoKit tween library: tweens (base, single-target tween and chain).
using System;
using System.Collections.Generic;

public abstract class AbstractGoTween
{
    public GoTweenState state { get; protected set; } = GoTweenState.Paused;
    public float duration { get; protected set; }
    public int iterations { get; protected set; } = 1;
    public GoLoopType loopType { get; protected set; }
    public GoUpdateType updateType { get; protected set; } = Go.defaultUpdateType;
    public float totalElapsedTime { get; protected set; }
    protected Action<AbstractGoTween> onUpdateHandler;
    protected Action<AbstractGoTween> onCompleteHandler;

    public float totalDuration
    {
        get { return iterations < 0 ? float.PositiveInfinity : duration * iterations; }
    }

    public void setOnUpdateHandler(Action<AbstractGoTween> handler)
    {
        onUpdateHandler = handler;
    }

    public void play()
    {
        if (state == GoTweenState.Destroyed)
        {
            return;
        }
        state = GoTweenState.Running;
        Go.addTween(this);
    }

    public void rewind()
    {
        goTo(0);
    }

    /// <summary>
    /// skipDelay is ignored here and the tween replays from time 0 at once, because this stub has
    /// no delays. GoKit replays a configured delay when skipDelay is false.
    /// </summary>
    public void restart(bool skipDelay = true)
    {
        rewind();
        play();
    }

    public void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.removeTween(this);
    }

    // Sets the pose at a time; ping-pong iterations run backwards.
    public void goTo(float time)
    {
        time = Math.Max(0, Math.Min(time, totalDuration));
        totalElapsedTime = time;
        float local = 0;
        if (duration > 0)
        {
            int iteration = (int)(time / duration);
            if (time >= totalDuration)
            {
                iteration = iterations - 1;
            }
            local = time - iteration * duration;
            if (loopType == GoLoopType.PingPong && iteration % 2 == 1)
            {
                local = duration - local;
            }
        }
        setLocalTime(local);
    }

    protected abstract void setLocalTime(float time);

    // Advances by deltaTime; returns true when the tween has just completed.
    internal bool update(float deltaTime)
    {
        goTo(totalElapsedTime + deltaTime);
        if (onUpdateHandler != null)
        {
            onUpdateHandler(this);
        }
        if (state == GoTweenState.Running && totalElapsedTime >= totalDuration)
        {
            state = GoTweenState.Complete;
            if (onCompleteHandler != null)
            {
                onCompleteHandler(this);
            }
            return true;
        }
        return false;
    }
}

public class GoTween : AbstractGoTween
{
    public object target { get; private set; }
    public GoEaseType easeType { get; private set; }
    private readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
    private readonly bool isFrom;
    private bool initialized;

    public GoTween(object target, float duration, GoTweenConfig config) : this(target, duration, config, false)
    {
    }

    internal GoTween(object target, float duration, GoTweenConfig config, bool isFrom)
    {
        this.target = target;
        this.duration = duration;
        this.isFrom = isFrom;
        iterations = config.iterations;
        loopType = config.loopType;
        easeType = config.easeType;
        updateType = config.propertyUpdateType;
        onCompleteHandler = config.onCompleteHandler;
        foreach (GoTweenProperty p in config.properties)
        {
            properties.Add(p.copy());
        }
        if (isFrom)
        {
            init();
        }
    }

    // Start values are read when the tween first runs (from-tweens read their end value at creation).
    private void init()
    {
        initialized = true;
        foreach (GoTweenProperty p in properties)
        {
            p.init(target, isFrom);
        }
    }

    protected override void setLocalTime(float time)
    {
        if (!initialized)
        {
            init();
        }
        float eased = GoTweenConfig.ease(easeType, duration > 0 ? time / duration : 1);
        foreach (GoTweenProperty p in properties)
        {
            p.apply(target, eased);
        }
    }
}

// Plays its appended tweens one after another on the chain's own update type.
public class GoTweenChain : AbstractGoTween
{
    private readonly List<AbstractGoTween> items = new List<AbstractGoTween>();
    private readonly List<float> starts = new List<float>();

    public GoTweenChain append(AbstractGoTween tween)
    {
        Go.removeTween(tween);
        starts.Add(duration);
        items.Add(tween);
        duration += tween.totalDuration;
        return this;
    }

    protected override void setLocalTime(float time)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (starts[i] <= time)
            {
                items[i].goTo(time - starts[i]);
            }
        }
    }
}
