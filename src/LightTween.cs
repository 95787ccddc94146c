/*
 * A small tween engine in the manner of iTween. MoveTo, ScaleTo, RotateTo, ColorTo and ValueTo
 * add one LightTween component to the target, which eases from the current value to the one in
 * the Hash over "time" seconds (default 1) after "delay", in Update with Time.deltaTime.
 * Keys: "position" (world; "islocal" for the local position, "isrect" for the anchoredPosition),
 * "scale" (local), "rotation" (world euler angles), "color" (the target's UI Graphic, "colortype"
 * graphic), "valueFrom"/"valueTo" with "onupdate" (method called with the value each frame),
 * "easetype", "looptype" (pingPong runs back and forth until Stop), "oncomplete" (method called
 * by name on "oncompletetarget", else on the target) and "completeaction" (an Action). Methods are
 * called with SendMessage. A new tween replaces a running one of the same kind on the object;
 * Stop removes all of them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LightTween : MonoBehaviour
{
    public enum EaseType
    {
        linear, easeInSine, easeOutSine, easeInBack, easeOutBack
    }

    public enum LoopType
    {
        none, pingPong
    }

    public enum ColorType
    {
        graphic
    }

    private enum Kind
    {
        Move, Scale, Rotate, Color, Value
    }

    private Kind kind;
    private Hashtable args;
    private float time, delay, elapsed;
    private bool started, backwards;
    private EaseType ease;
    private LoopType loop;
    private float[] from = new float[4], to = new float[4];

    /// <summary>
    /// Pairs the arguments as key, value, key, value; a trailing key with no value is dropped, and
    /// a repeated key keeps its last value.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate);
    }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Color);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value);
    }

    public static void Stop(GameObject target)
    {
        foreach (LightTween tween in target.GetComponents<LightTween>())
        {
            tween.Kill();
        }
    }

    /// <summary>
    /// Only configures the new component; the start values are read later in Begin, when the delay
    /// has passed, so they are the values at that moment.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        LightTween tween = target.AddComponent<LightTween>();
        tween.kind = kind;
        tween.args = args;
        tween.time = Number("time", 1f, args);
        tween.delay = Number("delay", 0f, args);
        tween.ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        tween.loop = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
    }

    /// <summary>
    /// Convert.ToSingle accepts an int or double as well as a float, so "time", 2 works like
    /// "time", 2f.
    /// </summary>
    static float Number(string key, float def, Hashtable args)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : def;
    }

    /// <summary>
    /// A missing key counts as false.
    /// </summary>
    bool Flag(string key)
    {
        return args.ContainsKey(key) && (bool)args[key];
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so disabling first stops this tween's
    /// Update at once and lets Begin skip tweens already killed.
    /// </summary>
    void Kill()
    {
        enabled = false;
        Destroy(this);
    }

    /// <summary>
    /// Update runs after the Launch call, so a tween first moves in the frame after it is made.
    /// </summary>
    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;
        if (!started)
            Begin();
        // When time is zero or less, p is 1 on the first frame, so the target value is set at
        // once.
        float p = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        float q = backwards ? 1f - p : p;
        // The last step applies q without easing, so each leg ends exactly on its end value.
        Apply(p < 1f ? Ease(q) : q);
        if (p < 1f)
            return;
        // For pingPong, resetting elapsed to delay starts the next leg without waiting through the
        // delay again; oncomplete and completeaction still fire at the end of every leg.
        if (loop == LoopType.pingPong)
        {
            backwards = !backwards;
            elapsed = delay;
        }
        else
        {
            Kill();
        }
        if (args.ContainsKey("oncomplete"))
        {
            GameObject target = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
            target.SendMessage((string)args["oncomplete"]);
        }
        // A missing key reads as null in a Hashtable, so this needs no ContainsKey check.
        Action action = args["completeaction"] as Action;
        if (action != null)
            action();
    }

    /// <summary>
    /// Only tweens of the same kind that have already started are replaced; one still in its delay
    /// keeps running and replaces this one when it starts in turn.
    /// </summary>
    void Begin()
    {
        started = true;
        foreach (LightTween other in GetComponents<LightTween>())
        {
            if (other != this && other.kind == kind && other.started && other.enabled)
                other.Kill();
        }
        switch (kind)
        {
            case Kind.Move:
                Set(from, Flag("isrect") ? (Vector3)GetComponent<RectTransform>().anchoredPosition
                    : Flag("islocal") ? transform.localPosition : transform.position);
                Set(to, (Vector3)args["position"]);
                break;
            case Kind.Scale:
                Set(from, transform.localScale);
                Set(to, (Vector3)args["scale"]);
                break;
            case Kind.Rotate:
                Set(from, transform.eulerAngles);
                Set(to, (Vector3)args["rotation"]);
                // Another trace: from 10 to 350 gives ((340 % 360) + 540) % 360 - 180 = -20, so to
                // becomes -10.
                for (int i = 0; i < 3; i++)
                {
                    // the shorter way round: from 330 to 30 goes up by 60
                    to[i] = from[i] + ((to[i] - from[i]) % 360f + 540f) % 360f - 180f;
                }
                break;
            case Kind.Color:
                // Colour is the only kind that fills all four slots; for the other kinds slot 3
                // stays 0 and goes unused.
                Color c = GetComponent<Graphic>().color, d = (Color)args["color"];
                from = new float[] { c.r, c.g, c.b, c.a };
                to = new float[] { d.r, d.g, d.b, d.a };
                break;
            case Kind.Value:
                // Value tweens use slot 0 only, going from 0 to 1 when the keys are absent.
                from[0] = Number("valueFrom", 0f, args);
                to[0] = Number("valueTo", 1f, args);
                break;
        }
    }

    static void Set(float[] values, Vector3 v)
    {
        values[0] = v.x;
        values[1] = v.y;
        values[2] = v.z;
    }

    /// <summary>
    /// Lerps every slot from from to to by e; e can fall below 0 or rise above 1 with the back
    /// eases.
    /// </summary>
    void Apply(float e)
    {
        float[] v = new float[4];
        for (int i = 0; i < 4; i++)
        {
            v[i] = from[i] * (1f - e) + to[i] * e;
        }
        Vector3 v3 = new Vector3(v[0], v[1], v[2]);
        switch (kind)
        {
            case Kind.Move:
                // isrect takes precedence over islocal, as in Begin, so the start and end values
                // are read and written in the same space.
                if (Flag("isrect"))
                    GetComponent<RectTransform>().anchoredPosition = new Vector2(v[0], v[1]);
                else if (Flag("islocal"))
                    transform.localPosition = v3;
                else
                    transform.position = v3;
                break;
            case Kind.Scale:
                transform.localScale = v3;
                break;
            case Kind.Rotate:
                transform.eulerAngles = v3;
                break;
            case Kind.Color:
                GetComponent<Graphic>().color = new Color(v[0], v[1], v[2], v[3]);
                break;
            case Kind.Value:
                if (args.ContainsKey("onupdate"))
                    gameObject.SendMessage((string)args["onupdate"], v[0]);
                break;
        }
    }

    /// <summary>
    /// t runs from 0 to 1, and every case returns 0 at t = 0 and 1 at t = 1.
    /// </summary>
    float Ease(float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case EaseType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            // With s = 1.70158 the curve first goes back; at t = 0.5 it gives 0.25 × (1.35079 −
            // 1.70158) ≈ −0.088.
            case EaseType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack:
                // easeOutBack overshoots past 1 before settling back onto 1 at the end.
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
        }
        return t;
    }
}
