// Stand-in for the Chipmunk physics binding: collision shapes. Each attaches to the ChipmunkBody on
// its object or the nearest ancestor (else the space's static body), its geometry carried through
// the transforms into that body's frame; it is built before the next step and rebuilt on change.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ChipmunkShape : MonoBehaviour
{
    public string collisionType = "";
    public bool isSensor;
    public float friction = 0.5f;
    public float elasticity;
    public string group = "";

    static readonly Dictionary<IntPtr, ChipmunkShape> shapes = new Dictionary<IntPtr, ChipmunkShape>();

    IntPtr _handle;
    bool dirty = true, dead;
    internal bool on;
    internal float extent;
    ChipmunkSpace space;
    ChipmunkBody attached;
    Vector2 origin;
    float cos = 1, sin;

    public IntPtr handle
    {
        get
        {
            if (dirty && !dead)
            {
                ChipmunkSpace s = space ?? Chipmunk.manager._space;
                if (!s.locked)
                    Sync(s);
            }
            return _handle;
        }
    }

    public ChipmunkBody body { get { return attached != null ? attached : ChipmunkBody.Above(transform); } }

    internal static ChipmunkShape Find(IntPtr handle)
    {
        ChipmunkShape shape;
        shapes.TryGetValue(handle, out shape);
        return shape;
    }

    // Whether the shape and its body still take part (a deactivated one is ignored until removed).
    internal bool takesPart
    {
        get { return on && (attached == null || attached.on); }
    }

    protected abstract IntPtr Create(IntPtr body);

    protected void Changed()
    {
        dirty = true;
        if (on)
            Chipmunk.manager._space.pending.Add(this);
    }

    // A point of this object's local space in the body's frame.
    protected Vector2 Local(Vector2 p)
    {
        Vector3 w = transform.localToWorldMatrix.MultiplyPoint3x4(p);
        float x = w.x - origin.x, y = w.y - origin.y;
        return new Vector2(cos * x + sin * y, cos * y - sin * x);
    }

    protected float Scaled(float length)
    {
        Vector2 d = transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0));
        return length * d.magnitude;
    }

    protected IntPtr Poly(IntPtr body, Vector2[] verts, float radius)
    {
        if (verts == null || verts.Length == 0)
            return IntPtr.Zero;
        ChipmunkNative.Vect[] v = new ChipmunkNative.Vect[verts.Length];
        for (int i = 0; i < verts.Length; i++)
        {
            Vector2 p = Local(verts[i]);
            v[i] = p;
            extent = Mathf.Max(extent, p.magnitude);
        }
        ChipmunkNative.Xform identity = new ChipmunkNative.Xform { a = 1, d = 1 };
        return ChipmunkNative.cpPolyShapeNew(body, v.Length, v, identity, Scaled(radius));
    }

    void OnEnable()
    {
        on = true;
        Chipmunk.manager._space.pending.Add(this);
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
            space.Do(Free);
        else
            Free();
    }

    // Builds the shape if needed and puts it in or out of the space.
    internal void Sync(ChipmunkSpace s)
    {
        if (dead || !s.alive)
            return;
        ChipmunkBody b = ChipmunkBody.Above(transform);
        if (dirty || _handle == IntPtr.Zero || b != attached)
            Build(s, b);
        bool want = on && _handle != IntPtr.Zero && (b == null || b.space == s);
        if (want && space == null)
        {
            ChipmunkNative.cpSpaceAddShape(s._handle, _handle);
            space = s;
        }
        else if (!want && space != null)
        {
            Detach();
        }
    }

    internal void Detach()
    {
        if (space != null && space.alive)
            ChipmunkNative.cpSpaceRemoveShape(space._handle, _handle);
        space = null;
    }

    void Free()
    {
        Detach();
        if ((object)attached != null)
            attached.shapes.Remove(this);
        if (_handle == IntPtr.Zero)
            return;
        shapes.Remove(_handle);
        ChipmunkNative.cpShapeFree(_handle);
        _handle = IntPtr.Zero;
    }

    void Build(ChipmunkSpace s, ChipmunkBody b)
    {
        Free();
        attached = b;
        origin = Vector2.zero;
        cos = 1;
        sin = 0;
        if (b != null)
        {
            float a = b.transform.eulerAngles.z * Mathf.Deg2Rad;
            origin = b.transform.position;
            cos = Mathf.Cos(a);
            sin = Mathf.Sin(a);
        }
        extent = 0;
        dirty = false;
        _handle = Create(b != null ? b.handle : s.staticBody);
        if (b != null)
        {
            b.shapes.Add(this);
            b.ApplyMass();
        }
        if (_handle == IntPtr.Zero)
            return;
        shapes[_handle] = this;
        ChipmunkNative.cpShapeSetFriction(_handle, friction);
        ChipmunkNative.cpShapeSetElasticity(_handle, elasticity);
        ChipmunkNative.cpShapeSetSensor(_handle, (byte)(isSensor ? 1 : 0));
        ChipmunkNative.cpShapeSetCollisionType(_handle, (nuint)ChipmunkBinding.InternString(collisionType));
        ChipmunkBinding._cpShapeSetGroup(_handle, ChipmunkBinding.InternString(group));
    }
}

public class ChipmunkCircleShape : ChipmunkShape
{
    [SerializeField] float _radius = 0.5f;
    public Vector2 center;

    public float radius
    {
        get { return _radius; }
        set { _radius = value; Changed(); }
    }

    protected override IntPtr Create(IntPtr body)
    {
        Vector2 c = Local(center);
        float r = Scaled(_radius);
        extent = c.magnitude + r;
        return ChipmunkNative.cpCircleShapeNew(body, r, c);
    }
}

public class ChipmunkBoxShape : ChipmunkShape
{
    [SerializeField] Vector2 _size = new Vector2(1, 1);
    public float radius;

    public Vector2 size
    {
        get { return _size; }
        set { _size = value; Changed(); }
    }

    protected override IntPtr Create(IntPtr body)
    {
        float x = _size.x / 2, y = _size.y / 2;
        return Poly(body, new Vector2[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }, radius);
    }
}

public class ChipmunkSegmentShape : ChipmunkShape
{
    [SerializeField] Vector2 _a = new Vector2(-0.5f, 0), _b = new Vector2(0.5f, 0);
    public float radius;

    public Vector2 a
    {
        get { return _a; }
        set { _a = value; Changed(); }
    }

    public Vector2 b
    {
        get { return _b; }
        set { _b = value; Changed(); }
    }

    protected override IntPtr Create(IntPtr body)
    {
        Vector2 p = Local(_a), q = Local(_b);
        extent = Mathf.Max(p.magnitude, q.magnitude);
        return ChipmunkNative.cpSegmentShapeNew(body, p, q, Scaled(radius));
    }
}

public class ChipmunkPolyShape : ChipmunkShape
{
    [SerializeField] Vector2[] _verts;
    public float radius;

    public Vector2[] verts
    {
        get { return _verts; }
        set { _verts = value; Changed(); }
    }

    protected override IntPtr Create(IntPtr body)
    {
        return Poly(body, _verts, radius);
    }
}
