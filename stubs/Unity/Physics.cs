// Stand-in for Unity's physics, written for this project: no physics engine, only plain geometry
// on the sphere and box colliders that exist. Triggers report colliders that come in or leave,
// rays and sphere casts test the colliders on the layers asked for; bodies keep their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        bool m_IsTrigger;
        [SerializeField]
        bool m_Enabled = true;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // The nearest body on this object or above it.
        public Rigidbody attachedRigidbody
        {
            get { return gameObject.GetComponentInParent<Rigidbody>(); }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 extents = WorldExtents();
                return new Bounds(WorldCenter(), extents * 2f);
            }
        }

        internal virtual Vector3 WorldCenter()
        {
            return transform.position;
        }

        internal virtual Vector3 WorldExtents()
        {
            return Vector3.zero;
        }

        // Distance from the point to the shape grown by radius; 0 or less means inside.
        internal virtual float Distance(Vector3 point, float radius)
        {
            return (point - WorldCenter()).magnitude - radius;
        }

        // Entry distance of a ray into the shape grown by radius, or -1.
        internal virtual float Cast(Vector3 origin, Vector3 direction, float radius, out Vector3 normal)
        {
            normal = Vector3.zero;
            return -1f;
        }

        internal bool Overlaps(Collider other)
        {
            SphereCollider sphere = other as SphereCollider;
            if ((object)sphere != null)
            {
                return Distance(sphere.WorldCenter(), sphere.WorldRadius()) <= 0f;
            }
            sphere = this as SphereCollider;
            if ((object)sphere != null)
            {
                return other.Distance(sphere.WorldCenter(), sphere.WorldRadius()) <= 0f;
            }
            // Two boxes are compared by their world-axis bounds, so rotated boxes can count as
            // touching where Unity's exact test still finds a gap.
            Bounds a = bounds;
            Bounds b = other.bounds;
            return Mathf.Abs(a.center.x - b.center.x) <= a.extents.x + b.extents.x
                && Mathf.Abs(a.center.y - b.center.y) <= a.extents.y + b.extents.y
                && Mathf.Abs(a.center.z - b.center.z) <= a.extents.z + b.extents.z;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 WorldCenter()
        {
            return transform.TransformPoint(center);
        }

        internal float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal override Vector3 WorldExtents()
        {
            float r = WorldRadius();
            return new Vector3(r, r, r);
        }

        internal override float Distance(Vector3 point, float grow)
        {
            return (point - WorldCenter()).magnitude - WorldRadius() - grow;
        }

        internal override float Cast(Vector3 origin, Vector3 direction, float grow, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 c = WorldCenter();
            float r = WorldRadius() + grow;
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, direction);
            float k = Vector3.Dot(m, m) - r * r;
            if (k <= 0f)
            {
                return -1f;
            }
            float discriminant = b * b - k;
            if (b > 0f || discriminant < 0f)
            {
                return -1f;
            }
            float distance = -b - Mathf.Sqrt(discriminant);
            normal = (origin + direction * distance - c).normalized;
            return distance;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 WorldCenter()
        {
            return transform.TransformPoint(center);
        }

        Vector3 HalfSize()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
        }

        internal override Vector3 WorldExtents()
        {
            Vector3 h = HalfSize();
            Quaternion r = transform.rotation;
            Vector3 x = r * new Vector3(h.x, 0f, 0f);
            Vector3 y = r * new Vector3(0f, h.y, 0f);
            Vector3 z = r * new Vector3(0f, 0f, h.z);
            return new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
                Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
        }

        internal override float Distance(Vector3 point, float grow)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (point - WorldCenter());
            Vector3 h = HalfSize();
            Vector3 outside = new Vector3(Mathf.Max(Mathf.Abs(local.x) - h.x, 0f), Mathf.Max(Mathf.Abs(local.y) - h.y, 0f), Mathf.Max(Mathf.Abs(local.z) - h.z, 0f));
            float inside = Mathf.Min(Mathf.Max(Mathf.Abs(local.x) - h.x, Mathf.Max(Mathf.Abs(local.y) - h.y, Mathf.Abs(local.z) - h.z)), 0f);
            return outside.magnitude + inside - grow;
        }

        // Slab test in the box's own space.
        internal override float Cast(Vector3 origin, Vector3 direction, float grow, out Vector3 normal)
        {
            normal = Vector3.zero;
            Quaternion r = transform.rotation;
            Quaternion inverse = Quaternion.Inverse(r);
            Vector3 o = inverse * (origin - WorldCenter());
            Vector3 d = inverse * direction;
            // A sphere cast against a box tests the box grown by the radius along each axis, so
            // near edges and corners it hits sooner than Unity, which sweeps the real sphere.
            Vector3 h = HalfSize() + new Vector3(grow, grow, grow);
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (Mathf.Abs(o[i]) > h[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i];
                float t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Mathf.Min(far, t2);
            }
            if (near > far || far < 0f || near <= 0f || axis < 0)
            {
                return -1f;
            }
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            normal = r * n;
            return near;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        // No simulation: the push is kept as the velocity change of one physics step.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 offset = transform.position - explosionPosition;
            float distance = offset.magnitude;
            if (distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            velocity += offset.normalized * (explosionForce * falloff / mass * Time.fixedDeltaTime);
        }
    }

    public class CharacterJoint : Component
    {
    }

    /// <summary>
    /// Carries no data here, unlike Unity's Collision, which holds the other collider, the contact
    /// points and the relative velocity.
    /// </summary>
    public class Collision
    {
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
    }

    public static class Physics
    {
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly HashSet<long> contacts = new HashSet<long>();
        static readonly Dictionary<long, Collider[]> contactPairs = new Dictionary<long, Collider[]>();

        static bool Live(Collider c)
        {
            return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;
        }

        static IEnumerable<Collider> Candidates(int layerMask, bool hitTriggers)
        {
            foreach (Collider c in colliders.ToArray())
            {
                if (Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && (hitTriggers || !c.isTrigger))
                {
                    yield return c;
                }
            }
        }

        static bool HitsTriggers(QueryTriggerInteraction query)
        {
            return query != QueryTriggerInteraction.Ignore; // Unity's queriesHitTriggers defaults to true
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(ray, 0f, out hitInfo, maxDistance, layerMask, HitsTriggers(queryTriggerInteraction));
        }

        // Like Unity, a cast does not report colliders it starts inside.
        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Cast(ray, radius, out hit, maxDistance, layerMask, true);
        }

        static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, bool hitTriggers)
        {
            hitInfo = new RaycastHit();
            if (ray.direction == Vector3.zero)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            foreach (Collider c in Candidates(layerMask, hitTriggers))
            {
                Vector3 normal;
                float distance = c.Cast(ray.origin, ray.direction, radius, out normal);
                if (distance >= 0f && distance <= maxDistance && distance < best)
                {
                    best = distance;
                    hitInfo = new RaycastHit { collider = c, normal = normal, point = ray.origin + ray.direction * distance - normal * radius };
                }
            }
            return (object)hitInfo.collider != null;
        }

        // Colliders the sphere overlaps at the start come back with point zero.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            foreach (Collider c in Candidates(layerMask, true))
            {
                if (c.Distance(origin, radius) <= 0f)
                {
                    hits.Add(new RaycastHit { collider = c, normal = -d, point = Vector3.zero });
                    continue;
                }
                Vector3 normal = Vector3.zero;
                float distance = d == Vector3.zero ? -1f : c.Cast(origin, d, radius, out normal);
                if (distance >= 0f && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c, normal = normal, point = origin + d * distance - normal * radius });
                }
            }
            return hits.ToArray();
        }

        // One physics step: pairs with a trigger send OnTriggerEnter/Exit to the scripts on both
        // objects; solid pairs send OnCollisionEnter/Exit. A pair needs a body on one side and not
        // the same body on both.
        internal static void Step()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in colliders)
            {
                if (Live(c))
                {
                    live.Add(c);
                }
            }
            colliders.RemoveAll(c => c.destroyed);
            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider a = live[i];
                Rigidbody bodyA = a.attachedRigidbody;
                bool listenA = a.isTrigger || Listens(a.gameObject);
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider b = live[j];
                    if (!listenA && !b.isTrigger && !Listens(b.gameObject))
                    {
                        continue;
                    }
                    Rigidbody bodyB = b.attachedRigidbody;
                    if (((object)bodyA == null && (object)bodyB == null) || ReferenceEquals(bodyA, bodyB))
                    {
                        continue;
                    }
                    // A touching solid pair is only recorded; nothing pushes the colliders apart
                    // or changes any velocity, as Unity's solver would.
                    if (a.Overlaps(b))
                    {
                        long key = Key(a, b);
                        now.Add(key);
                        contactPairs[key] = new[] { a, b };
                    }
                }
            }
            foreach (long key in new List<long>(contacts))
            {
                if (!now.Contains(key))
                {
                    contacts.Remove(key);
                    Send(contactPairs[key], "Exit");
                    contactPairs.Remove(key);
                }
            }
            // Only Enter and Exit are sent; Unity also sends OnTriggerStay and OnCollisionStay on
            // every step a pair stays in contact.
            foreach (long key in now)
            {
                if (contacts.Add(key))
                {
                    Send(contactPairs[key], "Enter");
                }
            }
        }

        static long Key(Collider a, Collider b)
        {
            int low = Math.Min(a.id, b.id);
            int high = Math.Max(a.id, b.id);
            return ((long)low << 32) | (uint)high;
        }

        static bool Listens(GameObject go)
        {
            foreach (Component c in go.components)
            {
                // Only an OnCollisionEnter method makes a solid object listen, so a solid pair
                // whose scripts have just OnCollisionExit is never tracked and gets no Exit, which
                // Unity would send.
                if (c is MonoBehaviour mb && UnityHost.Engine.HasMessage(mb, "OnCollisionEnter", typeof(Collision)))
                {
                    return true;
                }
            }
            return false;
        }

        static void Send(Collider[] pair, string phase)
        {
            bool trigger = pair[0].isTrigger || pair[1].isTrigger;
            for (int side = 0; side < 2; side++)
            {
                Collider self = pair[side];
                Collider other = pair[1 - side];
                if (self.destroyed || !self.gameObject.activeInHierarchy)
                {
                    continue;
                }
                object argument = trigger ? (object)other : new Collision();
                foreach (Component c in self.gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        UnityHost.Engine.Call(mb, (trigger ? "OnTrigger" : "OnCollision") + phase, argument);
                    }
                }
            }
        }
    }
}
