/*
 * Holds a value that can tween between two endpoints over a duration measured from Time.time,
 * using a blend function of from, to and a 0 to 1 progress. While animating, each read of Value
 * recomputes the blend. Setting Value or calling Stop snaps straight to the target. The int and
 * float subclasses supply rounding and Mathf.Lerp as the blend.
 */
using System;
using UnityEngine;

public class AnimatedValue<T>
{
    bool isAnimating;
    T from;
    T to;
    float t0;
    float duration;
    Func<T, T, float,T> func;

    public AnimatedValue(Func<T, T, float, T> func, T from, T to, float duration)
    {
        this.from = from;
        this.to = to;
        this.duration = duration;
        this.func = func;
        t0 = Time.time;

        isAnimating = true;
    }

    public AnimatedValue(Func<T, T, float, T> func, T v)
    {
        this.to = v;
        this.func = func;
        isAnimating = false;
    }

    public bool IsAnimating
    {
        // isAnimating is never cleared when time runs out, so the elapsed-time check is what makes
        // this report false once the tween is done.
        get { return isAnimating && Time.time < t0 + duration; }
    }

    public T Value
    {
        get
        {
            if (!isAnimating) return to;
            // Clamp01 holds progress at 1 after the duration ends, so Value settles on to.
            return func(from, to, Mathf.Clamp01((Time.time - t0)/ duration));
        }
        set
        {
            to = value;
            isAnimating = false;
        }
    }

    public void Animate(T from, T to, float duration)
    {
        this.from = from;
        this.to = to;
        this.duration = duration;
        t0 = Time.time;
        isAnimating = true;
    }

    public void Stop()
    {
        isAnimating = false;
    }
}

public class AnimatedInt : AnimatedValue<int>
{
    public AnimatedInt(int from, int to, float duration) : base(Lerp, from, to, duration){}
    public AnimatedInt(int v) : base(Lerp, v){}

    public static int Lerp(int from, int to, float t)
    {
        // Only the delta is rounded: from 10 to 13 at t = 0.5 gives 10 + RoundToInt(1.5) = 12.
        return from + Mathf.RoundToInt((to - from) * t);
    }
}

public class AnimatedFloat : AnimatedValue<float>
{
    public AnimatedFloat(float from, float to, float duration) : base(Mathf.Lerp, from, to, duration) { }
    public AnimatedFloat(float v) : base(Mathf.Lerp, v) { }
}
