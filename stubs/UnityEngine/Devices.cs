// Stand-in for the Unity engine's physics (colliders as spheres and capsules in world space, OverlapSphere,
// trigger enter/exit), Animator (state and clock), and the devices that draw or sound: AudioSource, AudioClip,
// ParticleSystem, Renderer, Material, Camera, Sprite, Texture. They keep their state and draw or sound nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract partial class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal bool Live { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }
        // The collider as a segment (a, b) with a radius, in world space.
        internal abstract void Shape(out Vector3 a, out Vector3 b, out float radius);
        internal static float Scale(Transform t) { Vector3 s = t.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = transform.TransformPoint(center);
            r = radius * Scale(transform);
        }
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        internal override void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            r = radius * Scale(transform);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float half = Mathf.Max(0, height * 0.5f - radius);
            a = transform.TransformPoint(center - axis * half);
            b = transform.TransformPoint(center + axis * half);
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = transform.TransformPoint(center);
            // The box is treated as a sphere around its center whose radius is half the scaled
            // diagonal, so rotation is ignored and it reaches further than Unity's box; a unit box
            // gives about 0.87.
            r = size.magnitude * 0.5f * Scale(transform);
        }
    }

    public partial class Collision { }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public float mass = 1;
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
    }

    public static partial class Physics
    {
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, -1); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders().Where(c =>
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
                Vector3 a, b; float r;
                c.Shape(out a, out b, out r);
                return SegmentPointDistance(a, b, position) <= r + radius;
            }).ToArray();
        }

        static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in PlayerLoop.objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider && ((Collider)c).Live) yield return (Collider)c;
        }

        static bool Overlap(Collider x, Collider y)
        {
            Vector3 a1, b1, a2, b2; float r1, r2;
            x.Shape(out a1, out b1, out r1);
            y.Shape(out a2, out b2, out r2);
            return SegmentDistance(a1, b1, a2, b2) <= r1 + r2;
        }

        static float SegmentPointDistance(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
            return Vector3.Distance(a + ab * t, p);
        }

        static float SegmentDistance(Vector3 a1, Vector3 b1, Vector3 a2, Vector3 b2)
        {
            // Enough for the short capsules here: the least of the end-point distances and a sampled search.
            float best = float.MaxValue;
            for (int i = 0; i <= 8; i++)
            {
                Vector3 p = Vector3.Lerp(a1, b1, i / 8f);
                best = Math.Min(best, SegmentPointDistance(a2, b2, p));
            }
            for (int i = 0; i <= 8; i++)
            {
                Vector3 p = Vector3.Lerp(a2, b2, i / 8f);
                best = Math.Min(best, SegmentPointDistance(a1, b1, p));
            }
            return best;
        }

        /// <summary>Sends OnTriggerEnter/OnTriggerExit when a trigger and another collider start or stop overlapping.</summary>
        internal static void SendTriggers()
        {
            var all = Colliders().ToList();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            // Unlike Unity, which sends trigger messages only when one of the pair has a
            // Rigidbody, any trigger pair counts here, and no OnTriggerStay is ever sent.
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && Overlap(all[i], all[j]))
                        now.Add(new KeyValuePair<Collider, Collider>(all[i], all[j]));
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Both(pair, "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Both(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Both(KeyValuePair<Collider, Collider> pair, string message)
        {
            Tell(pair.Key, pair.Value, message);
            Tell(pair.Value, pair.Key, message);
        }

        static void Tell(Collider self, Collider other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            foreach (Component c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) PlayerLoop.Send(c, message, other);
        }
    }

    public partial struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string n) { return name == n || name != null && name.EndsWith("." + n); }
    }

    /// <summary>Plays named states: Play/CrossFade set the current state and restart its clock, which runs with speed.</summary>
    public partial class Animator : Behaviour
    {
        public string defaultState = "Idle";
        /// <summary>
        /// One length serves every state, unlike Unity, where each state's clip has its own length.
        /// </summary>
        public float clipLength = 1f;
        public float speed = 1f;
        string state;
        float stateTime, lastTime = -1;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        void Advance()
        {
            if (state == null) { state = defaultState; stateTime = 0; lastTime = Time.time; }
            if (lastTime >= 0 && isActiveAndEnabled) stateTime += (Time.time - lastTime) * speed;
            lastTime = Time.time;
        }
        public void Play(string stateName) { Play(stateName, -1, 0); }
        public void Play(string stateName, int layer, float normalizedTime) { Advance(); state = stateName; stateTime = normalizedTime * clipLength; }
        /// <summary>
        /// transitionDuration is ignored: the state switches at once, with none of Unity's
        /// blending.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        /// <summary>
        /// Only stored; nothing here reads these values, so parameters never move the state as
        /// Unity's controller transitions would.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            return new AnimatorStateInfo { name = state, normalizedTime = clipLength > 0 ? stateTime / clipLength : 1, length = clipLength };
        }
    }

    public partial class AudioClip : Object
    {
        public float length = 1f;
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool playing, paused;
        float startedAt;
        public bool isPlaying { get { return playing && !paused && (loop || clip == null || Time.time - startedAt < clip.length); } }
        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public partial class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public float duration = 1f;
        public Color startColor = Color.white;
        public bool loop;
        bool playing;
        float startedAt;
        public bool isPlaying { get { return playing && (loop || Time.time - startedAt < duration); } }
        public void Play() { Play(true); }
        /// <summary>
        /// withChildren is ignored and child systems are not started, unlike Unity; Stop likewise
        /// ignores it.
        /// </summary>
        public void Play(bool withChildren) { playing = true; startedAt = Time.time; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { playing = false; }
    }

    public partial class Shader : Object { }
    public partial class Texture : Object { public int width = 1, height = 1; }
    public partial class Texture2D : Texture
    {
        public Texture2D() { }
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Shader shader;
        public Material() { }
        /// <summary>
        /// Colors are copied but texture offsets are not, unlike Unity's copy constructor, which
        /// copies all of the source's properties.
        /// </summary>
        public Material(Material source) { name = source.name; shader = source.shader; foreach (var p in source.colors) colors[p.Key] = p.Value; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
    }

    public partial class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public Material sharedMaterial;
        Material instance;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>Like the engine: the first use makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (instance == null) instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material { name = "Default-Material" };
                return instance;
            }
            set { instance = value; sharedMaterial = value; }
        }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
    public partial class LineRenderer : Renderer { }

    public partial class Sprite : Object
    {
        public Rect rect = new Rect(0, 0, 100, 100);
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Plain perspective projection: (0,0) bottom left, (1,1) top right, z = depth in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            if (orthographic)
                return new Vector3(0.5f + local.x / (2 * orthographicSize * aspect), 0.5f + local.y / (2 * orthographicSize), local.z);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(0.5f + local.x / (z * t * aspect) * 0.5f, 0.5f + local.y / (z * t) * 0.5f, local.z);
        }
    }
}
