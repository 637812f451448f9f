// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal string objName = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.objName : objName; }
            set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
        }

        public int GetInstanceID() { return id; }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return !la && !lb || la && lb && ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && !Alive(this); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object o) { if (Alive(o)) EngineHost.doomed.Add(o); }
        public static void DestroyImmediate(Object o)
        {
            if (!Alive(o)) return;
            if (o is GameObject g) EngineHost.Kill(g);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c) EngineHost.Kill(c);
            else o.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (Alive(g)) g.transform.root.gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).Cast<Object>().FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type t)
        {
            var found = new List<Object>();
            foreach (GameObject g in EngineHost.objects)
            {
                if (!g.activeInHierarchy) continue;
                if (t.IsInstanceOfType(g)) found.Add(g);
                foreach (Component c in g.comps)
                    if (!c.destroyed && t.IsInstanceOfType(c)) found.Add(c);
            }
            Array a = Array.CreateInstance(t, found.Count);
            for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
            return (Object[])a;
        }

        public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, position, rotation); }

        internal Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.id = ++nextId;
            o.objName = objName + "(Clone)";
            return o;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool isPrefab, self = true, dying, keep;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            objName = name;
            isPrefab = EngineHost.prefabDepth > 0;
            tr = new Transform();
            Attach(tr);
            if (!isPrefab) EngineHost.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        /// <summary>
        /// Any string is compared as is, so an undefined tag just gives false in this stub, unlike
        /// Unity, which reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { return self && !dying && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            if (self == value || destroyed) return;
            self = value;
            EngineHost.RefreshTree(this);
        }

        void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !isPrefab) EngineHost.behaviours.Add(mb);
        }

        internal Component AddRaw(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            return c;
        }

        public Component AddComponent(Type t)
        {
            Component c = AddRaw(t);
            if (c is MonoBehaviour mb) mb.Refresh();
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string typeName)
        {
            Type t = EngineHost.FindType(typeName);
            if (t == null) { Debug.LogError("AddComponent: no component type named " + typeName); return null; }
            return AddComponent(t);
        }

        public Component GetComponent(Type t)
        {
            foreach (Component c in comps)
                if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string typeName)
        {
            foreach (Component c in comps)
                if (!c.destroyed && c.GetType().Name == typeName) return c;
            return null;
        }
        public Component[] GetComponents(Type t) { return comps.Where(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(tr, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool inactive, List<T> list)
        {
            if (!inactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.comps.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform k in t.kids.ToArray()) Collect(k, inactive, list);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        /// <summary>
        /// Only enabled MonoBehaviours are called here, unlike Unity, which also delivers the
        /// message to disabled scripts on an active object.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in comps.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled)
                        received |= EngineHost.Send(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            bool rooted = path.StartsWith("/");
            foreach (GameObject g in EngineHost.objects)
            {
                if (g.objName != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
                Transform t = g.tr;
                int i = parts.Length - 2;
                for (; i >= 0 && parts[i] != ""; i--)
                {
                    t = t.parent;
                    if (t == null || t.gameObject.objName != parts[i]) break;
                }
                if (i < 0 || parts[i] == "" && (!rooted || t.parent == null)) return g;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives null in this stub, unlike Unity, which throws a UnityException
        /// saying the tag is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        // Unity 4 shortcuts to the object's components.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }

    public class Component : Object
    {
        internal GameObject go;
        /// <summary>
        /// A destroyed component still returns its old GameObject here, unlike Unity, where reading
        /// gameObject or transform of a destroyed component throws a MissingReferenceException.
        /// </summary>
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.tag == t; }
        public bool active { get { return go.active; } set { go.active = value; } }

        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(string typeName) { return go.GetComponent(typeName); }
        public Component[] GetComponents(Type t) { return go.GetComponents(t); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }

        public Renderer renderer { get { return go.renderer; } }
        public AudioSource audio { get { return go.audio; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public ParticleSystem particleSystem { get { return go.particleSystem; } }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get { return en; }
            set
            {
                if (en == value) return;
                en = value;
                (this as MonoBehaviour)?.Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started, dying;
        internal List<Coroutine> routines = new List<Coroutine>();

        // Brings Awake/OnEnable/OnDisable in line with the object's state.
        internal void Refresh()
        {
            if (destroyed || EngineHost.hold > 0) return;
            bool on = !go.isPrefab && !dying && go.activeInHierarchy;
            if (on && !awoken)
            {
                awoken = true;
                EngineHost.Call(this, "Awake");
                if (destroyed) return;
                on = !go.isPrefab && !dying && go.activeInHierarchy;
            }
            on &= en;
            if (on && !live)
            {
                live = true;
                EngineHost.Call(this, "OnEnable");
            }
            else if (!on && live)
            {
                live = false;
                StopAllCoroutines();
                EngineHost.Call(this, "OnDisable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine); }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in routines.ToArray()) c.Stop();
            routines.Clear();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return par == null ? lp : par.localToWorldMatrix.MultiplyPoint3x4(lp); }
            set { lp = par == null ? value : par.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
                return par == null ? m : par.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Vector3 inv = new Vector3(Inv(ls.x), Inv(ls.y), Inv(ls.z));
                Matrix4x4 m = Matrix4x4.Scale(inv) * Matrix4x4.Rotate(Quaternion.Inverse(lr)) * Matrix4x4.Translate(-lp);
                return par == null ? m : m * par.worldToLocalMatrix;
            }
        }
        static float Inv(float f) { return f == 0f ? 0f : 1f / f; }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }

        public void Rotate(Vector3 euler) { lr = lr * Quaternion.Euler(euler); }

        public Transform parent
        {
            get { return par; }
            set { SetParent(value, true); }
        }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 s = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ws.x * Inv(s.x), ws.y * Inv(s.y), ws.z * Inv(s.z));
            }
            EngineHost.RefreshTree(go);
        }

        public Transform root { get { return par == null ? this : par.root; } }
        public int childCount { get { return kids.Count; } }
        /// <summary>
        /// An index outside 0 to childCount-1 throws the list's ArgumentOutOfRangeException in this
        /// stub, unlike Unity, which throws a UnityException saying the transform child is out of
        /// bounds.
        /// </summary>
        public Transform GetChild(int i) { return kids[i]; }
        public Transform FindChild(string path) { return Find(path); }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.kids.FirstOrDefault(k => k.go.objName == part);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal Coroutine parent, child;
        internal bool done, eof, atEof;
        internal float until = float.MinValue;
        internal int frame;
        internal void Stop() { done = true; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
