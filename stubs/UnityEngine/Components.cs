// Stand-in for Unity's built-in components (UnityEngine): camera, renderers, colliders and
// trigger checks, rigidbody, animator, audio, and UnityEngine.Video's player. Nothing is drawn
// or simulated beyond what is here.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        /// <summary>
        /// Returns the first enabled camera found, where Unity picks an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects(true))
                {
                    if (go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                }
                return null;
            }
        }

        /// <summary>An orthographic camera looking along +z.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var ppu = Screen.height / (2 * orthographicSize);
            var c = transform.position;
            return new Vector3((p.x - c.x) * ppu + Screen.width / 2f, (p.y - c.y) * ppu + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Renderer : Component
    {
        Material _material;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Gives a blank material named after the object, where Unity instantiates a copy of the
        /// shared material.
        /// </summary>
        public Material material { get { return _material ??= new Material { name = name }; } set { _material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class ParticleSystem : Component { }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class MeshCollider : Collider { }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public enum RigidbodyConstraints { None = 0, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints constraints { get; set; }
    }

    public static class Physics
    {
        static readonly HashSet<(SphereCollider, BoxCollider)> touching = new HashSet<(SphereCollider, BoxCollider)>();

        /// <summary>Each sphere on a body against each trigger box, in world space; a new overlap
        /// sends OnTriggerEnter(Collider) to the scripts of both.</summary>
        internal static void Step()
        {
            // Only spheres on rigidbodies meet trigger boxes here, box rotation is ignored, and
            // OnTriggerStay and OnTriggerExit are never sent.
            var spheres = new List<SphereCollider>();
            var boxes = new List<BoxCollider>();
            foreach (var go in Engine.SceneObjects(true))
            {
                if (go.GetComponent<SphereCollider>() is SphereCollider s && go.GetComponent<Rigidbody>() != null) spheres.Add(s);
                if (go.GetComponent<BoxCollider>() is BoxCollider b && b.isTrigger) boxes.Add(b);
            }
            var now = new HashSet<(SphereCollider, BoxCollider)>();
            foreach (var s in spheres)
            {
                var scale = s.transform.lossyScale;
                var r = s.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                var c = s.transform.position;
                foreach (var b in boxes)
                {
                    var half = Vector3.Scale(b.size, b.transform.lossyScale) / 2;
                    var p = b.transform.position;
                    var d = new Vector3(Gap(c.x, p.x, half.x), Gap(c.y, p.y, half.y), Gap(c.z, p.z, half.z));
                    if (d.magnitude > r) continue;
                    now.Add((s, b));
                    if (touching.Contains((s, b))) continue;
                    Enter(s.gameObject, b);
                    Enter(b.gameObject, s);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static float Gap(float c, float p, float half) => Mathf.Max(0, Mathf.Abs(c - p) - Mathf.Abs(half));

        static void Enter(GameObject go, Collider other)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour m && !m.destroyed && m.isActiveAndEnabled) Engine.Call(m, "OnTriggerEnter", other);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();
        AnimatorStateInfo info;

        static Animator() => Engine.FrameHooks.Add(Tick);
        public Animator() => all.Add(this);

        public void Play(string stateName) => info = new AnimatorStateInfo { state = stateName };
        /// <summary>
        /// The hash is stored as its decimal string, so IsName with the state's name then fails,
        /// unlike Unity.
        /// </summary>
        public void Play(int stateNameHash) => Play(stateNameHash.ToString());
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => info;

        static void Tick()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (var a in all)
            {
                // Counts seconds, not clip lengths as Unity does.
                if (a.isActiveAndEnabled && a.info.state != null) a.info.normalizedTime += Time.deltaTime;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        public AudioClip clip { get; set; }
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public static class LayerMask
    {
        /// <summary>
        /// Only UI and Default resolve here; any other layer, built-in or user-defined, gives -1.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "UI" ? 5 : layerName == "Default" ? 0 : -1;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }
}
