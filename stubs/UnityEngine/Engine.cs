// Stand-in for the engine (UnityEngine), which can't be had here: the scene, the frame loop that
// runs the scripts and a plain physics step. The example and the tests drive it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled seconds of the current frame, and scaled seconds since the start.</summary>
        public static float deltaTime, time, timeScale = 1f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Input
    {
        /// <summary>Set by the host between frames: button 0 held, and where, in screen pixels.</summary>
        public static bool held;
        public static Vector3 mousePosition;

        private static bool wasHeld, down, up;

        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
        }

        public static bool GetMouseButtonDown(int button) => down;

        public static bool GetMouseButtonUp(int button) => up;

        public static bool GetMouseButton(int button) => held;
    }

    public static class Application
    {
        /// <summary>Where saved data goes; the host may point it at a folder of its choosing.</summary>
        public static string persistentDataPath = AppContext.BaseDirectory;

        public static event Action quitting;

        /// <summary>
        /// Here Quit only raises quitting and the program carries on; in a Unity player it closes
        /// the application.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Engine
    {
        /// <summary>
        /// Every frame is exactly one fixed step of 0.02 scaled seconds, so FixedUpdate runs once
        /// per Update, unlike Unity, where a frame may hold zero or several fixed steps.
        /// </summary>
        public const float FrameSeconds = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int frame;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
            public int frame;
        }

        /// <summary>A new start: the last scene and its state are gone.</summary>
        public static void Reset()
        {
            Application.Quit();
            foreach (var g in objects.ToList())
                Remove(g);
            doomed.Clear();
            routines.Clear();
            contacts.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Input.held = false;
            Input.BeginFrame();
            AudioListener.pause = false;
            Handheld.vibrations = 0;
            SceneManagement.SceneManager.loadedScene = null;
        }

        /// <summary>Keeps the object as a prefab: out of the scene, for Instantiate to clone.</summary>
        public static GameObject Prefab(GameObject g)
        {
            objects.Remove(g);
            foreach (Transform child in g.transform.children)
                Prefab(child.gameObject);
            return g;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameSeconds); i++)
                Frame();
        }

        public static void Frame()
        {
            frame++;
            Input.BeginFrame();
            Time.deltaTime = FrameSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            var live = Components<MonoBehaviour>().ToList();
            foreach (var b in live.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            if (Time.timeScale > 0)
            {
                foreach (var b in live)
                    Call(b, "FixedUpdate");
                Physics(Time.deltaTime);
            }
            foreach (var b in live)
                Call(b, "Update");
            foreach (var r in routines.ToList())
            {
                if (r.owner.destroyed)
                    routines.Remove(r);
                else if (r.frame < frame && Time.time >= r.resumeAt && !Advance(r))
                    routines.Remove(r);
            }
            foreach (var anim in Components<Animator>().ToList())
            {
                Send(anim.gameObject, "OnAnimatorIK", 0);
                anim.SendDueEvents();
            }
            foreach (var g in doomed)
                Remove(g);
            doomed.Clear();
        }

        internal static IEnumerable<GameObject> Active() => objects.Where(g => g.activeInHierarchy);

        /// <summary>The components of active objects; behaviours only when enabled.</summary>
        internal static IEnumerable<T> Components<T>() =>
            Active().SelectMany(g => g.components).OfType<T>().Where(c => !(c is Behaviour b) || b.enabled);

        internal static void Destroy(GameObject g) => doomed.Add(g);

        private static void Remove(GameObject g)
        {
            foreach (var child in g.transform.children.ToList())
                Remove(child.gameObject);
            g.transform.SetParent(null);
            objects.Remove(g);
            g.destroyed = true;
            foreach (var c in g.components)
                c.destroyed = true;
        }

        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, parent, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var clone))
                            f.SetValue(c, clone);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        private static GameObject CopyTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.transform.parent is null ? g.name + "(Clone)" : g.name)
            {
                tag = g.tag,
                active = g.active
            };
            map[g] = copy;
            map[g.transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localRotation = g.transform.localRotation;
            foreach (var c in g.components.Skip(1))
            {
                var k = c.Copy();
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (var child in g.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Advance(r))
                routines.Add(r);
        }

        /// <summary>Runs the routine to its next yield; false once it has ended.</summary>
        private static bool Advance(Routine r)
        {
            try
            {
                if (!r.body.MoveNext())
                    return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false;
            }
            r.frame = frame;
            // Any yield other than WaitForSeconds resumes on the next frame; Unity instead waits
            // for a yielded coroutine or IEnumerator to finish.
            r.resumeAt = Time.time + (r.body.Current is WaitForSeconds w ? w.seconds : 0);
            return true;
        }

        /// <summary>Calls the named method, private ones included, on the object's live behaviours
        /// that have started.</summary>
        internal static void Send(GameObject g, string method, object arg)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                Call(b, method, arg);
        }

        private static void Call(MonoBehaviour b, string method, object arg = null)
        {
            // Collision and trigger messages are dropped for disabled behaviours here, while Unity
            // still sends them to disabled MonoBehaviours.
            if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy || !b.started && method != "Start")
                return;
            var key = (b.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, a script's exception is logged and the frame goes on.
                Console.Error.WriteLine(e.InnerException);
            }
        }

        /// <summary>
        /// Bodies move by their velocity, slowed by drag; colliders are world axis-aligned boxes.
        /// Overlaps with a trigger send OnTriggerEnter once and OnTriggerStay each step; solid
        /// pairs send OnCollisionEnter once, and a body in a collider without a Rigidbody is
        /// pushed out along the shallowest axis with that axis of its velocity reversed.
        /// </summary>
        private static void Physics(float dt)
        {
            foreach (var rb in Components<Rigidbody>().Where(rb => !rb.isKinematic))
            {
                rb.velocity = rb.velocity * MathF.Max(0, 1 - rb.drag * dt);
                var step = rb.velocity * dt;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0)
                    step.y = 0;
                rb.transform.position = rb.transform.position + step;
            }
            var colliders = Components<Collider>().Where(c => c.enabled).Select(c => (c, rb: c.GetComponent<Rigidbody>())).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, ra) = colliders[i];
                    var (b, rb) = colliders[j];
                    if (ra is null && rb is null || ReferenceEquals(a.gameObject, b.gameObject) || !Overlap(a, b))
                        continue;
                    bool enter = !contacts.Contains((a, b));
                    now.Add((a, b));
                    now.Add((b, a));
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (enter)
                        {
                            Send(a.gameObject, "OnTriggerEnter", b);
                            Send(b.gameObject, "OnTriggerEnter", a);
                        }
                        Send(a.gameObject, "OnTriggerStay", b);
                        Send(b.gameObject, "OnTriggerStay", a);
                        continue;
                    }
                    if (ra is null)
                        PushOut(rb, b, a);
                    else if (rb is null)
                        PushOut(ra, a, b);
                    if (enter)
                    {
                        Send(a.gameObject, "OnCollisionEnter", new Collision(b));
                        Send(b.gameObject, "OnCollisionEnter", new Collision(a));
                    }
                }
            }
            // No OnTriggerExit or OnCollisionExit is ever sent, unlike Unity, and two Rigidbodies
            // that overlap are only reported, never pushed apart.
            contacts = now;
        }

        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 d = a.transform.position - b.transform.position, e = a.Extents + b.Extents;
            return MathF.Abs(d.x) < e.x && MathF.Abs(d.y) < e.y && MathF.Abs(d.z) < e.z;
        }

        private static void PushOut(Rigidbody body, Collider own, Collider wall)
        {
            if (body.isKinematic)
                return;
            Vector3 d = own.transform.position - wall.transform.position, e = own.Extents + wall.Extents;
            int axis = 0;
            for (int i = 1; i < 3; i++)
                if (e[i] - MathF.Abs(d[i]) < e[axis] - MathF.Abs(d[axis]))
                    axis = i;
            float side = d[axis] < 0 ? -1 : 1;
            var pos = body.transform.position;
            pos[axis] += side * (e[axis] - MathF.Abs(d[axis]));
            body.transform.position = pos;
            var v = body.velocity;
            if (v[axis] * side < 0)
                v[axis] = -v[axis];
            body.velocity = v;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The name of the scene last loaded; scenes themselves are not written.</summary>
        public static string loadedScene;

        public static void LoadScene(string sceneName) => loadedScene = sceneName;
    }
}
