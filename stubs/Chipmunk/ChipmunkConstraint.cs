// Stand-in for the Chipmunk physics binding: joints between the body on this object (or above it,
// or bodyA) and bodyB (the space's static body when none), made at Start.
using System;
using UnityEngine;

public abstract class ChipmunkConstraint : MonoBehaviour
{
    public ChipmunkBody bodyA;
    public ChipmunkBody bodyB;

    protected IntPtr _handle;
    ChipmunkSpace space;

    protected abstract IntPtr Create(IntPtr a, IntPtr b);

    void Start()
    {
        ChipmunkSpace s = Chipmunk.manager._space;
        ChipmunkBody a = bodyA != null ? bodyA : ChipmunkBody.Above(transform);
        foreach (ChipmunkBody body in new ChipmunkBody[] { a, bodyB })
        {
            if (body != null)
                body.FollowTransform();
        }
        _handle = Create(a != null ? a.handle : s.staticBody, bodyB != null ? bodyB.handle : s.staticBody);
        space = s;
        IntPtr c = _handle;
        s.Do(() => ChipmunkNative.cpSpaceAddConstraint(s._handle, c));
    }

    void OnDestroy()
    {
        IntPtr c = _handle;
        _handle = IntPtr.Zero;
        if (c == IntPtr.Zero)
            return;
        Action free = () =>
        {
            if (space.alive && ChipmunkNative.cpSpaceContainsConstraint(space._handle, c) != 0)
                ChipmunkNative.cpSpaceRemoveConstraint(space._handle, c);
            ChipmunkNative.cpConstraintFree(c);
        };
        if (space.alive)
            space.Do(free);
        else
            free();
    }
}

// rate in degrees per second: body A turns at that rate relative to body B.
public class ChipmunkSimpleMotor : ChipmunkConstraint
{
    [SerializeField] float _rate;
    public float maxForce = float.PositiveInfinity;

    public float rate
    {
        get { return _rate; }
        set
        {
            _rate = value;
            if (_handle != IntPtr.Zero)
                ChipmunkNative.cpSimpleMotorSetRate(_handle, _rate * Mathf.Deg2Rad);
        }
    }

    protected override IntPtr Create(IntPtr a, IntPtr b)
    {
        IntPtr c = ChipmunkNative.cpSimpleMotorNew(a, b, _rate * Mathf.Deg2Rad);
        ChipmunkNative.cpConstraintSetMaxForce(c, maxForce);
        return c;
    }
}

// pivot is a point of this object's local space (its origin by default), pinned for both bodies.
public class ChipmunkPivotJoint : ChipmunkConstraint
{
    public Vector2 pivot;

    protected override IntPtr Create(IntPtr a, IntPtr b)
    {
        return ChipmunkNative.cpPivotJointNew(a, b, (Vector2)transform.localToWorldMatrix.MultiplyPoint3x4(pivot));
    }
}
