// Stand-in for iTween (the tweening library): a small working replacement. The static calls add an iTween component to
// the target, which moves/scales/rotates/shakes it in Update() over "time" (after "delay") with the "easetype" curve and
// then sends "oncomplete" to "oncompletetarget" (default: the target) with "oncompleteparams", as SendMessage would.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these twelve of iTween's ease types exist here; linear and spring are among those left
    /// out.
    /// </summary>
    public enum EaseType { easeInSine, easeOutSine, easeInExpo, easeOutExpo, easeOutCubic, easeInOutCubic, easeInOutQuad, easeOutQuart, easeInBack, easeOutBack, easeInOutBack, easeInOutCirc }
    /// <summary>
    /// Only none exists here, and looptype is never read, so a tween runs once where iTween could
    /// loop or ping-pong.
    /// </summary>
    public enum LoopType { none }

    private string _type, _method;
    private Hashtable _args;
    private float _time, _delay, _elapsed;
    private bool _local, _started, _done;
    private EaseType _ease;
    private Vector3 _from, _to;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void Init(GameObject target) { } // warms iTween up in Unity; nothing to warm here
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, "move", "from"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        Hashtable clean = new Hashtable(); // iTween's keys are case-insensitive ("easeType" == "easetype")
        foreach (DictionaryEntry e in args) clean[((string)e.Key).ToLowerInvariant()] = e.Value;
        iTween t = target.AddComponent<iTween>();
        t._type = type; t._method = method; t._args = clean;
        // Here speed, looptype, ignoretimescale and the onstart and onupdate callbacks are not
        // read; only time, delay, easetype, islocal and the target and completion keys count.
        t._time = clean.Contains("time") ? Convert.ToSingle(clean["time"]) : 1f;
        t._delay = clean.Contains("delay") ? Convert.ToSingle(clean["delay"]) : 0f;
        // Here easetype must be an EaseType value, where iTween also takes the ease type's name as
        // a string.
        t._ease = clean.Contains("easetype") ? (EaseType)clean["easetype"] : EaseType.easeOutExpo;
        t._local = clean.Contains("islocal") && (bool)clean["islocal"];
        if (method == "from") t.Begin();
    }

    private void Dispose()
    {
        _done = true;
        Destroy(this);
    }

    private Vector3 Current
    {
        get
        {
            if (_type == "scale") return transform.localScale;
            if (_type == "rotate") return _local ? transform.localEulerAngles : transform.eulerAngles;
            return _local ? transform.localPosition : transform.position;
        }
        set
        {
            if (_type == "scale") transform.localScale = value;
            else if (_type == "rotate") { if (_local) transform.localEulerAngles = value; else transform.eulerAngles = value; }
            else if (_local) transform.localPosition = value;
            else transform.position = value;
        }
    }

    private Vector3 Target(Vector3 v)
    {
        string key = _type == "move" ? "position" : _type == "scale" ? "scale" : "rotation";
        if (_args.Contains(key)) v = (Vector3)_args[key];
        if (_args.Contains("x")) v.x = Convert.ToSingle(_args["x"]);
        if (_args.Contains("y")) v.y = Convert.ToSingle(_args["y"]);
        if (_args.Contains("z")) v.z = Convert.ToSingle(_args["z"]);
        return v;
    }

    private void Begin()
    {
        if (_started) return;
        _started = true;
        foreach (iTween t in GetComponents<iTween>()) // a newer tween of the same kind replaces a running one
            if (t != this && !t._done && t._type == _type && t._method == _method) t.Dispose();
        _from = Current;
        if (_type == "shake") { _to = Target(Vector3.zero); return; }
        _to = Target(_from);
        if (_method == "from") { Vector3 f = _to; _to = _from; _from = f; Current = _from; }
    }

    void Update()
    {
        if (_done) return;
        _elapsed += Time.deltaTime;
        if (_elapsed < _delay) return;
        Begin();
        float p = _time > 0f ? Math.Min(1f, (_elapsed - _delay) / _time) : 1f;
        if (_type == "shake")
        {
            float k = 1f - p;
            Current = _from + new Vector3(UnityEngine.Random.Range(-_to.x * k, _to.x * k), UnityEngine.Random.Range(-_to.y * k, _to.y * k), UnityEngine.Random.Range(-_to.z * k, _to.z * k));
        }
        else if (p >= 1f) Current = _to;
        else
        {
            float e = Ease(_ease, p);
            Current = _type == "rotate"
                ? new Vector3(Clerp(_from.x, _to.x, e), Clerp(_from.y, _to.y, e), Clerp(_from.z, _to.z, e))
                : _from + (_to - _from) * e;
        }
        if (p < 1f) return;
        Dispose();
        GameObject target = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
        if (_args.Contains("oncomplete") && target != null) target.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"]);
    }

    private static float Clerp(float a, float b, float t) // the shortest way round, as iTween turns
    {
        float d = ((b - a) % 360f + 540f) % 360f - 180f;
        return a + d * t;
    }

    private static float Ease(EaseType ease, float t)
    {
        const float s = 1.70158f;
        float v = t * 2f;
        switch (ease)
        {
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (t - 1));
            case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
            case EaseType.easeInOutCubic: if (v < 1f) return 0.5f * v * v * v; v -= 2f; return 0.5f * (v * v * v + 2f);
            case EaseType.easeInOutQuad: if (v < 1f) return 0.5f * v * v; v -= 1f; return -0.5f * (v * (v - 2f) - 1f);
            case EaseType.easeOutQuart: t -= 1f; return 1f - t * t * t * t;
            case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            case EaseType.easeInOutBack:
                const float s2 = s * 1.525f;
                if (v < 1f) return 0.5f * (v * v * ((s2 + 1f) * v - s2));
                v -= 2f; return 0.5f * (v * v * ((s2 + 1f) * v + s2) + 2f);
            default: // easeInOutCirc
                if (v < 1f) return -0.5f * ((float)Math.Sqrt(1f - v * v) - 1f);
                v -= 2f; return 0.5f * ((float)Math.Sqrt(1f - v * v) + 1f);
        }
    }
}
