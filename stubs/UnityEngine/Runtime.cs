// Stand-in for the Unity player's frame loop: lifecycle messages, coroutines, trigger contacts,
// deferred Destroy, Instantiate and scene loading. The host registers a builder per scene and calls
// Frame(); Runtime itself is not a Unity type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Runtime
    {
        public static float frameTime = 1f / 60f;
        public static TextWriter output = Console.Out;
        public static bool quit;
        internal static int frameCount;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string activeScene = "";
        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;
        internal static string pendingOperationScene;

        private static bool building;
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Tuple<Object, float>> pendingDestroy = new List<Tuple<Object, float>>();
        private static HashSet<Tuple<Collider2D, Collider2D>> contacts = new HashSet<Tuple<Collider2D, Collider2D>>();
        private static readonly Dictionary<Tuple<Type, string>, MethodInfo> messages = new Dictionary<Tuple<Type, string>, MethodInfo>();

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>Marks an object built by a scene builder as a prefab: outside the scene.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        /// <summary>Loads a scene at once (the host's start), destroying the current one.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = name;
            SwitchScene();
        }

        /// <summary>Ends the running game: every object goes, kept ones too (a test's fresh start).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            contacts.Clear();
            pendingScene = null;
            pendingOperation = null;
            quit = false;
            Time.timeScale = 1f;
            Input.controllerButtonsHeld.Clear();
            Input.controllerAxes.Clear();
            Input.controllerConnected = true;
            Input.EndFrame();
        }

        /// <summary>All live scene objects, in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(o => o.inScene).ToList();
        }

        public static void Frame()
        {
            frameCount++;
            // Each frame advances by the fixed frameTime scaled by timeScale, so at 1/60 and
            // timeScale 0.5 deltaTime is about 0.0083, while Unity measures real elapsed time.
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> live = Live<MonoBehaviour>();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && Running(b)) { b.started = true; Send(b, "Start"); }
            }
            foreach (MonoBehaviour b in live)
            {
                // Only Start and Update are sent in the loop; FixedUpdate and LateUpdate, which
                // Unity also calls, are never sent.
                if (b.started && Running(b)) Send(b, "Update");
            }
            foreach (Animator a in Live<Animator>()) if (a.enabled) a.Tick(Time.deltaTime);

            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && !(c.wait is WaitForEndOfFrame) && Ready(c)) Step(c);
            }

            // Trigger contacts are found after Update and the frame's ordinary coroutines, whereas
            // Unity runs 2D physics and its trigger messages before Update.
            Contacts();

            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && c.wait is WaitForEndOfFrame && Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (Tuple<Object, float> d in pendingDestroy.ToList())
            {
                if (d.Item2 > Time.time) continue;
                pendingDestroy.Remove(d);
                DestroyNow(d.Item1);
            }

            if (pendingOperation != null)
            {
                // An async load advances 0.05 per frame and switches once progress reaches 0.9,
                // after about eighteen frames; there is no allowSceneActivation to hold it, and
                // progress reaches 1 only inside SwitchScene.
                pendingOperation.progress = Math.Min(0.9f, pendingOperation.progress + 0.05f);
                if (pendingOperation.progress >= 0.9f) pendingScene = pendingOperationScene;
            }
            if (pendingScene != null) SwitchScene();
            Input.EndFrame();
        }

        private static bool Running(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.awoken && b.gameObject.inScene && b.gameObject.activeInHierarchy;
        }

        private static List<T> Live<T>()
        {
            return objects.Where(o => o.inScene && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        private static void SwitchScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToList())
            {
                if (go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            }
            pendingDestroy.RemoveAll(d => d.Item1.destroyed);
            contacts.Clear();
            activeScene = name;
            output.WriteLine("Scene: " + name);
            building = true;
            try { builders[name](); }
            finally { building = false; }
            foreach (GameObject go in objects.ToList()) if (go.transform.parent == null) Wake(go);
            if (pendingOperation != null)
            {
                pendingOperation.progress = 1f;
                pendingOperation.isDone = true;
                pendingOperation = null;
            }
        }

        internal static void Wake(GameObject go)
        {
            if (building || !go.inScene || !go.activeInHierarchy) return;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
                if (b.enabled && !b.enabledState && !b.destroyed && go.activeInHierarchy)
                {
                    b.enabledState = true;
                    Send(b, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToList()) Wake(child.gameObject);
        }

        internal static void Sleep(GameObject go)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
            }
            foreach (Coroutine c in coroutines.Where(c => c.owner.gameObject == go)) c.done = true;
            foreach (Transform child in go.transform.children.ToList()) Sleep(child.gameObject);
        }

        /// <summary>Calls a Unity message (public or private, on the type or a base) by name.</summary>
        internal static object Send(Component target, string message, params object[] args)
        {
            Tuple<Type, string> key = Tuple.Create(target.GetType(), message);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = target.GetType(); method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[key] = method;
            }
            if (method == null) return null;
            try
            {
                object result = method.Invoke(target, args);
                // Any message that returns an IEnumerator is started as a coroutine, while Unity
                // does this only for some messages, such as Start.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message to every MonoBehaviour on the object.</summary>
        public static void SendMessage(GameObject go, string message, params object[] args)
        {
            // A message with no receiver is skipped silently, unlike Unity's SendMessage, which
            // logs an error by default when nothing receives it.
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) Send(b, message, args);
        }

        private static bool Ready(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; return false; }
            if (c.wait is CustomYieldInstruction y) return !y.keepWaiting;
            if (c.wait is Coroutine other) return other.done;
            if (c.wait is AsyncOperation op) return op.isDone;
            if (c.wait is WaitForEndOfFrame) return true;
            return frameCount >= c.resumeFrame && (!(c.wait is WaitForSeconds) || Time.time >= c.resumeTime);
        }

        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    c.done = true;
                    return;
                }
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.resumeFrame = frameCount + 1;
                if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        private static void Contacts()
        {
            // Any two overlapping enabled circle colliders on different objects count, with none
            // of Unity's isTrigger or Rigidbody2D requirements checked, and only OnTriggerEnter2D
            // is sent, never Stay or Exit.
            List<CircleCollider2D> colliders = Live<CircleCollider2D>().Where(c => c.enabled).ToList();
            HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
            List<Tuple<Collider2D, Collider2D>> entered = new List<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (Vector2.Distance(a.center, b.center) > a.worldRadius + b.worldRadius) continue;
                    Tuple<Collider2D, Collider2D> key = Tuple.Create<Collider2D, Collider2D>(a, b);
                    now.Add(key);
                    if (!contacts.Contains(key)) entered.Add(key);
                }
            }
            contacts = now;
            foreach (Tuple<Collider2D, Collider2D> pair in entered)
            {
                SendMessage(pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
                SendMessage(pair.Item2.gameObject, "OnTriggerEnter2D", pair.Item1);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null)) pendingDestroy.Add(Tuple.Create(obj, Time.time + delay));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            Component component = (Component)obj;
            if (component is Behaviour b)
            {
                if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                foreach (Coroutine c in coroutines.Where(c => c.owner == b)) c.done = true;
            }
            component.gameObject.components.Remove(component);
            component.destroyed = true;
        }

        internal static T Instantiate<T>(T original, Tuple<Vector3, Quaternion> place) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Tuple<Component, Component>> pairs = new List<Tuple<Component, Component>>();
            GameObject clone = CloneTree(source, null, map, pairs);
            foreach (Tuple<Component, Component> pair in pairs) CopyFields(pair.Item1, pair.Item2, map);
            if (place != null)
            {
                clone.transform.position = place.Item1;
                clone.transform.rotation = place.Item2;
            }
            Wake(clone);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Tuple<Component, Component>> pairs)
        {
            // The clone keeps the source name, while Unity appends (Clone) to it.
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(Tuple.Create(c, copy));
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        private static void CopyFields(Component source, Component copy, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(copy, Remap(f.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is UnityEventBase e) return e.Clone();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Other reference values, such as plain serializable classes, are shared with the
            // source rather than copied, whereas Unity's serialization gives the clone its own
            // copy.
            return value;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The switch happens at the end of the current Frame, and a name with no registered
        /// builder throws there, while Unity logs an error for a scene it cannot load.
        /// </summary>
        public static void LoadScene(string sceneName) { Runtime.pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Runtime.pendingOperation = new AsyncOperation();
            Runtime.pendingOperationScene = sceneName;
            return Runtime.pendingOperation;
        }

        public static Scene GetActiveScene() { return new Scene { name = Runtime.activeScene }; }
    }
}
