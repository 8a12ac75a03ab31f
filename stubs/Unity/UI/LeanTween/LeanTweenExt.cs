// Stand-in for LeanTween's extension methods on Transform.
using UnityEngine;

public static class LeanTweenExt
{
    public static LTDescr LeanRotateZ(this Transform transform, float to, float time)
    {
        return LeanTween.rotateZ(transform.gameObject, to, time);
    }
}
