// Stand-in for the Chipmunk physics binding: collision handlers found by name on a subclass
// (ChipmunkBegin_A_B, ChipmunkPreSolve_A_B, ChipmunkPostSolve_A_B, ChipmunkSeparate_A_B for the
// collision types A and B), registered with the space when the subclass wakes.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

public class ChipmunkCollisionManager : MonoBehaviour
{
    delegate byte BeginFn(IntPtr arb, IntPtr space, IntPtr data);
    delegate void EndFn(IntPtr arb, IntPtr space, IntPtr data);

    // Order of the callbacks in cpCollisionHandler, after the two collision types.
    static readonly string[] prefixes = { "ChipmunkBegin_", "ChipmunkPreSolve_", "ChipmunkPostSolve_", "ChipmunkSeparate_" };
    static readonly Delegate[] callbacks =
    {
        new BeginFn((a, s, d) => Call(a, d, 0)),
        new BeginFn((a, s, d) => Call(a, d, 1)),
        new EndFn((a, s, d) => Call(a, d, 2)),
        new EndFn((a, s, d) => Call(a, d, 3)),
    };
    static readonly List<KeyValuePair<ChipmunkCollisionManager, MethodInfo[]>> handlers = new List<KeyValuePair<ChipmunkCollisionManager, MethodInfo[]>>();

    void Awake()
    {
        Dictionary<string, MethodInfo[]> pairs = new Dictionary<string, MethodInfo[]>();
        foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            for (int k = 0; k < prefixes.Length; k++)
            {
                if (!m.Name.StartsWith(prefixes[k]) || m.GetParameters().Length != 1)
                    continue;
                string pair = m.Name.Substring(prefixes[k].Length);
                if (!pairs.ContainsKey(pair))
                    pairs[pair] = new MethodInfo[4];
                pairs[pair][k] = m;
            }
        }
        IntPtr space = Chipmunk.manager._space._handle;
        foreach (KeyValuePair<string, MethodInfo[]> pair in pairs)
        {
            int cut = pair.Key.IndexOf('_');
            if (cut < 1)
                continue;
            nuint a = (nuint)ChipmunkBinding.InternString(pair.Key.Substring(0, cut));
            nuint b = (nuint)ChipmunkBinding.InternString(pair.Key.Substring(cut + 1));
            IntPtr handler = ChipmunkNative.cpSpaceAddCollisionHandler(space, a, b);
            for (int k = 0; k < 4; k++)
            {
                if (pair.Value[k] != null)
                    Marshal.WriteIntPtr(handler, 16 + 8 * k, Marshal.GetFunctionPointerForDelegate(callbacks[k]));
            }
            Marshal.WriteIntPtr(handler, 48, (IntPtr)handlers.Count);
            handlers.Add(new KeyValuePair<ChipmunkCollisionManager, MethodInfo[]>(this, pair.Value));
        }
    }

    static byte Call(IntPtr arb, IntPtr data, int kind)
    {
        KeyValuePair<ChipmunkCollisionManager, MethodInfo[]> handler = handlers[(int)data];
        if (handler.Key == null)
            return 1;
        ChipmunkArbiter arbiter = new ChipmunkArbiter(arb);
        ChipmunkShape a, b;
        arbiter.GetShapes(out a, out b);
        if (kind < 2 && ((a != null && !a.takesPart) || (b != null && !b.takesPart)))
            return 0;
        try
        {
            object result = handler.Value[kind].Invoke(handler.Key, new object[] { arbiter });
            return (byte)(result is bool && !(bool)result ? 0 : 1);
        }
        catch (Exception e)
        {
            Debug.LogError(e.InnerException ?? e);
            return 1;
        }
    }
}

public class ChipmunkArbiter
{
    readonly IntPtr _handle;

    internal ChipmunkArbiter(IntPtr handle)
    {
        _handle = handle;
    }

    // The two shapes in the order of the handler's collision types.
    public void GetShapes(out ChipmunkShape a, out ChipmunkShape b)
    {
        IntPtr pa, pb;
        ChipmunkNative.cpArbiterGetShapes(_handle, out pa, out pb);
        a = ChipmunkShape.Find(pa);
        b = ChipmunkShape.Find(pb);
    }
}
