// Stand-in for LeanTween (tweening package): tweens advance each frame on the player loop and then complete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> s_tweens = new List<LTDescr>();
    private static LeanTween s_runner;

    public static int tweensRunning => s_tweens.Count;

    /// <summary>
    /// maxSimultaneousTweens is ignored and no limit applies, whereas the real init sizes
    /// LeanTween's fixed tween pool, which caps how many tweens can run at once.
    /// </summary>
    public static void init(int maxSimultaneousTweens)
    {
        EnsureRunner();
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(new LTDescr(rectTrans, time,
            () => rectTrans.anchoredPosition,
            v => rectTrans.anchoredPosition = v,
            to));
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        var graphic = rectTrans.GetComponent<Graphic>();
        return Add(new LTDescr(rectTrans, time,
            () => new Vector3(graphic != null ? graphic.color.a : 1f, 0f, 0f),
            v =>
            {
                if (graphic != null)
                {
                    var c = graphic.color;
                    c.a = v.x;
                    graphic.color = c;
                }
            },
            new Vector3(to, 0f, 0f)));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Add(new LTDescr(gameObject, time, () => t.localScale, v => t.localScale = v, to));
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Add(new LTDescr(gameObject, time,
            () => new Vector3(t.localEulerAngles.z, 0f, 0f),
            v =>
            {
                var e = t.localEulerAngles;
                e.z = v.x;
                t.localEulerAngles = e;
            },
            new Vector3(to, 0f, 0f)));
    }

    private static LTDescr Add(LTDescr tween)
    {
        EnsureRunner();
        s_tweens.Add(tween);
        return tween;
    }

    private static void EnsureRunner()
    {
        if (s_runner != null)
        {
            return;
        }
        var go = new GameObject("~LeanTween");
        DontDestroyOnLoad(go);
        s_runner = go.AddComponent<LeanTween>();
    }

    private void Update()
    {
        if (s_runner != this)
        {
            return;
        }
        foreach (var tween in s_tweens.ToArray())
        {
            if (tween.Step(Time.deltaTime))
            {
                s_tweens.Remove(tween);
                tween.Complete();
            }
        }
    }
}
