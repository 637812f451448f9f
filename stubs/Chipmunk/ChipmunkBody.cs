// Stand-in for the Chipmunk physics binding: a rigid body, in the space while enabled and active;
// a dynamic body moves its transform after each step, a kinematic one (or mass 0) is moved by code.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChipmunkBody : MonoBehaviour
{
    [SerializeField] float _mass = 1;
    [SerializeField] bool _isKinematic;
    public float velocityLimit = float.PositiveInfinity;

    IntPtr _handle;
    bool dead;
    internal bool on;
    internal ChipmunkSpace space;
    internal readonly List<ChipmunkShape> shapes = new List<ChipmunkShape>();
    readonly List<IntPtr> rawShapes = new List<IntPtr>();
    Vector2 lastPos;
    float lastAngle;

    public float mass
    {
        get { return _mass; }
        set { _mass = value; ApplyMass(); }
    }

    public bool isKinematic
    {
        get { return _isKinematic; }
        set { _isKinematic = value; ApplyMass(); }
    }

    bool dynamic { get { return !_isKinematic && _mass > 0; } }

    public IntPtr handle
    {
        get
        {
            if (_handle == IntPtr.Zero && !dead)
            {
                _handle = ChipmunkNative.cpBodyNew(1, 1);
                lastPos = transform.position;
                lastAngle = transform.eulerAngles.z;
                ChipmunkNative.cpBodySetPosition(_handle, lastPos);
                ChipmunkNative.cpBodySetAngle(_handle, lastAngle * Mathf.Deg2Rad);
                ApplyMass();
            }
            return _handle;
        }
    }

    public Vector2 velocity
    {
        get { return ChipmunkNative.cpBodyGetVelocity(handle); }
        set { ChipmunkNative.cpBodySetVelocity(handle, value); }
    }

    public bool isSleeping { get { return ChipmunkNative.cpBodyIsSleeping(handle) != 0; } }

    public void Activate()
    {
        ChipmunkNative.cpBodyActivate(handle);
    }

    // The body on this object or the nearest ancestor, else null (the space's static body).
    internal static ChipmunkBody Above(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            ChipmunkBody body = t.GetComponent<ChipmunkBody>();
            if (body != null)
                return body;
        }
        return null;
    }

    internal void ApplyMass()
    {
        if (_handle == IntPtr.Zero)
            return;
        if (!dynamic)
        {
            ChipmunkNative.cpBodySetType(_handle, 1);
            return;
        }
        float r = 0;
        foreach (ChipmunkShape shape in shapes)
            r = Mathf.Max(r, shape.extent);
        ChipmunkNative.cpBodySetType(_handle, 0);
        ChipmunkNative.cpBodySetMass(_handle, _mass);
        ChipmunkNative.cpBodySetMoment(_handle, ChipmunkNative.cpMomentForCircle(_mass, 0, r > 0 ? r : 0.5f, new Vector2(0, 0)));
    }

    void Awake()
    {
        IntPtr created = handle;
    }

    void OnEnable()
    {
        on = true;
        ChipmunkSpace s = Chipmunk.manager._space;
        s.Do(() => Sync(s));
    }

    void OnDisable()
    {
        on = false;
        ChipmunkSpace s = space;
        if (s != null)
            s.Do(() => Sync(s));
    }

    void OnDestroy()
    {
        on = false;
        dead = true;
        if (space != null && space.alive)
            space.Do(Release);
        else
            Release();
    }

    void Sync(ChipmunkSpace s)
    {
        if (dead)
            return;
        if (on && space == null)
        {
            ChipmunkNative.cpSpaceAddBody(s._handle, handle);
            space = s;
            s.bodies.Add(this);
            foreach (IntPtr shape in rawShapes)
                ChipmunkNative.cpSpaceAddShape(s._handle, shape);
            rawShapes.Clear();
            foreach (ChipmunkShape shape in shapes)
                s.pending.Add(shape);
        }
        else if (!on && space == s)
        {
            Leave(true);
        }
    }

    // Takes the body, its shapes (and, when it goes for good, its joints) out of the space.
    void Leave(bool keep)
    {
        IntPtr s = space._handle;
        foreach (IntPtr p in ChipmunkNative.Each(_handle, false))
        {
            ChipmunkShape shape = ChipmunkShape.Find(p);
            if ((object)shape != null)
            {
                shape.Detach();
            }
            else
            {
                ChipmunkNative.cpSpaceRemoveShape(s, p);
                if (keep)
                    rawShapes.Add(p);
            }
        }
        if (!keep)
        {
            foreach (IntPtr c in ChipmunkNative.Each(_handle, true))
            {
                if (ChipmunkNative.cpSpaceContainsConstraint(s, c) != 0)
                    ChipmunkNative.cpSpaceRemoveConstraint(s, c);
            }
        }
        ChipmunkNative.cpSpaceRemoveBody(s, _handle);
        space.bodies.Remove(this);
        space = null;
    }

    void Release()
    {
        if (_handle == IntPtr.Zero)
            return;
        if (space != null && space.alive)
            Leave(false);
        ChipmunkNative.cpBodyFree(_handle);
        _handle = IntPtr.Zero;
    }

    // Before a step: an awake dynamic body whose transform was moved by code jumps there.
    internal void FollowTransform()
    {
        if (!dynamic || _handle == IntPtr.Zero || ChipmunkNative.cpBodyIsSleeping(_handle) != 0)
            return;
        Vector2 p = transform.position;
        float a = transform.eulerAngles.z;
        if ((p - lastPos).sqrMagnitude > 1e-8f || Math.Abs(Math.IEEERemainder(a - lastAngle, 360)) > 0.01)
        {
            ChipmunkNative.cpBodySetPosition(_handle, p);
            ChipmunkNative.cpBodySetAngle(_handle, a * Mathf.Deg2Rad);
            lastPos = p;
            lastAngle = a;
        }
    }

    // After a step: the speed limit, then the transform follows the body (x, y and z rotation).
    internal void AfterStep()
    {
        if (!dynamic || ChipmunkNative.cpBodyIsSleeping(_handle) != 0)
            return;
        Vector2 v = ChipmunkNative.cpBodyGetVelocity(_handle);
        if (v.magnitude > velocityLimit)
            ChipmunkNative.cpBodySetVelocity(_handle, v.normalized * velocityLimit);
        Vector2 p = ChipmunkNative.cpBodyGetPosition(_handle);
        float a = (float)ChipmunkNative.cpBodyGetAngle(_handle) * Mathf.Rad2Deg;
        if (p.x != lastPos.x || p.y != lastPos.y)
        {
            transform.position = new Vector3(p.x, p.y, transform.position.z);
            lastPos = p;
        }
        if (a != lastAngle)
        {
            Vector3 e = transform.eulerAngles;
            transform.rotation = Quaternion.Euler(e.x, e.y, a);
            lastAngle = a;
        }
    }
}
