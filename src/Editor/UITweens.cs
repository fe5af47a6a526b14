/*
 * Concrete tweens that rotate or scale the RectTransform cached by Tween. Init and UpdateMe write
 * the same way, so a play starts exactly on its first value.
 */
using UnityEngine;

public class UITweenRotation : Tween
{
    protected override Vector3 Current()
    {
        return rt.localRotation.eulerAngles;
    }

    protected override void UpdateMe(Vector3 v)
    {
        rt.localRotation = Quaternion.Euler(v);
    }

    protected override void Init(Vector3 v)
    {
        rt.localRotation = Quaternion.Euler(v);
    }
}

public class UITweenScale : Tween
{
    protected override Vector3 Current()
    {
        return rt.localScale;
    }

    protected override void UpdateMe(Vector3 v)
    {
        rt.localScale = v;
    }

    protected override void Init(Vector3 v)
    {
        rt.localScale = v;
    }
}
