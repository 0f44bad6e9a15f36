// Stand-in for the Unity engine (namespace UnityEngine): a plain replacement, written from what
// the game's scripts call, so that they run outside Unity. It is not Unity: objects, components
// and their messages, a frame loop (EngineHost), plain physics, input, time, PlayerPrefs in a
// file, and audio that prints what it plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => EngineHost.Copy(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => EngineHost.Copy(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = EngineHost.Copy(original, null, false);
            Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }
        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (obj != null) EngineHost.destroys.Add((obj, t));
        }
        // Components on active objects only, in a T[] for the caller's cast.
        public static Object[] FindObjectsOfType(Type type)
        {
            Component[] found = EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
            Array result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineHost.objects.Add(this);
        }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            EngineHost.Refresh(this);
        }
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            EngineHost.Refresh(this);
            return component;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        // For the host: the first live object of that name, inactive ones too.
        public static GameObject Find(string name) => EngineHost.objects.FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                EngineHost.Refresh(gameObject);
            }
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal float wait;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onState, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        // Runs to its first yield at once; a WaitForSeconds waits in game time.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine };
            if (Step(c)) coroutines.Add(c);
            return c;
        }
        public void StopCoroutine(IEnumerator routine) => coroutines.RemoveAll(c => c.routine == routine);
        static bool Step(Coroutine c)
        {
            if (!c.routine.MoveNext()) return false;
            // Any yield other than WaitForSeconds waits one frame; unlike Unity, a yielded
            // coroutine or IEnumerator is not waited for.
            c.wait = c.routine.Current is WaitForSeconds w ? w.seconds : 0;
            return true;
        }
        internal void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c)) continue;
                c.wait -= Time.deltaTime;
                if (c.wait > 0.0001f) continue;
                if (!Step(c)) coroutines.Remove(c);
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>
    /// Has no scale, unlike Unity's Transform: positions, rotations and box bounds act as if every
    /// scale were one.
    /// </summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        // Keeps the world place.
        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            SetParentLocal(newParent);
            position = p;
            rotation = r;
            EngineHost.Refresh(gameObject);
        }
        internal void SetParentLocal(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag;
        public bool useGravity = true, isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1;
            float m = mode == ForceMode.Force || mode == ForceMode.Impulse ? mass : 1;
            velocity += force * (dt / m);
        }
        // Plain physics: no torque.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        // The axis-aligned box around the turned box.
        public override Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 x = (r * Vector3.right * size.x).Abs(), y = (r * Vector3.up * size.y).Abs(), z = (r * Vector3.forward * size.z).Abs();
                return new Bounds(transform.position + r * center, x + y + z);
            }
        }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public static class Time
    {
        public static float deltaTime, timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { None, Space, Escape, A, D, R, S, W, LeftShift, RightShift }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
        internal static HashSet<int> clicks = new HashSet<int>(), nextClicks = new HashSet<int>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetMouseButtonDown(int button) => clicks.Contains(button);
        internal static void BeginFrame()
        {
            (down, nextDown) = (nextDown, new HashSet<KeyCode>());
            (up, nextUp) = (nextUp, new HashSet<KeyCode>());
            (clicks, nextClicks) = (nextClicks, new HashSet<int>());
            held.UnionWith(down);
            held.ExceptWith(up);
        }
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // Settable by the host.
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BusGame");
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting, whereas Unity's player then shuts down; here the process goes on
        /// and the host's loop stops on the event.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
        public static void OpenURL(string url) => Console.WriteLine("open " + url);
    }

    // Kept as JSON in a file under persistentDataPath, written at once.
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Read() => File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue) => Read().TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetString(string key, string value)
        {
            Dictionary<string, string> all = Read();
            all[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }
    }

    // The public fields, through System.Text.Json.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // Reads into a fresh object and copies every public field back, so a field missing
            // from the JSON takes the fresh object's initial value, such as a new empty allUnlock,
            // where Unity's FromJsonOverwrite keeps the current value.
            object read = JsonSerializer.Deserialize(json, objectToOverwrite.GetType(), options);
            foreach (FieldInfo f in objectToOverwrite.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                f.SetValue(objectToOverwrite, f.GetValue(read));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class AudioClip : Object
    {
        public float length;
        // A silent clip.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    public class AudioSource : Behaviour
    {
        float level = 1;
        public AudioClip clip;
        public float volume { get => level; set => level = Math.Clamp(value, 0, 1); }
        public void Play() => Console.WriteLine("play " + clip?.name + " " + volume.ToString("0.###", CultureInfo.InvariantCulture));
    }

    public class Camera : Behaviour { }

    // Nothing is animated here.
    public class Animator : Behaviour
    {
        public void SetInteger(string name, int value) { }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    // A blank sprite.
    public class Sprite : Object { }

    // The host's side: building a scene, running frames, input, clearing.
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;

        public static IReadOnlyList<GameObject> Objects => objects;

        // Objects made inside build wake only when it is done, roots in the order they were made.
        public static void Load(Action build)
        {
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parent == null) Refresh(g);
        }

        public static void Clear()
        {
            foreach (GameObject g in objects.ToArray()) MarkDestroyed(g);
            destroys.Clear();
            contacts.Clear();
            Input.held.Clear();
            Input.BeginFrame();
            Time.timeScale = 1;
        }

        public static void Press(KeyCode key) => Input.nextDown.Add(key);
        public static void Release(KeyCode key) => Input.nextUp.Add(key);
        public static void Click(int button) => Input.nextClicks.Add(button);

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / 0.02f); i++) Frame();
        }

        public static void Frame()
        {
            Input.BeginFrame();
            Time.deltaTime = 0.02f * Time.timeScale;
            // Unity runs FixedUpdate as often as scaled time needs; here one FixedUpdate and one
            // physics step of the unscaled fixedDeltaTime run per frame whenever timeScale is
            // above zero, so at timeScale 0.5 a frame advances game time by 0.01 but physics by
            // 0.02.
            if (Time.timeScale > 0)
            {
                Each("FixedUpdate");
                Physics();
            }
            foreach (MonoBehaviour m in Live())
                if (!m.started && Alive(m))
                {
                    m.started = true;
                    Send(m, "Start");
                }
            Each("Update");
            // Coroutines run only while their behaviour is enabled; in Unity, disabling a
            // MonoBehaviour does not pause them, and only deactivating or destroying its object
            // stops them.
            foreach (MonoBehaviour m in Live()) if (Alive(m)) m.RunCoroutines();
            Each("LateUpdate");
            foreach ((Object obj, float time) d in destroys.ToArray())
            {
                destroys.Remove(d);
                if (d.time - Time.deltaTime > 0.0001f) destroys.Add((d.obj, d.time - Time.deltaTime));
                else DestroyNow(d.obj);
            }
        }

        static MonoBehaviour[] Live() => Object.FindObjectsOfType<MonoBehaviour>();
        static bool Alive(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;
        static void Each(string message)
        {
            foreach (MonoBehaviour m in Live()) if (Alive(m)) Send(m, message);
        }

        // Awake once when first active, OnEnable and OnDisable on each change; coroutines end
        // when the object goes inactive.
        internal static void Refresh(GameObject g)
        {
            if (loading || g.destroyed) return;
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray())
            {
                if (g.activeInHierarchy && !m.awoken)
                {
                    m.awoken = true;
                    Send(m, "Awake");
                }
                bool on = g.activeInHierarchy && m.enabled && !m.destroyed;
                if (on != m.onState)
                {
                    m.onState = on;
                    Send(m, on ? "OnEnable" : "OnDisable");
                }
                if (!g.activeInHierarchy) m.coroutines.Clear();
            }
            foreach (Transform child in g.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Send(MonoBehaviour m, string name, params object[] args)
        {
            if (!messages.TryGetValue((m.GetType(), name), out MethodInfo method))
            {
                for (Type t = m.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                messages[(m.GetType(), name)] = method;
            }
            try { method?.Invoke(m, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static void SendAll(GameObject g, string name, object arg)
        {
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray()) if (Alive(m)) Send(m, name, arg);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject g = obj as GameObject;
            if (g == null)
            {
                obj.destroyed = true;
                if (obj is Component c) c.gameObject.components.Remove(c);
                return;
            }
            Disable(g);
            g.transform.SetParentLocal(null);
            MarkDestroyed(g);
        }
        static void Disable(GameObject g)
        {
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>())
                if (m.onState)
                {
                    m.onState = false;
                    Send(m, "OnDisable");
                }
            foreach (Transform child in g.transform.children.ToArray()) Disable(child.gameObject);
        }
        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (Component c in g.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour m) m.coroutines.Clear();
            }
            foreach (Transform child in g.transform.children) MarkDestroyed(child.gameObject);
        }

        // Plain physics: bodies move by their velocity, gravity pulls, nothing sinks below y = 0;
        // overlapping boxes send trigger and collision messages.
        static void Physics()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += new Vector3(0, -9.81f, 0) * dt;
                body.velocity *= Math.Max(0, 1 - body.drag * dt);
                Vector3 p = body.transform.position + body.velocity * dt;
                if (p.y < 0)
                {
                    p.y = 0;
                    body.velocity.y = Math.Max(0, body.velocity.y);
                }
                body.transform.position = p;
            }
            Collider[] colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    bool isNew = !contacts.Contains((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        SendAll(a.gameObject, isNew ? "OnTriggerEnter" : "OnTriggerStay", b);
                        SendAll(b.gameObject, isNew ? "OnTriggerEnter" : "OnTriggerStay", a);
                    }
                    else if (isNew)
                    {
                        // Only messages: unlike Unity, overlapping bodies are not pushed apart or
                        // bounced, so a bus drives through a traffic car and only y = 0 holds
                        // bodies up.
                        SendAll(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
                        SendAll(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            foreach ((Collider a, Collider b) in contacts)
                if (!now.Contains((a, b)) && a != null && b != null && (a.isTrigger || b.isTrigger))
                {
                    SendAll(a.gameObject, "OnTriggerExit", b);
                    SendAll(b.gameObject, "OnTriggerExit", a);
                }
            contacts = now;
        }

        // Copies the whole tree with every component and its fields, and points references into
        // the original tree (fields, arrays, lists) at the copies; the copy wakes at once.
        internal static T Copy<T>(T original, Transform parent, bool inPlace) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> made = new List<Component>();
            GameObject copy = CopyTree(source, map, made);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParentLocal(parent);
            if (inPlace)
            {
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }
            foreach (Component c in made)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.FieldType.IsValueType) f.SetValue(c, Remap(f.GetValue(c), map));
            foreach (MonoBehaviour m in made.OfType<MonoBehaviour>())
            {
                m.awoken = m.onState = m.started = false;
                m.coroutines = new List<Coroutine>();
            }
            Refresh(copy);
            return (T)map[original];
        }
        static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<Component> made)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, private ones too, where Unity copies only
                // serialized fields; and below, only Objects, arrays of Objects and generic lists
                // are remapped or copied, so other arrays, dictionaries and plain class objects
                // stay shared with the original.
                Component clone = c.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
                made.Add(clone);
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map, made).transform.SetParentLocal(copy.transform);
            return copy;
        }
        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out object c) ? c : value;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array b = (Array)a.Clone();
                for (int i = 0; i < b.Length; i++) b.SetValue(Remap(b.GetValue(i), map), i);
                return b;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
