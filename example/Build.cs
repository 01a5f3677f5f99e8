// Helpers the scene builders use to make objects as a Unity scene would hold them.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        /// <summary>
        /// Creates a named object. It is parented only when a parent is given and switched off only
        /// when active is false. Passing false to SetParent keeps the object's local position,
        /// rotation and scale as they are instead of converting them from world space.
        /// </summary>
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// With a null parent the local position is also the world position, which is how the
        /// builders place cameras, players and enemies at scene level.
        /// </summary>
        public static GameObject Obj(string name, Transform parent, Vector3 position)
        {
            GameObject go = Obj(name, parent);
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>
        /// Every prefab the builders make comes from here: a fresh object with nothing added,
        /// handed to Runtime.MakePrefab, and that call's result is returned.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return Runtime.MakePrefab(new GameObject(name));
        }

        /// <summary>
        /// The art carries the given name and Game.pixelsPerUnit. Width and height default to 24,
        /// the size most of the builders' objects use.
        /// </summary>
        public static Sprite Art(string name, float width = 24f, float height = 24f)
        {
            return new Sprite(name, width, height, Game.pixelsPerUnit);
        }

        /// <summary>
        /// The text object can be created switched off, as the game-over panels do with their
        /// hidden messages.
        /// </summary>
        public static TextMeshProUGUI Tmp(string name, Transform parent, string text = "", bool active = true)
        {
            TextMeshProUGUI t = Obj(name, parent, active).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        public static Text UiText(string name, Transform parent, string text = "", bool active = true)
        {
            Text t = Obj(name, parent, active).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>
        /// The image gets art with the object's own name, so Img("Save", ...) shows art named
        /// "Save" at the default 24 by 24 size.
        /// </summary>
        public static Image Img(string name, Transform parent, bool active = true)
        {
            Image image = Obj(name, parent, active).AddComponent<Image>();
            image.sprite = Art(name);
            return image;
        }

        /// <summary>A button: an Image and a Button, with its label as a child text.</summary>
        public static GameObject Btn(string name, Transform parent, string label, UnityAction onClick = null, bool active = true)
        {
            // The label child is named after the button, so "Save" gets "SaveLabel". It is never
            // switched off by itself, but it is hidden along with its parent when active is false.
            // With a null onClick the button has no listener.
            GameObject go = Img(name, parent, active).gameObject;
            Button button = go.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            Tmp(name + "Label", go.transform, label);
            return go;
        }

        /// <summary>
        /// One size serves for both width and height, so the art is always square.
        /// </summary>
        public static SpriteRenderer Sprite(GameObject go, string art, float size = 24f)
        {
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = Art(art, size, size);
            return renderer;
        }

        public static CircleCollider2D Collider(GameObject go, float radius)
        {
            CircleCollider2D c = go.AddComponent<CircleCollider2D>();
            c.radius = radius;
            return c;
        }

        /// <summary>
        /// With no clips this gives an empty Animator, as the thruster and the HUD's shield text
        /// get.
        /// </summary>
        public static Animator Animator(GameObject go, params AnimationClip[] clips)
        {
            Animator animator = go.AddComponent<Animator>();
            animator.clips.AddRange(clips);
            return animator;
        }

        public static AnimationClip Clip(string name, float length, string eventName = null)
        {
            AnimationClip clip = new AnimationClip(name, length);
            // The event's time equals the clip length, so it fires at the clip's end. For example,
            // Clip("Charge", 1f, "SetFullCharge") calls SetFullCharge at 1 second.
            if (eventName != null) clip.events.Add(new AnimationEvent { functionName = eventName, time = length });
            return clip;
        }

        public static ParticleSystem Effect(string name, float lifetime = 0.5f)
        {
            // Each call builds a new prefab even when the name repeats. The three boss prefabs and
            // the scene boss therefore each get their own "BossExplosion".
            GameObject go = Prefab(name);
            ParticleSystem system = go.AddComponent<ParticleSystem>();
            system.startLifetime = lifetime;
            ParticleController controller = go.AddComponent<ParticleController>();
            // The blast sprite sits on a child named "Blast" and uses art named like the effect
            // itself.
            GameObject blast = Obj("Blast", go.transform);
            controller.blast = Sprite(blast, name);
            return system;
        }

        public static Slider Slider(string name, Transform parent, UnityAction<float> onChange)
        {
            Slider slider = Obj(name, parent).AddComponent<Slider>();
            // With whole numbers on, the range 0 to 10 gives eleven steps.
            slider.minValue = 0f;
            slider.maxValue = 10f;
            slider.wholeNumbers = true;
            slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        public static EventSystem Events()
        {
            // The event system gets its own top-level object, and the caller keeps the returned
            // component to hand to its menus.
            return Obj("EventSystem").AddComponent<EventSystem>();
        }
    }
}
