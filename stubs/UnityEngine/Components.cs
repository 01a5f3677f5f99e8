// Stand-in for Unity's built-in components: renderers, camera, 2D colliders and casts, particle
// systems, the Animator, audio and assets. Nothing is drawn or heard: they hold the values the
// scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public float pixelsPerUnit;
        public Vector2 size;

        public Sprite(string name, float width, float height, float pixelsPerUnit = 100f)
        {
            this.name = name;
            size = new Vector2(width, height);
            this.pixelsPerUnit = pixelsPerUnit;
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(string name) { this.name = name; }
        public void SetFloat(string property, float value) { floats[property] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material("Default");
        private Material instance;

        // Like Unity, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = new Material(sharedMaterial.name) { color = sharedMaterial.color, mainTextureOffset = sharedMaterial.mainTextureOffset };
                    foreach (KeyValuePair<string, float> f in sharedMaterial.floats) instance.floats[f.Key] = f.Value;
                }
                return instance;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 half = sprite == null ? Vector2.zero : sprite.size / sprite.pixelsPerUnit / 2f;
                // This stub sets only extents, so the centre stays at the origin. Unity's renderer
                // bounds are in world space and centred on the object.
                return new Bounds { extents = new Vector3(Math.Abs(half.x * s.x), Math.Abs(half.y * s.y)) };
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetPositions(Vector3[] points) { Array.Copy(points, positions, Math.Min(points.Length, positions.Length)); }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 2.5f;
        public float pixelWidth = 1920f, pixelHeight = 1080f;

        public static Camera main
        {
            get
            {
                // This stub uses any object tagged MainCamera, whether its camera is enabled or
                // not. Unity's Camera.main takes the first enabled camera with that tag.
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // This stub treats the camera as orthographic with no rotation and adds p.z to the
            // camera's z. Unity also handles perspective and rotated cameras.
            float unitsPerPixel = orthographicSize * 2f / pixelHeight;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * unitsPerPixel, c.y + (p.y - pixelHeight / 2f) * unitsPerPixel, c.z + p.z);
        }
    }

    public class Canvas : Behaviour { }

    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal Vector2 center { get { return transform.position; } }

        internal float worldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
    }

    public static class Physics2D
    {
        /// <summary>Colliders on the masked layers that a circle swept from origin touches, nearest first.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            List<Tuple<float, RaycastHit2D>> hits = new List<Tuple<float, RaycastHit2D>>();
            foreach (GameObject go in Runtime.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                // This stub tests only circle colliders, and its hits carry just a point. Unity's
                // cast also hits other 2D collider shapes and fills in the collider, distance and
                // normal.
                foreach (CircleCollider2D c in go.components.OfType<CircleCollider2D>().Where(c => c.enabled))
                {
                    float along = Mathf.Clamp(Vector2.Dot(c.center - origin, dir), 0f, distance);
                    Vector2 closest = origin + dir * along;
                    Vector2 toward = closest - c.center;
                    if (toward.magnitude > radius + c.worldRadius) continue;
                    Vector2 point = c.center + toward.normalized * Math.Min(c.worldRadius, toward.magnitude);
                    hits.Add(Tuple.Create(along, new RaycastHit2D { point = point }));
                }
            }
            return hits.OrderBy(h => h.Item1).Select(h => h.Item2).ToArray();
        }
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 1f;

        public MainModule main { get { return new MainModule { system = this }; } }

        public struct MainModule
        {
            internal ParticleSystem system;
            public float startLifetimeMultiplier { get { return system.startLifetime; } }
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length;
        public List<AnimationEvent> events = new List<AnimationEvent>();

        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    /// <summary>
    /// Parameters, and clips that a trigger or a true bool of the clip's name starts; a playing
    /// clip sends its events by name to the object. The first clip is the default state.
    /// </summary>
    public class Animator : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private AnimationClip playing;
        private float clipTime;

        /// <summary>
        /// In this stub a trigger at once starts the clip of the same name. In Unity a trigger only
        /// sets a parameter for the controller's transitions to use.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; Play(name); }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
            if (value) Play(name);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip clip = playing ?? clips.FirstOrDefault();
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }

        private void Play(string name)
        {
            AnimationClip clip = clips.FirstOrDefault(c => c.name == name);
            if (clip == null) return;
            playing = clip;
            clipTime = 0f;
        }

        internal void Tick(float deltaTime)
        {
            if (playing == null) return;
            float before = clipTime;
            clipTime += deltaTime;
            AnimationClip clip = playing;
            foreach (AnimationEvent e in clip.events.ToList())
            {
                if (e.time > before && e.time <= clipTime || before == 0f && e.time == 0f) Runtime.SendMessage(gameObject, e.functionName);
            }
            if (clipTime >= clip.length && playing == clip) playing = null;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        // Nothing is heard: the source only holds its clip and volume.
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
    }
}
