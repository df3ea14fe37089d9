// Stand-in for the Unity engine (not Unity's code): the frame loop, scenes, coroutines, plain physics,
// input and the small static services that the game's scripts call. Host's public members are what
// the example, acting as the engine's loader, uses to drive it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
        internal static readonly List<(string name, System.Action build)> scenes = new List<(string, System.Action)>();
        internal static int activeScene = -1, frame;
        internal static int? pendingScene;
        /// <summary>Set by Application.Quit: the host's run ends.</summary>
        public static bool quit;

        /// <summary>Forgets every scene, object, saved value and resource.</summary>
        public static void Reset()
        {
            objects.Clear(); destroys.Clear(); coroutines.Clear(); started.Clear(); contacts.Clear(); scenes.Clear();
            activeScene = -1; frame = 0; pendingScene = null; quit = false;
            PlayerPrefs.DeleteAll();
            Resources.items.Clear();
            Input.Clear();
        }

        /// <summary>Adds a scene to the build list; build makes its objects when it loads.</summary>
        public static void AddScene(string name, System.Action build) => scenes.Add((name, build));

        /// <summary>Takes a hierarchy out of the scene, so that it serves only as an original to copy.</summary>
        public static GameObject Prefab(GameObject root)
        {
            objects.Remove(root);
            foreach (var child in root.transform.children) Prefab(child.gameObject);
            return root;
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && g.activeInHierarchy);

        public static void Frame()
        {
            if (pendingScene != null) LoadPending();
            frame++;
            var behaviours = Live().SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.enabled).ToList();
            foreach (var b in behaviours)
                if (Alive(b) && started.Add(b)) Send(b, "Start");
            foreach (var b in behaviours)
                if (Alive(b)) Send(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (Due(c.at) && coroutines.Remove(c) && !c.owner.destroyed && !c.owner.gameObject.destroyed)
                    Step(c.owner, c.routine);
            Physics();
            Input.Clear();
            foreach (var d in destroys.Where(d => Due(d.at)).ToList())
            {
                destroys.Remove(d);
                Kill(d.obj);
            }
        }

        /// <summary>Whether game time has reached at, allowing for float rounding of the summed steps.</summary>
        static bool Due(float at) => Time.time + 1e-4f >= at;

        static bool Alive(Behaviour b) => !b.destroyed && !b.gameObject.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>Calls a script's message; what it throws is logged and the frame goes on.</summary>
        static void Send(object target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }

        /// <summary>Runs a coroutine to its next yield, and has it resumed after that wait.</summary>
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (!routine.MoveNext()) return;
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
                return;
            }
            var wait = routine.Current is WaitForSeconds w ? w.seconds : Time.deltaTime / 2;
            coroutines.Add((owner, routine, Time.time + wait));
        }

        static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            obj.destroyed = true;
            if (obj is Component c) c.gameObject.components.Remove(c);
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
                foreach (var component in g.components) component.destroyed = true;
                g.transform.Attach(null);
                objects.Remove(g);
            }
        }

        static void LoadPending()
        {
            foreach (var g in objects) g.destroyed = true;
            objects.Clear(); destroys.Clear(); coroutines.Clear(); contacts.Clear();
            activeScene = pendingScene.Value;
            pendingScene = null;
            scenes[activeScene].build();
        }

        /// <summary>
        /// Moves each free rigidbody by its velocity; a box that newly overlaps another sends
        /// OnTriggerEnter or OnCollisionEnter to the behaviours on the moving object.
        /// </summary>
        static void Physics()
        {
            var moved = new List<Rigidbody>();
            foreach (var rb in Live().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (rb.isKinematic || rb.constraints != RigidbodyConstraints.None) continue;
                if (rb.useGravity) rb.velocity += new Vector3(0f, -9.81f * Time.deltaTime, 0f);
                rb.transform.position += rb.velocity * Time.deltaTime;
                moved.Add(rb);
            }
            var boxes = Live().SelectMany(g => g.components.OfType<BoxCollider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var rb in moved)
                foreach (var box in boxes.Where(b => b.gameObject == rb.gameObject))
                    foreach (var other in boxes)
                    {
                        if (other.gameObject == box.gameObject || !box.enabled || !other.enabled || !box.Overlaps(other)) continue;
                        if (!now.Add((box, other)) || contacts.Contains((box, other))) continue;
                        foreach (var script in rb.gameObject.components.OfType<MonoBehaviour>().ToList())
                            if (box.isTrigger || other.isTrigger) Send(script, "OnTriggerEnter", other);
                            else Send(script, "OnCollisionEnter", new Collision { collider = other });
                    }
            contacts = now;
        }
    }

    public static class Time
    {
        /// <summary>One fixed step.</summary>
        public static float deltaTime => 0.02f;
        public static float time => Host.frame * deltaTime;
    }

    public enum KeyCode
    {
        D = 100,
        Escape = 27
    }

    /// <summary>What the host pressed counts in the one frame that follows.</summary>
    public static class Input
    {
        static bool mouseDown;
        static KeyCode? keyDown;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKeyDown(KeyCode key) => keyDown == key;

        /// <summary>Host side: presses the mouse at screen pixel (x, y).</summary>
        public static void Tap(float x, float y)
        {
            mouseDown = true;
            mousePosition = new Vector3(x, y, 0f);
        }

        /// <summary>Host side: presses a key.</summary>
        public static void Press(KeyCode key) => keyDown = key;

        internal static void Clear()
        {
            mouseDown = false;
            keyDown = null;
        }
    }

    /// <summary>Saved values, kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key) => values.TryGetValue(key, out var value) ? value : 0;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> items = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => items.TryGetValue(path, out var item) ? item as T : null;

        /// <summary>Host side: what Load returns for path.</summary>
        public static void Add(string path, Object item) => items[path] = item;
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Host.quit = true;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => min >= max ? min : random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>A load switches scenes at the start of the next frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            int index = Host.scenes.FindIndex(s => s.name == sceneName);
            if (index < 0) Debug.Log("Scene '" + sceneName + "' is not in the build list");
            else Host.pendingScene = index;
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(Host.scenes[sceneBuildIndex].name);

        public static Scene GetActiveScene() => new Scene { name = Host.scenes[Host.activeScene].name, buildIndex = Host.activeScene };
    }
}
