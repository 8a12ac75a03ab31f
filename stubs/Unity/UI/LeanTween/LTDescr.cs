// Stand-in for LeanTween's LTDescr: one tween from the value at its first frame to a target, with an ease and an on-complete.
using System;
using UnityEngine;

public class LTDescr
{
    private enum Ease
    {
        Linear,
        Shake
    }

    private readonly UnityEngine.Object _target;
    private readonly float _time;
    private readonly Func<Vector3> _get;
    private readonly Action<Vector3> _set;
    private readonly Vector3 _to;
    private Vector3 _from;
    private bool _started;
    private float _elapsed;
    private Ease _ease = Ease.Linear;
    private Action _onComplete;

    internal LTDescr(UnityEngine.Object target, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        _target = target;
        _time = time;
        _get = get;
        _set = set;
        _to = to;
    }

    public LTDescr setEaseSpring()
    {
        return this;
    }

    public LTDescr setEaseInOutBounce()
    {
        return this;
    }

    public LTDescr setEaseShake()
    {
        _ease = Ease.Shake;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    /// <summary>Advances the tween; true when it has finished (or its target is gone).</summary>
    internal bool Step(float deltaTime)
    {
        if (_target == null)
        {
            return true;
        }
        if (!_started)
        {
            _from = _get();
            _started = true;
        }
        _elapsed += deltaTime;
        float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
        float k = _ease == Ease.Shake ? Mathf.Sin(t * Mathf.PI * 4f) * (1f - t) : t;
        _set(_from + (_to - _from) * k);
        return t >= 1f;
    }

    internal void Complete()
    {
        if (_target != null)
        {
            _onComplete?.Invoke();
        }
    }
}
