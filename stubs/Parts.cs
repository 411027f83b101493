// Stand-in for the game engine's UnityEngine parts: camera, renderers, sound, animator and 2D physics.
// They hold their state; nothing is drawn or played. Physics is axis-aligned boxes only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>Orthographic: the screen's centre is the camera's x, y; its 1080 pixels of height span 2 × orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Engine.ScreenHeight;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Engine.ScreenWidth / 2f) * unitsPerPixel, c.y + (position.y - Engine.ScreenHeight / 2f) * unitsPerPixel, c.z + position.z);
        }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// The body is empty, so nothing sounds, unlike Unity, which plays the source's clip.
        /// </summary>
        public void Play() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        /// <summary>
        /// Any name is stored here; Unity sets only parameters defined on the controller and warns
        /// otherwise.
        /// </summary>
        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out int value) ? value : 0;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>The z angle of its object.</summary>
        public float rotation { get => transform.angle; set => transform.angle = value; }

        /// <summary>A force over one physics step of 0.02 s on a mass of 1.</summary>
        public void AddForce(Vector2 force) => velocity += force * 0.02f;
    }

    public abstract class Collider2D : Behaviour
    {
        internal abstract (Vector2 min, Vector2 max) Box();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>The world box that holds the turned and scaled box.</summary>
        internal override (Vector2 min, Vector2 max) Box()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 half = Vector3.Rotate(new Vector3(size.x * scale.x / 2, 0, 0), transform.angle);
            Vector3 side = Vector3.Rotate(new Vector3(0, size.y * scale.y / 2, 0), transform.angle);
            Vector2 extent = new Vector2(Math.Abs(half.x) + Math.Abs(side.x), Math.Abs(half.y) + Math.Abs(side.y));
            // The centre is the object's position, with no offset, unlike Unity's BoxCollider2D,
            // which shifts by its offset.
            Vector2 centre = transform.position;
            return (centre - extent, centre + extent);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };

        /// <summary>
        /// An unknown name becomes a new layer here; Unity returns -1 for it.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public static class Physics2D
    {
        /// <summary>The nearest box on those layers that the segment meets; a box that holds the origin counts.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            // Only the collider is filled here; Unity's hit also carries point, normal and
            // distance.
            RaycastHit2D hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (Collider2D c in Engine.Parts<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                var (min, max) = c.Box();
                float enter = 0, exit = distance;
                if (Slab(origin.x, d.x, min.x, max.x, ref enter, ref exit) && Slab(origin.y, d.y, min.y, max.y, ref enter, ref exit) && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit;
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-6f) return o > min && o < max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        /// <summary>Sends OnTriggerEnter2D on the first frame of an overlap and OnTriggerExit2D when it ends; touching edges do not overlap.</summary>
        internal static void Step(Dictionary<(int, int), (Collider2D, Collider2D)> touching)
        {
            // Every overlapping pair gets trigger messages here. Unity sends them only when one
            // collider is a trigger and a Rigidbody2D is involved.
            List<Collider2D> colliders = Engine.Parts<Collider2D>().ToList();
            var boxes = colliders.Select(c => c.Box()).ToList();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (Overlap(boxes[i], boxes[j]))
                        now[(colliders[i].id, colliders[j].id)] = (colliders[i], colliders[j]);
            foreach (var pair in touching.Where(p => !now.ContainsKey(p.Key)).ToList())
            {
                touching.Remove(pair.Key);
                Send(pair.Value, "OnTriggerExit2D");
            }
            foreach (var pair in now.Where(p => !touching.ContainsKey(p.Key)).ToList())
            {
                touching[pair.Key] = pair.Value;
                Send(pair.Value, "OnTriggerEnter2D");
            }
        }

        static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
            a.max.x - b.min.x > 1e-4f && b.max.x - a.min.x > 1e-4f && a.max.y - b.min.y > 1e-4f && b.max.y - a.min.y > 1e-4f;

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            Engine.SendToObject(pair.a.gameObject, message, pair.b);
            Engine.SendToObject(pair.b.gameObject, message, pair.a);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }
}
