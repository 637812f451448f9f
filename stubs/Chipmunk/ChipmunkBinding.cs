// Stand-in for the Chipmunk physics binding: the Chipmunk 6 calls the game makes, forwarded to
// Chipmunk 7 (Debian's libchipmunk.so.7), plus the native imports the other stand-in types use.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Adds, removals and frees of shapes in a registered space go through ChipmunkSpace.Do: they run
/// at once when unlocked, after the step otherwise, and re-check the space when they finally run.
/// Reindexing is skipped while locked. Other calls forward straight to ChipmunkNative, whose Vect
/// carries doubles and narrows back to float for Vector2. InternString numbers distinct strings 1,
/// 2, 3 in first-seen order.
/// </summary>
public static class ChipmunkBinding
{
    static readonly Dictionary<string, int> strings = new Dictionary<string, int>();

    // One id per distinct string (collision types and groups); 0 stands for none.
    public static int InternString(string s)
    {
        int id;
        if (string.IsNullOrEmpty(s))
            return 0;
        if (!strings.TryGetValue(s, out id))
            strings[s] = id = strings.Count + 1;
        return id;
    }

    // Adds and removals wait until the step ends when the space is locked.
    public static void cpSpaceAddShape(IntPtr space, IntPtr shape)
    {
        ChipmunkSpace s = ChipmunkSpace.Of(space);
        if (s != null)
            s.Do(() =>
            {
                // Skipped when the shape is already in this space or its body is not, where
                // Chipmunk 7's own cpSpaceAddShape stops on a failed assertion.
                if (ChipmunkNative.cpSpaceContainsShape(space, shape) == 0 && ChipmunkNative.cpBodyGetSpace(ChipmunkNative.cpShapeGetBody(shape)) == space)
                    ChipmunkNative.cpSpaceAddShape(space, shape);
            });
    }

    public static void cpSpaceRemoveShape(IntPtr space, IntPtr shape)
    {
        ChipmunkSpace s = ChipmunkSpace.Of(space);
        if (s != null)
            s.Do(() =>
            {
                // A shape not in the space is left alone; Chipmunk 7's cpSpaceRemoveShape asserts
                // that it was added.
                if (ChipmunkNative.cpSpaceContainsShape(space, shape) != 0)
                    ChipmunkNative.cpSpaceRemoveShape(space, shape);
            });
    }

    // Frees the shape, after its removal when that still waits for the step to end.
    public static void cpShapeFree(IntPtr shape)
    {
        ChipmunkSpace s = ChipmunkSpace.Of(ChipmunkNative.cpShapeGetSpace(shape));
        if (s != null)
            s.Do(() => ChipmunkNative.cpShapeFree(shape));
        else
            ChipmunkNative.cpShapeFree(shape);
    }

    public static void cpSpaceReindexShape(IntPtr space, IntPtr shape)
    {
        ChipmunkSpace s = ChipmunkSpace.Of(space);
        // Chipmunk 7 asserts when a locked space is reindexed; here the call is dropped, not
        // deferred.
        if (s != null && !s.locked && ChipmunkNative.cpSpaceContainsShape(space, shape) != 0)
            ChipmunkNative.cpSpaceReindexShape(space, shape);
    }

    public static IntPtr cpSegmentShapeNew(IntPtr body, Vector2 a, Vector2 b, float radius)
    {
        return ChipmunkNative.cpSegmentShapeNew(body, a, b, radius);
    }

    public static void cpSegmentShapeSetEndpoints(IntPtr shape, Vector2 a, Vector2 b)
    {
        ChipmunkNative.cpSegmentShapeSetEndpoints(shape, a, b);
    }

    public static void cpBodySetPos(IntPtr body, Vector2 pos)
    {
        ChipmunkNative.cpBodySetPosition(body, pos);
    }

    public static void cpBodySetAngle(IntPtr body, float angle)
    {
        ChipmunkNative.cpBodySetAngle(body, angle);
    }

