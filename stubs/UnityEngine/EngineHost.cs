// Stand-in for the Unity engine: the player loop (scenes, prefabs, frames, coroutines, destruction, cloning), driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every frame advances game time by exactly this amount, whatever wall time passes, while
        /// Unity measures each real frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> doomed = new List<Object>();
        internal static int hold, prefabDepth, frameCount, fixedSteps;
        internal static bool inEof;
        internal static string pendingLoad;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        public static void RegisterScene(string name, Action builder)
        {
            int i = SceneIndex(name);
            if (i >= 0) scenes[i] = (name, builder);
            else scenes.Add((name, builder));
        }

        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.name == name); }
        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].name : null; }

        public static GameObject Prefab(Func<GameObject> build)
        {
            prefabDepth++;
            try { return build(); }
            finally { prefabDepth--; }
        }

        public static void LoadScene(string name)
        {
            Application.LoadLevel(name);
            Frame();
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3); n > 0; n--) Frame();
        }

        public static void Frame()
        {
            frameCount++;
            double now = frameCount * (double)FrameTime;
            Time.now = (float)now;
            Time.dt = FrameTime;
            Input.NextFrame();
            RunStarts();
            for (int due = (int)Math.Floor(now / 0.02 + 1e-6); fixedSteps < due;)
            {
                fixedSteps++;
                Time.now = fixedSteps * 0.02f;
                Time.dt = 0.02f;
                Pass("FixedUpdate");
            }
            Time.now = (float)now;
            Time.dt = FrameTime;
            Pass("Update");
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done || co.child != null || co.eof || co.frame >= frameCount || Time.now < co.until) continue;
                if (Object.Alive(co.owner) && co.owner.gameObject.activeInHierarchy) Step(co);
                else co.Stop();
            }
            Pass("LateUpdate");
            inEof = true;
            foreach (Coroutine co in routines.ToArray())
                if (!co.done && co.eof && (co.frame < frameCount || !co.atEof)) Step(co);
            inEof = false;
            while (doomed.Count > 0)
            {
                Object[] batch = doomed.ToArray();
                doomed.Clear();
                foreach (Object o in batch) Object.DestroyImmediate(o);
            }
            Sweep();
            if (pendingLoad != null) Load();
        }

        public static void Press(Vector2 screen) { Input.events.Enqueue((TouchPhase.Began, screen)); }
        public static void Move(Vector2 screen) { Input.events.Enqueue((TouchPhase.Moved, screen)); }
        public static void Release() { Input.events.Enqueue((TouchPhase.Ended, Vector2.zero)); }
        public static void Tilt(Vector3 acceleration) { Input.acceleration = acceleration; }

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parent == null) Object.DestroyImmediate(g);
            Sweep();
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            doomed.Clear();
            pendingLoad = null;
            hold = prefabDepth = frameCount = fixedSteps = 0;
            Time.now = 0f;
            Time.dt = FrameTime;
            Input.Clear();
            Random.Seed();
            PlayerPrefs.Load();
            Application.loadedLevel = -1;
            Application.loadedLevelName = "";
        }

        static void Sweep()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(c => c.done);
        }

        static void Load()
        {
            string name = pendingLoad;
            pendingLoad = null;
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parent == null && !g.keep) Object.DestroyImmediate(g);
            Sweep();
            Application.loadedLevel = SceneIndex(name);
            Application.loadedLevelName = name;
            hold++;
            try { scenes[Application.loadedLevel].build(); }
            finally { hold--; }
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed)
                    foreach (Component c in g.comps.ToArray())
                        (c as MonoBehaviour)?.Refresh();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && !mb.started) StartOf(mb);
        }

        static void StartOf(MonoBehaviour mb)
        {
            mb.started = true;
            Call(mb, "Start");
        }

        static void Pass(string method)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.live) continue;
                if (!mb.started) StartOf(mb);
                if (mb.live) Call(mb, method);
            }
        }

        internal static void RefreshTree(GameObject g)
        {
            if (hold > 0) return;
            foreach (Component c in g.comps.ToArray())
                (c as MonoBehaviour)?.Refresh();
            foreach (Transform k in g.transform.kids.ToArray())
                RefreshTree(k.gameObject);
        }

        // Destruction: OnDisable for the whole subtree, then OnDestroy, then the objects are gone.
        internal static void Kill(GameObject g)
        {
            var all = new List<GameObject>();
            Gather(g, all);
            foreach (GameObject x in all) x.dying = true;
            foreach (GameObject x in all)
                foreach (Component c in x.comps.ToArray())
                    if (c is MonoBehaviour mb) Disable(mb);
            foreach (GameObject x in all)
            {
                foreach (Component c in x.comps.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                    c.destroyed = true;
                }
                x.destroyed = true;
            }
            g.transform.par?.kids.Remove(g.transform);
            g.transform.par = null;
        }

        internal static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.dying = true;
                Disable(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.comps.Remove(c);
        }

        static void Gather(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform k in g.transform.kids) Gather(k.gameObject, all);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.live) return;
            mb.live = false;
            mb.StopAllCoroutines();
            Call(mb, "OnDisable");
        }

        // Methods by name, most derived type first, private included; the first type that declares the name wins.
        static MethodInfo[] Lookup(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo[] m = t.GetMethods(Declared).Where(x => x.Name == name && x.GetParameters().Length <= 1).ToArray();
                if (m.Length > 0) { found = m; break; }
            }
            return methods[(type, name)] = found;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Lookup(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null) Invoke(mb, m, null);
        }

        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            MethodInfo[] all = Lookup(mb.GetType(), name);
            if (all.Length == 0) return false;
            MethodInfo m = all.FirstOrDefault(x => x.GetParameters().Length == (value != null ? 1 : 0)) ?? all[0];
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                if (value != null && !p.IsInstanceOfType(value) && value is IConvertible)
                    value = Convert.ChangeType(value, p, System.Globalization.CultureInfo.InvariantCulture);
                args = new[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            Invoke(mb, m, args);
            return true;
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(mb, args) is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError(ex.InnerException.ToString());
            }
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                found = all.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                if (found != null) return types[name] = found;
            }
            return null;
        }

        // Coroutines: run to the first yield now, then resumed by Frame.
        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = mb };
            mb.routines.Add(co);
            routines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                    more = false;
                }
                if (co.done) return;
                if (!more)
                {
                    co.done = true;
                    co.owner.routines.Remove(co);
                    Coroutine p = co.parent;
                    if (p != null && !p.done && p.child == co)
                    {
                        p.child = null;
                        Step(p);
                    }
                    return;
                }
                object y = co.routine.Current;
                co.frame = frameCount;
                co.atEof = inEof;
                co.eof = y is WaitForEndOfFrame;
                co.until = y is WaitForSeconds w ? Time.now + w.seconds : float.MinValue;
                co.child = null;
                if (y is IEnumerator inner) y = StartRoutine(co.owner, inner);
                if (y is Coroutine c)
                {
                    if (c.done) continue;
                    co.child = c;
                    c.parent = co;
                }
                return;
            }
        }

        // Instantiate: a new hierarchy with new component instances, serialised fields copied, inner references remapped.
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (!Object.Alive(original))
            {
                Debug.LogError("The Object you want to instantiate is null.");
                return null;
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(src, null, map);
            copy.transform.lp = position ?? src.transform.position;
            copy.transform.lr = position.HasValue ? rotation : src.transform.rotation;
            foreach (var pair in map) CopyFields(pair.Key, pair.Value, map);
            copy.objName = src.objName + "(Clone)";
            RefreshTree(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.objName) { tag = src.tag, layer = src.layer };
            g.self = src.self;
            Transform s = src.transform, t = g.transform;
            map[src] = g;
            map[s] = t;
            t.lp = s.lp;
            t.lr = s.lr;
            t.ls = s.ls;
            t.par = parent;
            parent?.kids.Add(t);
            foreach (Component c in src.comps.ToArray())
                if (!(c is Transform) && !c.destroyed) map[c] = g.AddRaw(c.GetType());
            foreach (Transform k in s.kids.ToArray()) CloneTree(k.gameObject, t, map);
            return g;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is GameObject || from is Transform) return;
            if (from is Behaviour b) ((Behaviour)to).en = b.en;
            for (Type d = from.GetType(); d != typeof(MonoBehaviour) && d != typeof(Behaviour) && d != typeof(Component); d = d.BaseType)
            {
                bool engine = d.Namespace == "UnityEngine";
                foreach (FieldInfo f in d.GetFields(Declared))
                    if (engine || Serialised(f))
                        f.SetValue(to, Copy(f.GetValue(from), map, 0));
            }
        }

        static bool Serialised(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && !f.IsLiteral
                && Serialisable(f.FieldType);
        }

        static bool Serialisable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t);
        }

        static bool Element(Type t)
        {
            if (t == typeof(IntPtr) || t == typeof(UIntPtr)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsArray
                && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the copy, while Unity's serialiser gives a null
                // string, array, list or custom serialisable class field a new empty value.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case Array a when a.Rank == 1:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l) nl.Add(Copy(x, map, depth));
                    return nl;
            }
            Type t = v.GetType();
            if (t.IsValueType || t == typeof(string) || depth > 7 || !Element(t)) return v;
            object n = t.GetConstructor(Declared, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            for (Type d = t; d != null && d != typeof(object); d = d.BaseType)
                foreach (FieldInfo f in d.GetFields(Declared))
                    if (Serialised(f)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
            return n;
        }
    }
}
