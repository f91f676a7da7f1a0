// Stand-in for Unity's 3-D physics: colliders as axis-aligned boxes; after each fixed step a trigger
// contact (OnTriggerEnter/OnTriggerExit) is sent when two active colliders, one a trigger, start or
// stop overlapping. Rigidbodies hold forces and move nothing (no gravity is simulated).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool enabledValue = true;
        public bool isTrigger;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                // The box is scaled and its center is moved, but rotation is ignored for its
                // extent, while Unity's bounds enclose the rotated box.
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public enum ForceMode
    {
        Force,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // ForceMode.Force is not divided by mass here, unlike Unity, where a force of 10 on a
            // body of mass 2 adds 5 times fixedDeltaTime.
            velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force / (mode == ForceMode.Impulse ? mass : 1f) : force * Time.fixedDeltaTime;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Active()
        {
            return Engine.LiveComponents().OfType<Collider>().Where(c => c.enabledValue).ToList();
        }

        internal static void Clear()
        {
            touching.Clear();
        }

        internal static void Step()
        {
            List<Collider> all = Active();
            Bounds[] boxes = all.Select(c => c.bounds).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && boxes[i].Intersects(boxes[j]))
                        now.Add(all[i].GetInstanceID() < all[j].GetInstanceID() ? (all[i], all[j]) : (all[j], all[i]));
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach (var pair in now)
                if (!before.Contains(pair))
                    Send(pair, "OnTriggerEnter");
            foreach (var pair in before)
                if (!now.Contains(pair))
                    Send(pair, "OnTriggerExit");
        }

        static void Send((Collider, Collider) pair, string message)
        {
            if (pair.Item1 && pair.Item2)
                Engine.SendMessage(pair.Item1.gameObject, message, pair.Item2);
            if (pair.Item1 && pair.Item2)
                Engine.SendMessage(pair.Item2.gameObject, message, pair.Item1);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            return Raycast(ray, out hit, Mathf.Infinity);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            float best = maxDistance;
            foreach (Collider c in Active())
            {
                Bounds b = c.bounds;
                // With tMin starting at zero, a ray whose origin is inside a box hits it here,
                // while Unity does not detect colliders that contain the origin.
                float tMin = 0f, tMax = best;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    float o = ray.origin[a], d = ray.direction[a], lo = b.min[a], hi = b.max[a];
                    if (Mathf.Abs(d) < 1e-8f)
                        miss = o < lo || o > hi;
                    else
                    {
                        float t1 = (lo - o) / d, t2 = (hi - o) / d;
                        tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                        tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                        miss = tMin > tMax;
                    }
                }
                if (!miss && tMin < best)
                {
                    best = tMin;
                    hit = new RaycastHit { collider = c };
                }
            }
            return hit.collider != null;
        }
    }
}
