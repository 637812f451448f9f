// Stand-in for the Unity engine: rendering, audio, particles, PhysX and GUI types that keep their values and draw or simulate nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector2[] t = new Vector2[0];
        int[] tri = new int[0];
        internal MeshFilter owner;

        public Vector3[] vertices { get { return (Vector3[])v.Clone(); } set { v = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])n.Clone(); } set { n = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])t.Clone(); } set { t = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
        public int[] triangles { get { return (int[])tri.Clone(); } set { tri = value == null ? new int[0] : (int[])value.Clone(); } }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            v = new Vector3[0]; n = new Vector3[0]; t = new Vector2[0]; tri = new int[0];
        }

        public void RecalculateBounds()
        {
            if (v.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(v[0], Vector3.zero);
            foreach (Vector3 p in v) b.Encapsulate(p);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var acc = new Vector3[v.Length];
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(v[tri[i + 1]] - v[tri[i]], v[tri[i + 2]] - v[tri[i]]);
                acc[tri[i]] += f; acc[tri[i + 1]] += f; acc[tri[i + 2]] += f;
            }
            n = acc.Select(x => x.normalized).ToArray();
        }

        /// <summary>
        /// Does nothing here; in Unity it reorders the mesh's vertex and index data for rendering.
        /// </summary>
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        // Unity gives each filter its own copy of a shared mesh on first use of .mesh.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
                else if (sharedMesh.owner != this) { sharedMesh = (Mesh)sharedMesh.CloneAsset(); sharedMesh.owner = this; }
                return sharedMesh;
            }
            set { sharedMesh = value; if (value != null) value.owner = this; }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new shader for any name, while Unity returns null when no shader of that name
        /// is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { objName = name }; }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public enum MaterialPropertyType { Float }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Renderer owner;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }

        public Color color { get { return Get("_Color", Color.white); } set { props["_Color"] = value; } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { props["_MainTex"] = value; } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex offset", Vector2.zero); } set { props["_MainTex offset"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex scale", new Vector2(1f, 1f)); } set { props["_MainTex scale"] = value; } }
        public void SetColor(string name, Color value) { props[name] = value; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        /// <summary>
        /// Lists only the float values set on this material, whereas Unity lists the float
        /// properties that its shader declares.
        /// </summary>
        public string[] GetPropertyNames(MaterialPropertyType type) { return props.Where(kv => kv.Value is float).Select(kv => kv.Key).ToArray(); }
        T Get<T>(string name, T fallback) { return props.TryGetValue(name, out object v) ? (T)v : fallback; }

        internal Material Copy(Renderer r)
        {
            var m = new Material(shader) { objName = objName + " (Instance)", owner = r };
            foreach (var kv in props) m.props[kv.Key] = kv.Value;
            return m;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;

        public Material sharedMaterial { get { return shared; } set { shared = value; } }

        // .material gives this renderer its own copy, as Unity does.
        public Material material
        {
            get
            {
                if (shared != null && shared.owner != this) shared = shared.Copy(this);
                return shared;
            }
            set { shared = value; }
        }

        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Vector3[] v = f != null && f.sharedMesh != null ? f.sharedMesh.vertices : new Vector3[0];
                if (v.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Matrix4x4 m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(v[0]), Vector3.zero);
                foreach (Vector3 p in v) b.Encapsulate(m.MultiplyPoint3x4(p));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5f, startWidth = 1f;
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity;
            public float size, lifetime;
            public Color color;
        }

        readonly List<Particle> particles = new List<Particle>();
        public float startRotation;
        public Color startColor = Color.white;
        /// <summary>
        /// Counts every emitted particle until SetParticles replaces them; lifetimes never run out
        /// here, unlike Unity, where particles die and the count drops.
        /// </summary>
        public int particleCount { get { return particles.Count; } }

        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color)
        {
            particles.Add(new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, color = color });
        }
        public void SetParticles(Particle[] from, int size)
        {
            particles.Clear();
            if (from != null) particles.AddRange(from.Take(size));
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { objName = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("AudioSource " + name + ": play " + (clip != null ? clip.name : "null"));
        }
        public void PlayOneShot(AudioClip c) { Debug.Log("AudioSource " + name + ": play " + (c != null ? c.name : "null")); }
        public void Stop()
        {
            if (isPlaying)
            {
                Debug.Log("AudioSource " + name + ": stop");
            }
            isPlaying = false;
        }
    }

    public enum ForceMode { Force, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true;
        public float mass = 1f;
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// ForceMode.Force, and so the one-argument overload, leaves the velocity unchanged here,
        /// while Unity applies that force to the body in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else if (mode == ForceMode.VelocityChange) velocity += force;
        }
    }

    public class Collider : Component { }
    public class SphereCollider : Collider { public float radius = 0.5f; }
    public class BoxCollider : Collider { }
    public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2f; }
    public class MeshCollider : Collider { public Mesh sharedMesh; }

    public struct ContactPoint
    {
        public Vector3 normal;
        public Collider otherCollider;
    }

    public class Collision
    {
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public class PhysicMaterial : Object { }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public class AsyncOperation : YieldInstruction { }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }
}
