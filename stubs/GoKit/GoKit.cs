// Stand-in for the GoKit tween library: Go.to/addTween, GoTweenConfig builders, GoTween and the enums the scripts use.
// A hidden driver (a coroutine on a host kept across scene loads) advances every live tween each frame by
// Time.deltaTime (Time.unscaledDeltaTime for TimeScaleIndependentUpdate), eases and writes the tweened
// properties, honours iterations and loop type, sets the state and fires the completion handler.
// Start values are read when a tween first advances; a tween whose target object was destroyed is dropped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only some of GoKit's ease types exist in this stub. The real enum also has ease-in and ease-out
/// variants such as SineIn, QuadIn and QuadOut, and further families such as Back and Elastic.
/// </summary>
public enum GoEaseType { Linear, SineOut, SineInOut, QuadInOut, QuartInOut, QuintInOut, ExpoIn, ExpoOut, ExpoInOut, BounceOut, BounceInOut }
public enum GoLoopType { RestartFromBeginning, PingPong }
public enum GoTweenState { Running, Paused, Complete, Destroyed }
/// <summary>
/// This stub advances tweens only per frame, scaled or unscaled. The real GoKit enum also offers
/// LateUpdate and FixedUpdate timing.
/// </summary>
public enum GoUpdateType { Update, TimeScaleIndependentUpdate }

public static class Go
{
    static readonly List<AbstractGoTween> s_tweens = new List<AbstractGoTween>();
    static GoDriver s_driver;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static void addTween(AbstractGoTween tween)
    {
        if (!s_tweens.Contains(tween)) s_tweens.Add(tween);
        if (s_driver == null)
        {
            var host = new GameObject("GoKit") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(host);
            s_driver = host.AddComponent<GoDriver>();
            s_driver.StartCoroutine(Drive());
        }
    }

    internal static void remove(AbstractGoTween tween) => s_tweens.Remove(tween);

    static IEnumerator Drive()
    {
        while (true)
        {
            yield return null;
            foreach (var tween in s_tweens.ToArray())
            {
                if (!s_tweens.Contains(tween)) continue;
                try
                {
                    if (tween.advance(tween.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime))
                        s_tweens.Remove(tween);
                }
                catch (Exception e) { Debug.LogException(e); s_tweens.Remove(tween); }
            }
        }
    }

    internal static float ease(GoEaseType type, float t)
    {
        const float halfPi = (float)(Math.PI / 2);
        switch (type)
        {
            case GoEaseType.SineOut: return (float)Math.Sin(t * halfPi);
            case GoEaseType.SineInOut: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
            case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case GoEaseType.QuartInOut: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (float)Math.Pow(1f - t, 4);
            case GoEaseType.QuintInOut: return t < 0.5f ? 16f * (float)Math.Pow(t, 5) : 1f - 16f * (float)Math.Pow(1f - t, 5);
            case GoEaseType.ExpoIn: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
            case GoEaseType.ExpoOut: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case GoEaseType.ExpoInOut:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
            case GoEaseType.BounceOut: return bounceOut(t);
            case GoEaseType.BounceInOut: return t < 0.5f ? 0.5f * (1f - bounceOut(1f - 2f * t)) : 0.5f * bounceOut(2f * t - 1f) + 0.5f;
            default: return t;
        }
    }

    static float bounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
    }

    sealed class GoDriver : MonoBehaviour { }
}

/// <summary>What a tween will do: its properties (each binds to the target when the tween starts) and its settings.</summary>
public class GoTweenConfig
{
    internal readonly List<Func<object, Action<float>>> properties = new List<Func<object, Action<float>>>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal int iterations = 1;
    internal GoLoopType loopType = GoLoopType.RestartFromBeginning;
    internal GoUpdateType updateType = GoUpdateType.Update;
    internal Action<AbstractGoTween> onCompleteHandler;

