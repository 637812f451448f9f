// Stand-in for the Chipmunk physics binding: the loaded scene's space, owned by a manager object
// that is made on first use and steps the space in FixedUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each native step is wrapped in order: pending shapes are synced and each body's FollowTransform
/// runs, then the stepping flag makes locked true, so any Do during cpSpaceStep is queued, and
/// Flush runs that queue before AfterStep. Free zeroes the handle, after which Do drops changes and
/// Flush stops.
/// </summary>
public static class Chipmunk
{
    static ChipmunkManager current;

    public static ChipmunkManager manager
    {
        get
        {
            if (current == null)
                current = new GameObject("ChipmunkManager").AddComponent<ChipmunkManager>();
            return current;
        }
    }

    public static Vector2 gravity
    {
        get { return ChipmunkNative.cpSpaceGetGravity(manager._space._handle); }
        // Chipmunk 7 wakes every body when gravity is set; the game sets it every frame, so only a change goes on.
        set { if (value != gravity) ChipmunkNative.cpSpaceSetGravity(manager._space._handle, value); }
    }
}

public class ChipmunkManager : MonoBehaviour
{
    ChipmunkSpace space;

    public ChipmunkSpace _space
    {
        get
        {
            if (space == null)
                space = new ChipmunkSpace();
            return space;
        }
    }

    void FixedUpdate()
    {
        _space.Step(Time.fixedDeltaTime);
    }

    void OnDestroy()
    {
        if (space != null)
            space.Free();
    }
}

public class ChipmunkSpace
{
    static readonly Dictionary<IntPtr, ChipmunkSpace> spaces = new Dictionary<IntPtr, ChipmunkSpace>();

    public IntPtr _handle;
    internal readonly List<ChipmunkBody> bodies = new List<ChipmunkBody>();
    internal readonly HashSet<ChipmunkShape> pending = new HashSet<ChipmunkShape>();
    readonly List<Action> deferred = new List<Action>();
    bool stepping, flushing;

    internal ChipmunkSpace()
    {
        _handle = ChipmunkNative.cpSpaceNew();
        ChipmunkNative.cpSpaceSetGravity(_handle, new Vector2(0, -9.8f));
        ChipmunkNative.cpSpaceSetSleepTimeThreshold(_handle, 0.5);
        ChipmunkNative.cpSpaceSetCollisionSlop(_handle, 0.01);
        spaces[_handle] = this;
    }

    internal static ChipmunkSpace Of(IntPtr handle)
    {
        ChipmunkSpace s;
        spaces.TryGetValue(handle, out s);
        return s;
    }

    internal bool alive { get { return _handle != IntPtr.Zero; } }
    internal bool locked { get { return stepping || ChipmunkNative.cpSpaceIsLocked(_handle) != 0; } }
    internal IntPtr staticBody { get { return ChipmunkNative.cpSpaceGetStaticBody(_handle); } }

    // Runs the change now, or once the step (or Chipmunk's own lock) is over.
    internal void Do(Action change)
    {
        if (!alive)
            return;
        deferred.Add(change);
        if (!locked)
            Flush();
    }

    void Flush()
    {
        if (flushing)
            return;
        flushing = true;
        for (int i = 0; i < deferred.Count && alive; i++)
        {
            try
            {
                deferred[i]();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        deferred.Clear();
        flushing = false;
    }

    internal void Step(float dt)
    {
        ChipmunkShape[] changed = new ChipmunkShape[pending.Count];
        pending.CopyTo(changed);
        pending.Clear();
        foreach (ChipmunkShape shape in changed)
            shape.Sync(this);
        foreach (ChipmunkBody body in bodies)
            body.FollowTransform();
        stepping = true;
        try
        {
            ChipmunkNative.cpSpaceStep(_handle, dt);
        }
        finally
        {
            stepping = false;
        }
        Flush();
        foreach (ChipmunkBody body in bodies)
            body.AfterStep();
    }

    internal void Free()
    {
        spaces.Remove(_handle);
        ChipmunkNative.cpSpaceFree(_handle);
        _handle = IntPtr.Zero;
        bodies.Clear();
        pending.Clear();
        deferred.Clear();
    }
}
