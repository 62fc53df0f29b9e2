// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): a plain replacement that
// lets the game's scripts run outside Unity. It holds only what the scripts call, and Player, the
// host's loop. It draws nothing; bounds are a transform's position sized by its localScale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Player.Clone(original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => Player.Clone(original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = Player.Clone(original, parent, false);
            var transform = (copy as GameObject)?.transform ?? ((Component)(Object)copy).transform;
            transform.position = position;
            transform.rotation = rotation;
            Player.Awake(transform);
            return copy;
        }

        /// <summary>Removed at the end of the frame in which t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t = 0) => Player.Destroys.Add((obj, Time.realtimeSinceStartup + t));

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName)
        {
            foreach (var component in components.ToList())
                Player.Send(component, methodName);
        }

        public static GameObject Find(string name) => Player.Objects().FirstOrDefault(o => o.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Player.Objects().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>Active objects only, as Unity's default.</summary>
        public T[] GetComponentsInChildren<T>() => transform.Walk().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        /// <summary>Called on a copy made by Instantiate, to part it from the original's state.</summary>
        internal virtual void Cloned() { }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>Setting the parent keeps the local position.</summary>
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position by default. Here the local position
            // stays, so the world position shifts with the new parent.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => (parent?.position ?? Vector3.zero) + localPosition;
            set => localPosition = value - (parent?.position ?? Vector3.zero);
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();

        internal IEnumerable<Transform> Walk() =>
            gameObject.activeSelf ? children.ToList().SelectMany(c => c.Walk()).Prepend(this) : Enumerable.Empty<Transform>();
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var distance = Distance(current, target);
            return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public bool Contains(Vector3 point) =>
            Math.Abs(point.x - center.x) <= size.x / 2 && Math.Abs(point.y - center.y) <= size.y / 2 && Math.Abs(point.z - center.z) <= size.z / 2;

        /// <summary>
        /// Unity's Intersects also checks z and counts touching edges. This stub ignores z and
        /// needs a strict overlap, so bounds that only meet at an edge don't intersect.
        /// </summary>
        public bool Intersects(Bounds other) =>
            Math.Abs(other.center.x - center.x) * 2 < size.x + other.size.x && Math.Abs(other.center.y - center.y) * 2 < size.y + other.size.y;
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Fixed at 0.02 every frame, unlike Unity, where it is the measured time of the last
        /// frame.
        /// </summary>
        public static float deltaTime = 0.02f;
        /// <summary>Game time counted by Player from the scene load, not the clock.</summary>
        public static float realtimeSinceStartup;
    }

    /// <summary>The host sets the mouse.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButtonUp;

        public static bool GetMouseButtonUp(int button) => button == 0 && mouseButtonUp;
    }

    /// <summary>Screen units are world units.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity's Camera.main is the first enabled camera tagged MainCamera. This stub takes the
        /// first camera found, whatever its tag.
        /// </summary>
        public static Camera main => Player.Objects().Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Renderer : Component
    {
        public Bounds bounds => new Bounds(transform.position, transform.localScale);
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    /// <summary>When two colliders start or stop overlapping, Player sends OnTriggerEnter2D or OnTriggerExit2D to both.</summary>
    public class Collider2D : Behaviour
    {
        /// <summary>
        /// Unlike Unity, no isTrigger flag or Rigidbody2D is needed: any two overlapping colliders
        /// get trigger messages.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.localScale);
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 1;
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    /// <summary>
    /// Plays the current state's clip once, at the speed of the float parameter speedParameter, and
    /// sends each event's function to its object when the clip passes the event's time.
    /// </summary>
    public class Animator : Behaviour
    {
        public Dictionary<int, AnimationClip> states = new Dictionary<int, AnimationClip>();
        public string speedParameter;
        private Dictionary<int, float> parameters = new Dictionary<int, float>();
        private int state;
        private float time;

        /// <summary>
        /// string.GetHashCode is stable only within one run of the process, unlike Unity's hash,
        /// which is the same in every run.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        public void SetFloat(int id, float value) => parameters[id] = value;

        /// <summary>
        /// The layer argument is ignored. An unknown state sets time to 0 and makes Advance do
        /// nothing.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            state = stateNameHash;
            time = normalizedTime * (states.TryGetValue(state, out var clip) ? clip.length : 0);
        }

        public void Rebind()
        {
            parameters.Clear();
            time = 0;
        }

        internal override void Cloned() => parameters = new Dictionary<int, float>(parameters);

        internal void Advance(float deltaTime)
        {
            if (!states.TryGetValue(state, out var clip))
                return;
            var from = time;
            var speed = speedParameter == null ? 1 : parameters.GetValueOrDefault(StringToHash(speedParameter));
            time = Math.Min(clip.length, time + deltaTime * speed);
            foreach (var e in clip.events.Where(e => e.time > from && e.time <= time).ToList())
                gameObject.SendMessage(e.functionName);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unlike Unity's JsonUtility, this also writes public properties and lists of arrays,
        /// which Unity's serializer skips.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
    }

    /// <summary>Loads the prefabs the host registers by path.</summary>
    public static class Resources
    {
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Unity returns null for a missing path, but the dictionary here throws. Loading a
        /// GameObject gives null here, since GameObject is not a component.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Prefabs[path].GetComponent<T>();
    }

    public static class Application
    {
        public static string persistentDataPath = ".";
    }

    /// <summary>
    /// The player loop, the host's part of the stand-in: loads a scene, runs frames and changes focus.
    /// Engine messages are found by name, private ones too.
    /// </summary>
    public static class Player
    {
        /// <summary>Script Execution Order: lower runs first, 0 by default.</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();
        internal static readonly List<(Object target, float due)> Destroys = new List<(Object, float)>();
        private static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly HashSet<Component> Started = new HashSet<Component>();
        private static HashSet<(Collider2D, Collider2D)> Touching = new HashSet<(Collider2D, Collider2D)>();

        public static void Load(params GameObject[] scene)
        {
            Roots.Clear();
            Started.Clear();
            Touching.Clear();
            Destroys.Clear();
            Time.realtimeSinceStartup = 0;
            Roots.AddRange(scene);
            foreach (var script in Scripts())
                Send(script, "Awake");
            Sweep();
        }

        /// <summary>One frame: Start for new scripts, FixedUpdate, Update, animation, triggers, then time and Destroys.</summary>
        public static void Frame()
        {
            var scripts = Scripts();
            foreach (var script in scripts.Where(Started.Add))
                Send(script, "Start");
            foreach (var script in scripts)
                Send(script, "FixedUpdate");
            foreach (var script in scripts)
                Send(script, "Update");
            foreach (var animator in scripts.OfType<Animator>())
                animator.Advance(Time.deltaTime);
            Triggers();
            Time.realtimeSinceStartup += Time.deltaTime;
            Sweep();
        }

        public static void Focus(bool hasFocus)
        {
            foreach (var script in Scripts())
                Send(script, "OnApplicationFocus", hasFocus);
        }

        internal static IEnumerable<GameObject> Objects() => Roots.SelectMany(r => r.transform.Walk()).Select(t => t.gameObject);

        private static List<Component> Scripts() =>
            Objects().SelectMany(o => o.components).OrderBy(c => ExecutionOrder.GetValueOrDefault(c.GetType())).ToList();

        internal static void Send(Component target, string method, params object[] args)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
        }

        internal static void Awake(Transform root)
        {
            foreach (var script in root.GetComponentsInChildren<Component>())
                Send(script, "Awake");
        }

        /// <summary>Copies the original's whole object under parent; references into its own hierarchy point at the copy's parts.</summary>
        internal static T Clone<T>(T original, Transform parent, bool awake = true) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy((original as GameObject) ?? ((Component)(Object)original).gameObject, map);
            foreach (var component in map.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped))
                            field.SetValue(component, mapped);
            copy.transform.parent = parent;
            if (awake)
                Awake(copy.transform);
            return (T)map[original];
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
            {
                var clone = (Component)component.ShallowCopy();
                clone.gameObject = copy;
                clone.Cloned();
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        private static void Triggers()
        {
            var colliders = Objects().SelectMany(o => o.components.OfType<Collider2D>()).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].bounds.Intersects(colliders[j].bounds))
                        touching.Add((colliders[i], colliders[j]));
            foreach (var (a, b) in touching.Except(Touching).ToList())
                Contact("OnTriggerEnter2D", a, b);
            foreach (var (a, b) in Touching.Except(touching).ToList())
                Contact("OnTriggerExit2D", a, b);
            Touching = touching;
        }

        private static void Contact(string message, Collider2D a, Collider2D b)
        {
            foreach (var script in a.gameObject.components.ToList())
                Send(script, message, b);
            foreach (var script in b.gameObject.components.ToList())
                Send(script, message, a);
        }

        private static void Sweep()
        {
            foreach (var pending in Destroys.Where(d => d.due <= Time.realtimeSinceStartup).ToList())
            {
                Destroys.Remove(pending);
                if (pending.target is GameObject gameObject)
                {
                    gameObject.transform.parent = null;
                    Roots.Remove(gameObject);
                }
                else if (pending.target is Component component)
                    component.gameObject.components.Remove(component);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Set by the host, as the build settings would.</summary>
        public static int sceneCountInBuildSettings = 1;
    }
}
