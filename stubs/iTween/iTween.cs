// Stand-in for iTween: scale tweens (ScaleBy, ScaleTo) run by a component on the target over game
// time; easing is linear for every ease type.
using System.Collections;
using UnityEngine;

public static class iTween
{
    public enum EaseType
    {
        linear
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    // Animates localScale from its start value to "to" over "time" seconds.
    public class ScaleTween : MonoBehaviour
    {
        public Vector3 from;
        public Vector3 to;
        public float time = 1f;
        public LoopType loopType;
        public float elapsed;
        public bool finished;

        void Update()
        {
            if (finished)
            {
                return;
            }
            elapsed += Time.deltaTime;
            float t = time > 0f ? elapsed / time : 1f;
            if (loopType == LoopType.loop)
            {
                t %= 1f;
            }
            else if (loopType == LoopType.pingPong)
            {
                t %= 2f;
                t = t > 1f ? 2f - t : t;
            }
            else if (t >= 1f)
            {
                t = 1f;
                finished = true;
                Destroy(this);
            }
            transform.localScale = Vector3.Lerp(from, to, t);
        }
    }

    // args: "x", "y", "z" (factors), "time", "easetype", "looptype"
    public static void ScaleBy(GameObject target, Hashtable args)
    {
        Vector3 s = target.transform.localScale;
        Add(target, args, new Vector3(s.x * Arg(args, "x", 1f), s.y * Arg(args, "y", 1f), s.z * Arg(args, "z", 1f)));
    }

    // args: "x", "y", "z" (the scale; a missing one keeps its value), "time", "easetype", "looptype"
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 s = target.transform.localScale;
        Add(target, args, new Vector3(Arg(args, "x", s.x), Arg(args, "y", s.y), Arg(args, "z", s.z)));
    }

    public static void Stop(GameObject target)
    {
        foreach (ScaleTween tween in target.GetComponents<ScaleTween>())
        {
            tween.finished = true;
            Object.Destroy(tween);
        }
    }

    public static int Count(GameObject target)
    {
        int n = 0;
        foreach (ScaleTween tween in target.GetComponents<ScaleTween>())
        {
            if (!tween.finished)
            {
                n++;
            }
        }
        return n;
    }

    static void Add(GameObject target, Hashtable args, Vector3 to)
    {
        ScaleTween tween = target.AddComponent<ScaleTween>();
        tween.from = target.transform.localScale;
        tween.to = to;
        tween.time = Arg(args, "time", 1f);
        tween.loopType = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
    }

    static float Arg(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : fallback;
    }
}
