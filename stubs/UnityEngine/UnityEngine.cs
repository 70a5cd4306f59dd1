// Stands in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only the members
// that the game calls, with a plain player loop, coroutines, scene loading, box physics and input that the host
// feeds through Engine. What only a device shows (a sound, a vibration, particles, an opened page) is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: runs frames, feeds touches, keys and the phone's pause, and quits.
    /// </summary>
    public static class Engine
    {
        /// <summary>The scenes that the host can build, by name.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> starting = new List<MonoBehaviour>();
        internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
        internal static List<GameObject> destroying = new List<GameObject>();
        internal static string loading;
        internal static float time;
        internal static event Action frame;
        static List<Touch> touches = new List<Touch>();
        static List<KeyCode> keysUp = new List<KeyCode>();

        public static void Touch(Vector2 delta) => touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = delta });

        public static void KeyUp(KeyCode key) => keysUp.Add(key);

        public static bool HasCoroutines(MonoBehaviour owner) => routines.Any(r => r.owner == owner);

        /// <summary>
        /// One frame: pending Starts, then Updates, then coroutines and tweens; destroys and a scene load come last.
        /// </summary>
        public static void Frame(float seconds)
        {
            time += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            (Input.touches, touches) = (touches, new List<Touch>());
            (Input.keysUp, keysUp) = (keysUp, new List<KeyCode>());

            foreach (var behaviour in starting.Where(b => b.isActiveAndEnabled).ToArray())
            {
                starting.Remove(behaviour);
                behaviour.Send("Start");
            }

            foreach (var behaviour in Behaviours().Where(b => b.isActiveAndEnabled && !starting.Contains(b)).ToArray())
            {
                behaviour.Send("Update");
            }

            foreach (var entry in routines.ToArray())
            {
                // Every resume runs one step per frame whatever was yielded; Unity honours yield
                // instructions such as WaitForSeconds, while here any yielded value waits exactly
                // one frame.
                if (routines.Contains(entry) && !entry.routine.MoveNext()) routines.Remove(entry);
            }

            frame?.Invoke();
            destroying.ToList().ForEach(Remove);
            destroying.Clear();

            if (loading != null) Load();
        }

        public static void Pause(bool paused)
        {
            foreach (var behaviour in Behaviours().ToArray()) behaviour.Send("OnApplicationPause", paused);
        }

        /// <summary>
        /// Raises Application.quitting and destroys every object, so that a new run starts clean.
        /// </summary>
        public static void Quit()
        {
            Application.Quit();
            objects.ToList().ForEach(Remove);
            Time.timeScale = 1;
        }

        static IEnumerable<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>());

        static void Load()
        {
            var name = loading;
            loading = null;

            if (!scenes.TryGetValue(name, out var build))
            {
                Console.WriteLine($"[error] scene '{name}' is not in the build");
                return;
            }

            objects.Where(o => !o.kept).ToList().ForEach(Remove);
            build();
        }

        static void Remove(GameObject gameObject)
        {
            if (!objects.Remove(gameObject)) return;

            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>())
            {
                // Only OnDisable is sent; Unity also calls OnDestroy on each behaviour of a
                // destroyed object.
                if (behaviour.isActiveAndEnabled) behaviour.Send("OnDisable");
                starting.Remove(behaviour);
                routines.RemoveAll(r => r.owner == behaviour);
            }
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Takes only a GameObject: a component fails the cast with InvalidCastException, where
        /// Unity would remove just that component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroying.Add((GameObject)obj);

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Only the flag changes; unlike Unity, no OnEnable or OnDisable is sent and running
        /// coroutines keep going.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Adds the component; a behaviour gets Awake and OnEnable at once, and Start in the next frame.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);

            if (component is MonoBehaviour behaviour)
            {
                Engine.starting.Add(behaviour);
                // Awake and OnEnable run even on an inactive object, where Unity defers them until
                // the object becomes active.
                behaviour.Send("Awake");
                behaviour.Send("OnEnable");
            }

            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        internal bool isActiveAndEnabled => enabled && gameObject.activeSelf;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine up to its first yield; the engine resumes it at the end of every frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.routines.Add((this, routine));
        }

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);

        internal void Send(string message, params object[] args)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (method?.Invoke(this, args) is IEnumerator routine) StartCoroutine(routine);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 localPosition
        {
            // With no parenting here, local and world position are the same field.
            get => position;
            set => position = value;
        }
    }

    public class Collider : Behaviour
    {
    }

    public class BoxCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 position => transform.position;

        /// <summary>
        /// Moves the transform at once; Unity applies MovePosition in the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Material : Object
    {
        public Color color;
    }

    public class Camera : Behaviour
    {
        public float aspect;
    }

    public class ParticleSystem : Component
    {
        public void Play() => Console.WriteLine("[particles] " + gameObject.name);
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;
        float end;

        public bool isPlaying => Engine.time < end;

        public void Play()
        {
            end = Engine.time + clip.length;
            if (!mute) Console.WriteLine($"[sound] {clip.name} {volume:0.##}");
        }
    }

    public class Sprite : Object
    {
    }

    public class SerializeField : Attribute
    {
    }

    public class WaitForEndOfFrame
    {
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 left => new Vector2(-1, 0);
    }

    /// <summary>
    /// Record equality compares components exactly, while Unity's == on Vector3 treats nearly equal
    /// vectors as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z = 0)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color black => new Color(0, 0, 0);
    }

    public record struct Ray(Vector3 origin, Vector3 direction);

    public struct RaycastHit
    {
        public Collider collider;
    }

    /// <summary>
    /// Box colliders of unit size scaled by their transform; disabled colliders and inactive objects are skipped.
    /// </summary>
    public static class Physics
    {
        static IEnumerable<(Collider collider, Vector3 min, Vector3 max)> Boxes() =>
            from o in Engine.objects
            where o.activeSelf
            from c in o.components.OfType<BoxCollider>()
            where c.enabled
            select ((Collider)c, o.transform.position - o.transform.localScale * 0.5f, o.transform.position + o.transform.localScale * 0.5f);

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Boxes()
            .Where(b => (new Vector3(Math.Clamp(position.x, b.min.x, b.max.x), Math.Clamp(position.y, b.min.y, b.max.y), Math.Clamp(position.z, b.min.z, b.max.z)) - position).magnitude <= radius)
            .Select(b => b.collider).ToArray();

        /// <summary>
        /// The nearest box along the ray; a box that holds the ray's origin is not hit.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            var nearest = float.PositiveInfinity;

            foreach (var (collider, min, max) in Boxes())
            {
                var (enter, exit, inside) = (0f, float.PositiveInfinity, true);
                var axes = new[] { (ray.origin.x, ray.direction.x, min.x, max.x), (ray.origin.y, ray.direction.y, min.y, max.y), (ray.origin.z, ray.direction.z, min.z, max.z) };

                foreach (var (origin, direction, low, high) in axes)
                {
                    inside &= origin > low && origin < high;
                    var (t1, t2) = ((low - origin) / direction, (high - origin) / direction);
                    if (direction == 0) (t1, t2) = origin < low || origin > high ? (-1f, -1f) : (0f, float.PositiveInfinity);
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }

                if (!inside && enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = collider;
                }
            }

            return hit.collider != null;
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        /// <summary>
        /// A fixed tolerance of 1e-6; Unity scales its tolerance with the size of the values, so
        /// large numbers compare differently.
        /// </summary>
        public static bool Approximately(float a, float b) => MathF.Abs(a - b) < 1e-6f;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum TouchPhase
    {
        Moved
    }

    public enum KeyCode
    {
        Escape
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    /// <summary>
    /// Touches and key releases that the host put into this frame; a phone has no mouse.
    /// </summary>
    public static class Input
    {
        internal static List<Touch> touches = new List<Touch>();
        internal static List<KeyCode> keysUp = new List<KeyCode>();

        public static int touchCount => touches.Count;
        public static Vector3 mousePosition => Vector3.zero;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetMouseButton(int button) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static string identifier => "com.example.puzzle";
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), identifier);
        public static event Action quitting;

        public static void OpenURL(string url) => Console.WriteLine("[open] " + url);

        internal static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json also writes public properties, which Unity's JsonUtility skips because
        /// it handles only serializable fields.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public float fillAmount;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.loading = sceneName;
    }
}
