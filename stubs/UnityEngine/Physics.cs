// Stand-in for the Unity engine's vectors and physics (not Unity's code): every collider is an
// axis-aligned box of its size around its object's position; Linecast and the trigger messages
// work on those boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        // Approximate, as in Unity: closer than 1e-5 counts as equal.
        public static bool operator ==(Vector3 a, Vector3 b) => Sqr(a - b) < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();

        static float Sqr(Vector3 v) => v.x * v.x + v.y * v.y + v.z * v.z;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float distance = (float)Math.Sqrt(Sqr(d));
            return distance <= maxDistanceDelta || distance == 0 ? target : current + d * (maxDistanceDelta / distance);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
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

    // Rotations are not modelled: nothing here turns a collider.
    public struct Quaternion { }

    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 2, 1);
        public bool isTrigger;

        internal Vector3 min => transform.position - size * 0.5f;
        internal Vector3 max => transform.position + size * 0.5f;

        internal bool Holds(Vector3 p) =>
            min.x <= p.x && p.x <= max.x && min.y <= p.y && p.y <= max.y && min.z <= p.z && p.z <= max.z;

        internal bool Overlaps(Collider o) =>
            min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
    }

    public class CharacterController : Collider { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders => GameObject.Active.SelectMany(g => g.components.OfType<Collider>()).ToArray();

        // The nearest collider that the segment enters, leaving out those that hold its start.
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (Collider c in Colliders)
            {
                float? t = c.Holds(start) ? null : Entry(start, end - start, c.min, c.max);
                if (t < nearest)
                {
                    nearest = t.Value;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider != null;
        }

        // Where on the segment, from 0 to 1, it enters the box; null if it misses.
        static float? Entry(Vector3 s, Vector3 d, Vector3 min, Vector3 max)
        {
            float enter = 0, leave = 1;
            float[] from = { s.x, s.y, s.z }, dir = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (dir[i] == 0)
                {
                    if (from[i] < lo[i] || from[i] > hi[i])
                        return null;
                    continue;
                }
                float a = (lo[i] - from[i]) / dir[i], b = (hi[i] - from[i]) / dir[i];
                enter = Math.Max(enter, Math.Min(a, b));
                leave = Math.Min(leave, Math.Max(a, b));
            }
            return enter <= leave ? enter : null;
        }

        // Sends OnTriggerEnter and OnTriggerExit to trigger colliders as others start and stop
        // overlapping them. A pair that loses an object to Destroy ends without a message.
        internal static void Step()
        {
            Collider[] colliders = Colliders;
            touching.RemoveWhere(p => p.trigger == null || p.other == null);
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider other in colliders.Where(c => c.gameObject != trigger.gameObject))
                {
                    bool now = trigger.Overlaps(other);
                    if (now && touching.Add((trigger, other)))
                        trigger.gameObject.SendToScripts("OnTriggerEnter", other);
                    else if (!now && touching.Remove((trigger, other)))
                        trigger.gameObject.SendToScripts("OnTriggerExit", other);
                }
        }
    }
}
