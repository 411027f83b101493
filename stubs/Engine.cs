// Stand-in for the game engine's own loop: object lifetime, copies, coroutines, scene loads and the frame.
// The scripts never call it; the start (example/) does, as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Netcode;

namespace UnityEngine
{
    public static class Engine
    {
        public const int ScreenWidth = 1920, ScreenHeight = 1080;

        /// <summary>The scene builders by name; the start fills it, as scene files would.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int frame;
        /// <summary>
        /// Time here advances exactly 1/60 s per Frame, so a WaitForSeconds counts frames; Unity
        /// uses real, scaled elapsed time.
        /// </summary>
        internal static float time => frame / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int nextId;
        internal static string activeScene = "", pendingScene;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(int, int), (Collider2D, Collider2D)> touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool building;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int readyFrame;
            public float readyTime;
            public bool endOfFrame, done;
        }

        public static void Reset()
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            pendingDestroy.Clear();
            routines.Clear();
            touching.Clear();
            frame = 0;
            activeScene = "";
            pendingScene = null;
            NetworkManager.Singleton = null;
            Input.Reset();
        }

        /// <summary>Live, active objects, as Find sees them.</summary>
        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && g.activeInHierarchy);

        /// <summary>The components of a type on live, active objects; a removed component has left its object's list.</summary>
        internal static IEnumerable<T> Parts<T>() => Live().SelectMany(g => g.components).OfType<T>();

        /// <summary>Marks a hierarchy made for a scene as an asset: never updated, found or destroyed by a load.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            prefab.asset = true;
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform) MakePrefab(child.gameObject);
        }

        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.persistent).ToList()) Remove(g);
            activeScene = name;
            int first = objects.Count;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            List<GameObject> made = objects.Skip(first).ToList();
            foreach (GameObject g in made) AwakeTree(g);
            if (NetworkManager.Singleton && (NetworkManager.Singleton.IsServer || NetworkManager.Singleton.IsClient))
                foreach (NetworkBehaviour b in made.SelectMany(g => g.components).OfType<NetworkBehaviour>().ToList())
                    Call(b, () => b.OnNetworkSpawn());
        }

        public static void Frame()
        {
            frame++;
            foreach (Component c in Behaviours())
                if (c.awoken && !c.started)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            // Bodies move velocity/60 once per frame, before Update, and no FixedUpdate is sent;
            // Unity moves them in fixed steps, 0.02 s by default, with FixedUpdate before each
            // step.
            foreach (Rigidbody2D body in Parts<Rigidbody2D>().ToList())
                body.transform.position += (Vector3)(body.velocity / 60f);
            Physics2D.Step(touching);
            foreach (Component c in Behaviours()) if (c.started) Send(c, "Update");
            foreach (Routine r in routines.ToList())
                if (!r.endOfFrame && frame >= r.readyFrame && time >= r.readyTime - 1e-5f) Step(r);
            foreach (Component c in Behaviours()) if (c.started) Send(c, "LateUpdate");
            foreach (Routine r in routines.Where(r => r.endOfFrame).ToList())
            {
                r.endOfFrame = false;
                Step(r);
            }
            foreach (Object o in pendingDestroy.ToList()) Remove(o);
            pendingDestroy.Clear();
            routines.RemoveAll(r => r.done);
            if (pendingScene != null) LoadScene(pendingScene);
            Input.EndFrame();
        }

        static IEnumerable<Component> Behaviours() =>
            Live().ToList().SelectMany(g => g.components.ToList()).Where(c => !c.destroyed && c.gameObject.activeInHierarchy);

        internal static void AwakeTree(GameObject g)
        {
            if (building || g.asset || g.destroyed || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList().Where(c => !c.awoken))
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            foreach (Transform child in g.transform) AwakeTree(child.gameObject);
        }

        internal static void SendToObject(GameObject g, string message, object argument)
        {
            if (g.destroyed || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList().Where(c => !c.destroyed)) Send(c, message, argument);
        }

        /// <summary>Calls a message method, private ones too; an exception is printed and the frame goes on.</summary>
        static void Send(Component c, string message, params object[] arguments)
        {
            if (!messages.TryGetValue((c.GetType(), message), out MethodInfo method))
            {
                for (Type t = c.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                messages[(c.GetType(), message)] = method;
            }
            if (method != null) Call(c, () => method.Invoke(c, arguments));
        }

        static void Call(Component c, Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t ? t.InnerException : e;
                Console.WriteLine($"{inner.GetType().Name} in {c.GetType().Name} on {c.gameObject.name}: {inner.Message}");
            }
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
        }

        internal static void StopRoutine(IEnumerator body)
        {
            foreach (Routine r in routines.Where(r => r.body == body)) r.done = true;
        }

        /// <summary>Runs a coroutine to its next yield; it stops with its object.</summary>
        static void Step(Routine r)
        {
            // Here a coroutine ends only when its owner is destroyed; Unity also stops it when the
            // owner's GameObject is deactivated.
            if (r.done || r.owner.destroyed)
            {
                r.done = true;
                return;
            }
            bool more = false;
            Call(r.owner, () => more = r.body.MoveNext());
            if (!more)
            {
                r.done = true;
                return;
            }
            r.readyFrame = frame + 1;
            // Any other yielded value, including a nested coroutine, resumes on the next frame;
            // Unity waits for a yielded Coroutine to finish.
            r.readyTime = r.body.Current is WaitForSeconds wait ? time + wait.seconds : 0;
            r.endOfFrame = r.body.Current is WaitForEndOfFrame;
        }

        /// <summary>Destroys an object and its children, or removes a component; a destroyed object still names its parent.</summary>
        internal static void Remove(Object o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject g = (GameObject)o;
            foreach (Transform child in g.transform) Remove(child.gameObject);
            foreach (Component part in g.components) part.destroyed = true;
            g.transform.parent?.children.Remove(g.transform);
            objects.Remove(g);
        }

        /// <summary>A deep copy with new components; public and serialized fields are copied, references into the copy remapped.</summary>
        internal static GameObject Copy(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Clone(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            Transform t = copy.transform;
            t.SetParent(parent);
            if (parent == null || worldPositionStays)
            {
                t.position = original.transform.position;
                t.angle = original.transform.angle;
            }
            Register(copy);
            AwakeTree(copy);
            return copy;
        }

        static void Register(GameObject g)
        {
            objects.Add(g);
            foreach (Transform child in g.transform) Register(child.gameObject);
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, false) { tag = original.tag, layer = original.layer, active = original.activeSelf };
            Transform from = original.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localAngle = from.localAngle;
            to.localScale = from.localScale;
            map[original] = copy;
            map[from] = to;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(made);
                map[c] = made;
            }
            foreach (Transform child in from) Clone(child.gameObject, map).transform.SetParent(to);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every public or SerializeField field is copied as it is, so a List, Dictionary,
            // plain object or NonSerialized public field is shared with the original. Unity's
            // Instantiate skips NonSerialized and dictionary fields and gives the copy its own
            // lists and serializable objects.
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                Array result = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array.GetValue(i), map), i);
                return result;
            }
            return value;
        }
    }
}
