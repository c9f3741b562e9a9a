// Stand-in for Unity's physics engine, plain: every collider is a box in its object's frame (a
// sphere or capsule as its bounding box); rays hit that box, box casts and overlaps use its world
// bounds. Rigidbodies fall, move by their velocity and are pushed out of solid colliders (no
// friction, no spin); overlapping triggers send Enter, Stay and Exit. A SpringJoint whose bodies
// are farther apart than maxDistance (or nearer than minDistance) pulls them along the line between
// them, opposite ways, with spring times the excess plus damper times the speed apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.one;

        internal (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 min = Vector3.one * float.MaxValue, max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = transform.TransformPoint(Center + Vector3.Scale(Size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
                for (int k = 0; k < 3; k++)
                {
                    min[k] = Mathf.Min(min[k], corner[k]);
                    max[k] = Mathf.Max(max[k], corner[k]);
                }
            }
            return (min, max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Center => center;
        internal override Vector3 Size => Vector3.one * radius * 2;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        public int direction = 1;
        internal override Vector3 Center => center;

        internal override Vector3 Size
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2;
                size[direction] = Mathf.Max(height, radius * 2);
                return size;
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 linearVelocity;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            float dt = Time.fixedDeltaTime;
            linearVelocity += mode == ForceMode.Force ? force * dt / mass
                : mode == ForceMode.Acceleration ? force * dt
                : mode == ForceMode.Impulse ? force / mass
                : force;
        }
    }

    public class SpringJoint : Component
    {
        public Rigidbody connectedBody;
        public float spring, damper, minDistance, maxDistance;
        public bool autoConfigureConnectedAnchor = true;
        public Vector3 connectedAnchor;
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(int layerMask)
        {
            return Engine.Components().OfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            return Nearest(Colliders(layerMask).Select(c =>
            {
                Transform t = c.transform;
                bool hit = Slab(t.InverseTransformPoint(origin), t.InverseTransformDirection(d), c.Center - c.Size / 2, c.Center + c.Size / 2, out float distance, out Vector3 normal);
                return (hit, new RaycastHit { point = origin + d * distance, normal = (t.rotation * normal).normalized, distance = distance, collider = c });
            }), maxDistance, out hitInfo);
        }

        // The box keeps the world's axes (every caller passes Quaternion.identity).
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            return Nearest(Colliders(layerMask).Select(c =>
            {
                var (min, max) = c.Bounds();
                bool hit = Slab(center, d, min - halfExtents, max + halfExtents, out float distance, out Vector3 normal);
                return (hit, new RaycastHit { point = Clamp(center + d * distance, min, max), normal = normal, distance = distance, collider = c });
            }), maxDistance, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders(~0).Where(c =>
            {
                var (min, max) = c.Bounds();
                return (Clamp(position, min, max) - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        static bool Nearest(IEnumerable<(bool hit, RaycastHit info)> hits, float maxDistance, out RaycastHit hitInfo)
        {
            var found = hits.Where(h => h.hit && h.info.distance <= maxDistance).OrderBy(h => h.info.distance).ToList();
            hitInfo = found.FirstOrDefault().info;
            return found.Count > 0;
        }

        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        // Where a ray from o along d enters the box; a ray that starts inside it does not hit.
        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float near, out Vector3 normal)
        {
            near = float.MinValue;
            normal = Vector3.zero;
            float far = float.MaxValue;
            for (int k = 0; k < 3; k++)
            {
                if (MathF.Abs(d[k]) < 1e-9f)
                {
                    if (o[k] < min[k] || o[k] > max[k])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[k] - o[k]) / d[k], t2 = (max[k] - o[k]) / d[k];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    normal = Vector3.zero;
                    normal[k] = -Mathf.Sign(d[k]);
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near >= 0 && near <= far;
        }

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
        {
            for (int k = 0; k < 3; k++)
            {
                if (a.max[k] <= b.min[k] || b.max[k] <= a.min[k])
                {
                    return false;
                }
            }
            return true;
        }

        internal static void Step()
        {
            foreach (SpringJoint joint in Engine.Components().OfType<SpringJoint>().Where(j => j.connectedBody != null).ToList())
            {
                Rigidbody own = joint.GetComponent<Rigidbody>();
                if (own == null)
                {
                    continue;
                }
                Vector3 line = joint.connectedBody.position + joint.connectedAnchor - own.position;
                float distance = line.magnitude;
                float excess = distance > joint.maxDistance ? distance - joint.maxDistance : Mathf.Min(distance - joint.minDistance, 0);
                float apart = Vector3.Dot(joint.connectedBody.linearVelocity - own.linearVelocity, line.normalized);
                Vector3 pull = line.normalized * (joint.spring * excess + joint.damper * apart);
                own.AddForce(pull, ForceMode.Force);
                joint.connectedBody.AddForce(-pull, ForceMode.Force);
            }

            List<Collider> all = Colliders(~0);
            foreach (Rigidbody rb in Engine.Components().OfType<Rigidbody>().Where(b => !b.isKinematic).ToList())
            {
                if (rb.useGravity)
                {
                    rb.linearVelocity += Vector3.down * 9.81f * Time.fixedDeltaTime;
                }
                rb.position += rb.linearVelocity * Time.fixedDeltaTime;
                foreach (Collider own in all.Where(c => !c.isTrigger && c.attachedRigidbody == rb))
                {
                    foreach (Collider other in all.Where(c => !c.isTrigger && c.attachedRigidbody != rb))
                    {
                        var (a, b) = (own.Bounds(), other.Bounds());
                        if (!Overlap(a, b))
                        {
                            continue;
                        }
                        Vector3 push = Vector3.zero;
                        float best = float.MaxValue;
                        for (int k = 0; k < 3; k++)
                        {
                            float up = b.max[k] - a.min[k], down = a.max[k] - b.min[k];
                            if (Mathf.Min(up, down) < best)
                            {
                                best = Mathf.Min(up, down);
                                push = Vector3.zero;
                                push[k] = up < down ? up : -down;
                            }
                        }
                        rb.position += push;
                        float into = Vector3.Dot(rb.linearVelocity, push.normalized);
                        if (into < 0)
                        {
                            rb.linearVelocity -= push.normalized * into;
                        }
                    }
                }
            }

            var bodies = all.Select(c => (c, rb: c.attachedRigidbody, box: c.Bounds())).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < bodies.Count; i++)
            {
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    var (x, y) = (bodies[i], bodies[j]);
                    if ((x.c.isTrigger || y.c.isTrigger) && x.rb != y.rb && Overlap(x.box, y.box))
                    {
                        now.Add((x.c, y.c));
                    }
                }
            }
            foreach (var pair in now)
            {
                Notify(pair, contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (var pair in contacts.Where(p => !now.Contains(p) && p.Item1 != null && p.Item2 != null))
            {
                Notify(pair, "OnTriggerExit");
            }
            contacts = now;
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            // Unity sends trigger messages to disabled scripts too.
            pair.a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Engine.Send(m, message, pair.b));
            pair.b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Engine.Send(m, message, pair.a));
        }
    }
}