    public static void _cpBodySetVel(IntPtr body, Vector2 velocity)
    {
        ChipmunkNative.cpBodySetVelocity(body, velocity);
    }

    public static Vector2 _cpBodyGetVel(IntPtr body)
    {
        return ChipmunkNative.cpBodyGetVelocity(body);
    }

    public static void _cpBodySetForce(IntPtr body, Vector2 force)
    {
        ChipmunkNative.cpBodySetForce(body, force);
    }

    public static void _cpShapeSetFriction(IntPtr shape, float friction)
    {
        ChipmunkNative.cpShapeSetFriction(shape, friction);
    }

    public static void _cpShapeSetGroup(IntPtr shape, int group)
    {
        ChipmunkNative.Filter f = ChipmunkNative.cpShapeGetFilter(shape);
        // Chipmunk 7 keeps the group inside the shape filter, so the filter is read back and its
        // categories and mask are kept.
        f.group = (nuint)group;
        ChipmunkNative.cpShapeSetFilter(shape, f);
    }
}

internal static class ChipmunkNative
{
    const string L = "libchipmunk.so.7";

    [StructLayout(LayoutKind.Sequential)]
    public struct Vect
    {
        public double x, y;
        public static implicit operator Vect(Vector2 v) { Vect r; r.x = v.x; r.y = v.y; return r; }
        public static implicit operator Vector2(Vect v) { return new Vector2((float)v.x, (float)v.y); }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Filter
    {
        public nuint group;
        public uint categories, mask;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Xform
    {
        public double a, b, c, d, tx, ty;
    }

    public delegate void EachFn(IntPtr body, IntPtr item, IntPtr data);
    static readonly List<IntPtr> found = new List<IntPtr>();
    static readonly EachFn collect = (b, item, d) => found.Add(item);

    // The shapes (in the space) or constraints of a body, as a list safe to change the space with.
    public static IntPtr[] Each(IntPtr body, bool constraints)
    {
        found.Clear();
        if (constraints)
            cpBodyEachConstraint(body, collect, IntPtr.Zero);
        else
            cpBodyEachShape(body, collect, IntPtr.Zero);
        return found.ToArray();
    }

    [DllImport(L)] public static extern IntPtr cpSpaceNew();
    [DllImport(L)] public static extern void cpSpaceFree(IntPtr s);
    [DllImport(L)] public static extern void cpSpaceStep(IntPtr s, double dt);
    [DllImport(L)] public static extern Vect cpSpaceGetGravity(IntPtr s);
    [DllImport(L)] public static extern void cpSpaceSetGravity(IntPtr s, Vect g);
    [DllImport(L)] public static extern void cpSpaceSetSleepTimeThreshold(IntPtr s, double t);
    [DllImport(L)] public static extern void cpSpaceSetCollisionSlop(IntPtr s, double slop);
    [DllImport(L)] public static extern byte cpSpaceIsLocked(IntPtr s);
    [DllImport(L)] public static extern IntPtr cpSpaceGetStaticBody(IntPtr s);
    [DllImport(L)] public static extern IntPtr cpSpaceAddBody(IntPtr s, IntPtr b);
    [DllImport(L)] public static extern void cpSpaceRemoveBody(IntPtr s, IntPtr b);
    [DllImport(L)] public static extern IntPtr cpSpaceAddShape(IntPtr s, IntPtr shape);
    [DllImport(L)] public static extern void cpSpaceRemoveShape(IntPtr s, IntPtr shape);
    [DllImport(L)] public static extern byte cpSpaceContainsShape(IntPtr s, IntPtr shape);
    [DllImport(L)] public static extern void cpSpaceReindexShape(IntPtr s, IntPtr shape);
    [DllImport(L)] public static extern IntPtr cpSpaceAddConstraint(IntPtr s, IntPtr c);
    [DllImport(L)] public static extern void cpSpaceRemoveConstraint(IntPtr s, IntPtr c);
    [DllImport(L)] public static extern byte cpSpaceContainsConstraint(IntPtr s, IntPtr c);
    [DllImport(L)] public static extern IntPtr cpSpaceAddCollisionHandler(IntPtr s, nuint a, nuint b);

    [DllImport(L)] public static extern IntPtr cpBodyNew(double mass, double moment);
    [DllImport(L)] public static extern void cpBodyFree(IntPtr b);
    [DllImport(L)] public static extern void cpBodySetType(IntPtr b, int type);
    [DllImport(L)] public static extern void cpBodySetMass(IntPtr b, double mass);
    [DllImport(L)] public static extern void cpBodySetMoment(IntPtr b, double moment);
    [DllImport(L)] public static extern Vect cpBodyGetPosition(IntPtr b);
    [DllImport(L)] public static extern void cpBodySetPosition(IntPtr b, Vect p);
    [DllImport(L)] public static extern double cpBodyGetAngle(IntPtr b);
    [DllImport(L)] public static extern void cpBodySetAngle(IntPtr b, double a);
    [DllImport(L)] public static extern Vect cpBodyGetVelocity(IntPtr b);
    [DllImport(L)] public static extern void cpBodySetVelocity(IntPtr b, Vect v);
    [DllImport(L)] public static extern void cpBodySetForce(IntPtr b, Vect f);
    [DllImport(L)] public static extern byte cpBodyIsSleeping(IntPtr b);
    [DllImport(L)] public static extern void cpBodyActivate(IntPtr b);
    [DllImport(L)] public static extern IntPtr cpBodyGetSpace(IntPtr b);
    [DllImport(L)] static extern void cpBodyEachShape(IntPtr b, EachFn f, IntPtr data);
    [DllImport(L)] static extern void cpBodyEachConstraint(IntPtr b, EachFn f, IntPtr data);
    [DllImport(L)] public static extern double cpMomentForCircle(double m, double r1, double r2, Vect offset);

    [DllImport(L)] public static extern IntPtr cpCircleShapeNew(IntPtr b, double radius, Vect offset);
    [DllImport(L)] public static extern IntPtr cpSegmentShapeNew(IntPtr b, Vect a, Vect bb, double radius);
    [DllImport(L)] public static extern void cpSegmentShapeSetEndpoints(IntPtr shape, Vect a, Vect b);
    [DllImport(L)] public static extern IntPtr cpPolyShapeNew(IntPtr b, int count, Vect[] verts, Xform t, double radius);
    [DllImport(L)] public static extern void cpShapeFree(IntPtr shape);
    [DllImport(L)] public static extern IntPtr cpShapeGetBody(IntPtr shape);
    [DllImport(L)] public static extern IntPtr cpShapeGetSpace(IntPtr shape);
    [DllImport(L)] public static extern void cpShapeSetFriction(IntPtr shape, double f);
    [DllImport(L)] public static extern void cpShapeSetElasticity(IntPtr shape, double e);
    [DllImport(L)] public static extern void cpShapeSetSensor(IntPtr shape, byte sensor);
    [DllImport(L)] public static extern void cpShapeSetCollisionType(IntPtr shape, nuint type);
    [DllImport(L)] public static extern Filter cpShapeGetFilter(IntPtr shape);
    [DllImport(L)] public static extern void cpShapeSetFilter(IntPtr shape, Filter f);

    [DllImport(L)] public static extern IntPtr cpSimpleMotorNew(IntPtr a, IntPtr b, double rate);
    [DllImport(L)] public static extern void cpSimpleMotorSetRate(IntPtr c, double rate);
    [DllImport(L)] public static extern IntPtr cpPivotJointNew(IntPtr a, IntPtr b, Vect pivot);
    [DllImport(L)] public static extern void cpConstraintSetMaxForce(IntPtr c, double f);
    [DllImport(L)] public static extern void cpConstraintFree(IntPtr c);

    [DllImport(L)] public static extern void cpArbiterGetShapes(IntPtr arb, out IntPtr a, out IntPtr b);
}
