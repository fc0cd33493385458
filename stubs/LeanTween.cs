// Stand-in for the LeanTween tweening library: tweens advance with the frame clock, call their
// update handler each frame and end exactly on their target value.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LTDescr
{
    internal GameObject owner;
    internal Vector3 from, to;
    internal float time, elapsed;
    internal Action<Vector3> apply;

    public LTDescr setOnUpdate(Action<float> onUpdate) { apply = v => onUpdate(v.x); return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate) { apply = onUpdate; return this; }

    internal bool Advance()
    {
        elapsed += Time.deltaTime;
        float t = time <= 0 ? 1 : Mathf.Clamp(elapsed / time, 0, 1);
        var v = t >= 1 ? to : from + (to - from) * t;
        Engine.Guard(() => apply?.Invoke(v));
        return t >= 1;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject owner, Vector3 from, Vector3 to, float time)
    {
        var d = new LTDescr { owner = owner, from = from, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time) =>
        Add(gameObject, new Vector3(from, 0, 0), new Vector3(to, 0, 0), time);

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time) => Add(gameObject, from, to, time);

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var d = Add(gameObject, gameObject.transform.localPosition, to, time);
        d.apply = v => gameObject.transform.localPosition = v;
        return d;
    }

    public static void cancel(GameObject gameObject) => tweens.RemoveAll(t => t.owner == gameObject);

    internal static void Update()
    {
        foreach (var t in tweens.ToList())
            if (!t.owner || t.Advance()) tweens.Remove(t);
    }

    internal static void Reset() => tweens.Clear();
}