    internal GoTweenConfig add(Func<object, Action<float>> property) { properties.Add(property); return this; }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) => add(o =>
    {
        var t = (Transform)o; var from = t.position; var to = isRelative ? from + endValue : endValue;
        return v => t.position = Vector3.LerpUnclamped(from, to, v);
    });

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) => add(o =>
    {
        var t = (Transform)o; var from = t.localScale; var to = isRelative ? from + endValue : endValue;
        return v => t.localScale = Vector3.LerpUnclamped(from, to, v);
    });

    public GoTweenConfig scale(float endValue, bool isRelative = false) => scale(new Vector3(endValue, endValue, endValue), isRelative);

    public GoTweenConfig rotation(Quaternion endValue, bool isRelative = false) => add(o =>
    {
        var t = (Transform)o; var from = t.rotation; var to = isRelative ? from * endValue : endValue;
        return v => t.rotation = Quaternion.SlerpUnclamped(from, to, v);
    });

    public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false) => add(o =>
    {
        var t = (Transform)o; var from = t.localRotation; var to = isRelative ? from * endValue : endValue;
        return v => t.localRotation = Quaternion.SlerpUnclamped(from, to, v);
    });

    /// <summary>Tweens the local euler angles component-wise (so 0 to 270 turns three quarters).</summary>
    public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false) => add(o =>
    {
        var t = (Transform)o; var from = t.localEulerAngles; var to = isRelative ? from + endValue : endValue;
        return v => t.localEulerAngles = Vector3.LerpUnclamped(from, to, v);
    });

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) =>
        member<float>(propertyName, (from, v) => from + ((isRelative ? from + endValue : endValue) - from) * v);

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) => member<Color>(propertyName, (from, v) =>
    {
        var to = isRelative ? from + endValue : endValue;
        return new Color(from.r + (to.r - from.r) * v, from.g + (to.g - from.g) * v, from.b + (to.b - from.b) * v, from.a + (to.a - from.a) * v);
    });

    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) =>
        member<Vector3>(propertyName, (from, v) => Vector3.LerpUnclamped(from, isRelative ? from + endValue : endValue, v));

    /// <summary>A tweened public or private instance property or field of the target, found by name.</summary>
    GoTweenConfig member<T>(string name, Func<T, float, T> lerp) => add(o =>
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        var type = o.GetType();
        var prop = type.GetProperty(name, flags);
        var field = prop == null ? type.GetField(name, flags) : null;
        if ((prop == null || !prop.CanRead || !prop.CanWrite || prop.PropertyType != typeof(T)) && (field == null || field.FieldType != typeof(T)))
            throw new ArgumentException("GoKit: " + type.Name + " has no " + typeof(T).Name + " property or field named " + name);
        var from = (T)(prop != null ? prop.GetValue(o) : field.GetValue(o));
        return v => { var value = lerp(from, v); if (prop != null) prop.SetValue(o, value); else field.SetValue(o, value); };
    });

    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    public GoTweenConfig setIterations(int iterations) { this.iterations = iterations; return this; }
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType) { this.iterations = iterations; this.loopType = loopType; return this; }
    public GoTweenConfig setUpdateType(GoUpdateType updateType) { this.updateType = updateType; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
    public GoTweenConfig clearProperties() { properties.Clear(); return this; }
}

public abstract class AbstractGoTween
{
    public GoTweenState state { get; protected set; } = GoTweenState.Running;
    internal GoUpdateType updateType;
    protected Action<AbstractGoTween> onCompleteHandler;

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) => onCompleteHandler = onComplete;
    public void play() { if (state == GoTweenState.Paused) state = GoTweenState.Running; }
    public void pause() { if (state == GoTweenState.Running) state = GoTweenState.Paused; }
    public void destroy() { state = GoTweenState.Destroyed; Go.remove(this); }

    /// <summary>Advances the tween by deltaTime; true once it is finished (complete or destroyed).</summary>
    internal abstract bool advance(float deltaTime);
}

public class GoTween : AbstractGoTween
{
    readonly object _target;
    readonly float _duration;
    readonly GoEaseType _easeType;
    readonly int _iterations;
    readonly GoLoopType _loopType;
    readonly List<Func<object, Action<float>>> _properties;
    List<Action<float>> _setters;
    float _elapsed;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        _target = target;
        _duration = duration;
        _easeType = config.easeType;
        _iterations = config.iterations;
        _loopType = config.loopType;
        updateType = config.updateType;
        onCompleteHandler = config.onCompleteHandler;
        _properties = new List<Func<object, Action<float>>>(config.properties);
    }

    internal override bool advance(float deltaTime)
    {
        if (state == GoTweenState.Destroyed || state == GoTweenState.Complete) return true;
        if (_target == null || (_target is UnityEngine.Object uo && uo == null)) { state = GoTweenState.Destroyed; return true; }
        if (state != GoTweenState.Running) return false;
        if (_setters == null) { _setters = new List<Action<float>>(); foreach (var p in _properties) _setters.Add(p(_target)); }

        _elapsed += deltaTime;
        bool done = _iterations >= 0 && _elapsed >= _duration * _iterations;
        int iteration; float t;
        if (done) { iteration = Math.Max(0, _iterations - 1); t = 1f; }
        else if (_duration <= 0f) { iteration = 0; t = 1f; }
        else { iteration = (int)(_elapsed / _duration); t = (_elapsed - iteration * _duration) / _duration; }
        if (_loopType == GoLoopType.PingPong && iteration % 2 == 1) t = 1f - t;

        float value = Go.ease(_easeType, t);
        foreach (var set in _setters) set(value);
        if (!done) return false;
        state = GoTweenState.Complete;
        onCompleteHandler?.Invoke(this);
        return true;
    }
}
