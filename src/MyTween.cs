/*
 * Static helpers that start NGUI position, rotation, scale and alpha tweens on an object from its
 * current value to a target. Each short overload plays once with no delay. Each long overload also
 * sets style and delay. All return the tween so callers can adjust it further.
 */
using UnityEngine;

public class MyTween : MonoBehaviour {

    public static TweenPosition PositionPlay(GameObject go, float duration, Vector3 pos, UITweener.Method method)
    {
        return PositionPlay(go, duration, pos, method, UITweener.Style.Once, 0f);
    }

    public static TweenPosition PositionPlay(GameObject go, float duration, Vector3 pos, UITweener.Method method, UITweener.Style style, float delay)
    {
        TweenPosition tp = UITweener.Begin<TweenPosition>(go, duration);
        // Starting from the current value lets a new tween continue smoothly from wherever an
        // earlier one left the object.
        tp.from = tp.value;
        tp.to = pos;
        // A zero or negative duration jumps straight to the end value and disables the tween
        // instead of animating.
        if (duration <= 0f)
        {
            tp.Sample(1f, true);
            tp.enabled = false;
        }
        tp.method = method;
        tp.style = style;
        tp.delay = delay;
        // With ignoreTimeScale off, the tween slows or pauses together with Time.timeScale.
        tp.ignoreTimeScale = false;
        return tp;
    }

    public static TweenRotation RotationPlay(GameObject go, float duration, Quaternion rot, UITweener.Method method)
    {
        return RotationPlay(go, duration, rot, method, UITweener.Style.Once, 0f);
    }
    public static TweenRotation RotationPlay(GameObject go, float duration, Quaternion rot, UITweener.Method method, UITweener.Style style, float delay)
    {
        TweenRotation TR = UITweener.Begin<TweenRotation>(go, duration);
        // Rotation is stored as Euler angles, which Unity reports in 0–360. A target like -359 is
        // therefore stored as 1, and callers shape the sweep by presetting the current angle.
        TR.from = TR.value.eulerAngles;
        TR.to = rot.eulerAngles;
        if (duration <= 0f)
        {
            TR.Sample(1f, true);
            TR.enabled = false;
        }
        TR.method = method;
        TR.style = style;
        TR.delay = delay;
        TR.ignoreTimeScale = false;
        return TR;
    }

    public static TweenScale ScalePlay(GameObject go, float duration, Vector3 scale, UITweener.Method method)
    {
        return ScalePlay(go, duration, scale, method, UITweener.Style.Once, 0f);
    }
    public static TweenScale ScalePlay(GameObject go, float duration, Vector3 scale, UITweener.Method method, UITweener.Style style, float delay)
    {
        TweenScale TS = UITweener.Begin<TweenScale>(go, duration);
        TS.from = TS.value;
        TS.to = scale;
        if (duration <= 0f)
        {
            TS.Sample(1f, true);
            TS.enabled = false;
        }
        TS.method = method;
        TS.style = style;
        TS.delay = delay;
        TS.ignoreTimeScale = false;
        return TS;
    }

    public static TweenAlpha AlphaPlay(GameObject go, float duration, float alpha, UITweener.Method method)
    {
        return AlphaPlay(go, duration, alpha, method, UITweener.Style.Once, 0f);
    }
    public static TweenAlpha AlphaPlay(GameObject go, float duration, float alpha, UITweener.Method method, UITweener.Style style, float delay)
    {
        TweenAlpha TA = UITweener.Begin<TweenAlpha>(go, duration);
        // The alpha tween follows the same rules as the other helpers: it starts from the current
        // value, a non-positive duration applies the end value at once, and it honors time scale.
        TA.from = TA.value;
        TA.to = alpha;
        if (duration <= 0f)
        {
            TA.Sample(1f, true);
            TA.enabled = false;
        }
        TA.method = method;
        TA.style = style;
        TA.delay = delay;
        TA.ignoreTimeScale = false;
        return TA;
    }

}
