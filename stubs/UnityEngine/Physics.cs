// Stand-in for the Unity engine: colliders, Rigidbody (state only, nothing moves) and Physics (raycasts and
// trigger contacts). Boxes are oriented boxes in world space, spheres scale with the largest axis.
using System;
using System.Collections.Generic;
using SN = System.Numerics;

namespace UnityEngine
{
    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        internal int m_Id, m_Step, m_BodyStep;
        internal GameObject m_Body;
        // World shape, refreshed by Shape(): centre, unit axes and half sizes (boxes), radius (spheres), AABB.
        internal bool m_Sphere;
        internal SN.Vector3 m_C, m_A0, m_A1, m_A2, m_H, m_Min, m_Max;
        internal float m_R;

        internal override void OnAttach() => Physics.Add(this);
        internal abstract void Shape();

        public Bounds bounds
        {
            get
            {
                Shape();
                return new Bounds(new Vector3((m_Min + m_Max) * 0.5f), new Vector3(m_Max - m_Min));
            }
        }

        internal SN.Vector3 Axis(int i) => i == 0 ? m_A0 : (i == 1 ? m_A1 : m_A2);
        internal float Half(int i) => i == 0 ? m_H.X : (i == 1 ? m_H.Y : m_H.Z);

        // Scaled axes of the world matrix, returned as unit axes and their lengths.
        internal SN.Matrix4x4 Frame(out SN.Vector3 l)
        {
            SN.Matrix4x4 w = transform.World;
            var r0 = new SN.Vector3(w.M11, w.M12, w.M13);
            var r1 = new SN.Vector3(w.M21, w.M22, w.M23);
            var r2 = new SN.Vector3(w.M31, w.M32, w.M33);
            l = new SN.Vector3(r0.Length(), r1.Length(), r2.Length());
            m_A0 = l.X > 0f ? r0 / l.X : SN.Vector3.UnitX;
            m_A1 = l.Y > 0f ? r1 / l.Y : SN.Vector3.UnitY;
            m_A2 = l.Z > 0f ? r2 / l.Z : SN.Vector3.UnitZ;
            return w;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Shape()
        {
            SN.Matrix4x4 w = Frame(out SN.Vector3 l);
            m_Sphere = false;
            m_C = SN.Vector3.Transform(center.Num, w);
            m_H = new SN.Vector3(Math.Abs(size.x) * l.X, Math.Abs(size.y) * l.Y, Math.Abs(size.z) * l.Z) * 0.5f;
            var e = new SN.Vector3(
                m_H.X * Math.Abs(m_A0.X) + m_H.Y * Math.Abs(m_A1.X) + m_H.Z * Math.Abs(m_A2.X),
                m_H.X * Math.Abs(m_A0.Y) + m_H.Y * Math.Abs(m_A1.Y) + m_H.Z * Math.Abs(m_A2.Y),
                m_H.X * Math.Abs(m_A0.Z) + m_H.Y * Math.Abs(m_A1.Z) + m_H.Z * Math.Abs(m_A2.Z));
            m_Min = m_C - e;
            m_Max = m_C + e;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void Shape()
        {
            SN.Matrix4x4 w = Frame(out SN.Vector3 l);
            m_Sphere = true;
            m_C = SN.Vector3.Transform(center.Num, w);
            m_R = Math.Abs(radius) * Math.Max(l.X, Math.Max(l.Y, l.Z));
            var e = new SN.Vector3(m_R);
            m_Min = m_C - e;
            m_Max = m_C + e;
        }
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
    }

    public static class Physics
    {
        struct Pair { public Collider A, B; }

        static readonly List<Collider> s_All = new List<Collider>();
        static Collider[] s_Live = new Collider[256];
        static float[] s_Keys = new float[256];
        static Dictionary<long, Pair> s_Prev = new Dictionary<long, Pair>(), s_Now = new Dictionary<long, Pair>();
        static readonly List<Pair> s_Enter = new List<Pair>(), s_Exit = new List<Pair>();
        static int s_NextId, s_StepNo;

        internal static void Add(Collider c)
        {
            c.m_Id = ++s_NextId;
            s_All.Add(c);
        }

        internal static void Compact() => s_All.RemoveAll(c => c.m_Destroyed);

        internal static void Clear()
        {
            s_All.Clear();
            s_Prev.Clear();
            s_Now.Clear();
        }

        static bool Live(Collider c) => !c.m_Destroyed && c.m_Enabled && c.m_GameObject.m_ActiveInHierarchy;

        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity);

        // Every enabled collider of an active object the ray enters within maxDistance (not those it starts in),
        // nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            SN.Vector3 o = ray.origin.Num, d = ray.direction.Num;
            for (int i = 0; i < s_All.Count; i++)
            {
                Collider c = s_All[i];
                // No layer mask is applied, so colliders on every layer are hit, while Unity's
                // default raycast mask skips the Ignore Raycast layer.
                if (!Live(c)) continue;
                c.Shape();
                if (Hit(c, o, d, out float t, out SN.Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, point = new Vector3(o + d * t), normal = new Vector3(n) });
            }
            // Unity gives RaycastAll results in no guaranteed order, so code written for Unity
            // cannot rely on this nearest-first sort.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static bool Hit(Collider c, SN.Vector3 o, SN.Vector3 d, out float t, out SN.Vector3 normal)
        {
            t = 0f;
            normal = SN.Vector3.Zero;
            SN.Vector3 p = o - c.m_C;
            if (c.m_Sphere)
            {
                float b = SN.Vector3.Dot(p, d), cc = p.LengthSquared() - c.m_R * c.m_R;
                float disc = b * b - cc;
                if (cc < 0f || disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0f) return false;
                normal = SN.Vector3.Normalize(o + d * t - c.m_C);
                return true;
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                SN.Vector3 a = c.Axis(i);
                float h = c.Half(i), e = SN.Vector3.Dot(a, p), f = SN.Vector3.Dot(a, d);
                if (Math.Abs(f) < 1e-9f)
                {
                    if (e < -h || e > h) return false;
                    continue;
                }
                float t1 = (-h - e) / f, t2 = (h - e) / f;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; normal = f > 0f ? -a : a; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            t = tmin;
            return true;
        }

        // After LateUpdate: overlapping pairs of enabled colliders on active objects (not two on one object or one
        // Rigidbody). New pairs get OnTriggerEnter, pairs that separate get OnTriggerExit, both ways. A collider
        // that is disabled, deactivated or destroyed leaves its contacts silently and enters again later.
        internal static void Step()
        {
            s_StepNo++;
            int n = 0;
            for (int i = 0; i < s_All.Count; i++)
            {
                Collider c = s_All[i];
                if (!Live(c)) continue;
                c.Shape();
                c.m_Step = s_StepNo;
                if (n == s_Live.Length)
                {
                    Array.Resize(ref s_Live, n * 2);
                    Array.Resize(ref s_Keys, n * 2);
                }
                s_Live[n] = c;
                s_Keys[n++] = c.m_Min.X;
            }
            Array.Sort(s_Keys, s_Live, 0, n);
            s_Now.Clear();
            for (int i = 0; i < n; i++)
            {
                Collider a = s_Live[i];
                for (int j = i + 1; j < n && s_Keys[j] <= a.m_Max.X; j++)
                {
                    Collider b = s_Live[j];
                    if (b.m_Min.Y > a.m_Max.Y || b.m_Max.Y < a.m_Min.Y || b.m_Min.Z > a.m_Max.Z || b.m_Max.Z < a.m_Min.Z) continue;
                    if (ReferenceEquals(a.m_GameObject, b.m_GameObject) || !Overlap(a, b)) continue;
                    GameObject ba = Body(a);
                    // isTrigger is never read, and a pair needs no Rigidbody at all. Unity sends
                    // trigger messages only when at least one of the two colliders is a trigger
                    // and at least one has a Rigidbody.
                    if (ba != null && ReferenceEquals(ba, Body(b))) continue;
                    bool order = a.m_Id < b.m_Id;
                    s_Now[order ? ((long)a.m_Id << 32) | (uint)b.m_Id : ((long)b.m_Id << 32) | (uint)a.m_Id] = order ? new Pair { A = a, B = b } : new Pair { A = b, B = a };
                }
            }
            foreach (KeyValuePair<long, Pair> kv in s_Now) if (!s_Prev.ContainsKey(kv.Key)) s_Enter.Add(kv.Value);
            foreach (KeyValuePair<long, Pair> kv in s_Prev)
                if (!s_Now.ContainsKey(kv.Key) && kv.Value.A.m_Step == s_StepNo && kv.Value.B.m_Step == s_StepNo) s_Exit.Add(kv.Value);
            Dictionary<long, Pair> swap = s_Prev;
            s_Prev = s_Now;
            s_Now = swap;
            foreach (Pair p in s_Enter) { Send(p.A, p.B, true); Send(p.B, p.A, true); }
            foreach (Pair p in s_Exit) { Send(p.A, p.B, false); Send(p.B, p.A, false); }
            s_Enter.Clear();
            s_Exit.Clear();
        }

        static GameObject Body(Collider c)
        {
            if (c.m_BodyStep != s_StepNo)
            {
                c.m_BodyStep = s_StepNo;
                c.m_Body = null;
                for (Transform t = c.transform; t != null && c.m_Body == null; t = t.m_Parent)
                    foreach (Component k in t.m_GameObject.m_Components)
                        if (k is Rigidbody && !k.m_Destroyed) { c.m_Body = t.m_GameObject; break; }
            }
            return c.m_Body;
        }

        static void Send(Collider self, Collider other, bool enter)
        {
            // Messages go only to the collider's own GameObject, while Unity also sends them to
            // the GameObject of the Rigidbody that a child collider belongs to.
            GameObject go = self.m_GameObject;
            // An object deactivated by an earlier message of this step gets no more (its colliders left the scene).
            if (self.m_Destroyed || go == null || go.m_Destroyed || !go.m_ActiveInHierarchy) return;
            List<Component> comps = go.m_Components;
            for (int i = 0; i < comps.Count; i++)
            {
                if (!(comps[i] is MonoBehaviour b) || !b.m_Awoken || b.m_Destroyed) continue;
                Action<MonoBehaviour, Collider> m = enter ? b.Messages.OnTriggerEnter : b.Messages.OnTriggerExit;
                if (m == null) continue;
                try { m(b, other); }
                catch (Exception e) { Engine.LogException(e, b.GetType().Name + (enter ? ".OnTriggerEnter" : ".OnTriggerExit")); }
            }
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a.m_Sphere && b.m_Sphere)
            {
                float r = a.m_R + b.m_R;
                return SN.Vector3.DistanceSquared(a.m_C, b.m_C) <= r * r;
            }
            if (a.m_Sphere) return SphereBox(a, b);
            if (b.m_Sphere) return SphereBox(b, a);
            return BoxBox(a, b);
        }

        static bool SphereBox(Collider s, Collider box)
        {
            SN.Vector3 d = s.m_C - box.m_C, closest = box.m_C;
            for (int i = 0; i < 3; i++)
            {
                float h = box.Half(i), t = SN.Vector3.Dot(d, box.Axis(i));
                closest += Math.Max(-h, Math.Min(h, t)) * box.Axis(i);
            }
            return SN.Vector3.DistanceSquared(s.m_C, closest) <= s.m_R * s.m_R;
        }

        // Separating-axis test of two oriented boxes (3 + 3 face axes, 9 edge cross products), in a's frame.
        static bool BoxBox(Collider a, Collider b)
        {
            SN.Vector3 A0 = a.m_A0, A1 = a.m_A1, A2 = a.m_A2, B0 = b.m_A0, B1 = b.m_A1, B2 = b.m_A2, d = b.m_C - a.m_C;
            float a0 = a.m_H.X, a1 = a.m_H.Y, a2 = a.m_H.Z, b0 = b.m_H.X, b1 = b.m_H.Y, b2 = b.m_H.Z;
            float t0 = SN.Vector3.Dot(d, A0), t1 = SN.Vector3.Dot(d, A1), t2 = SN.Vector3.Dot(d, A2);
            float r00 = SN.Vector3.Dot(A0, B0), r01 = SN.Vector3.Dot(A0, B1), r02 = SN.Vector3.Dot(A0, B2);
            float r10 = SN.Vector3.Dot(A1, B0), r11 = SN.Vector3.Dot(A1, B1), r12 = SN.Vector3.Dot(A1, B2);
            float r20 = SN.Vector3.Dot(A2, B0), r21 = SN.Vector3.Dot(A2, B1), r22 = SN.Vector3.Dot(A2, B2);
            const float e = 1e-6f;
            float q00 = Math.Abs(r00) + e, q01 = Math.Abs(r01) + e, q02 = Math.Abs(r02) + e;
            float q10 = Math.Abs(r10) + e, q11 = Math.Abs(r11) + e, q12 = Math.Abs(r12) + e;
            float q20 = Math.Abs(r20) + e, q21 = Math.Abs(r21) + e, q22 = Math.Abs(r22) + e;
            return !(Math.Abs(t0) > a0 + b0 * q00 + b1 * q01 + b2 * q02
                || Math.Abs(t1) > a1 + b0 * q10 + b1 * q11 + b2 * q12
                || Math.Abs(t2) > a2 + b0 * q20 + b1 * q21 + b2 * q22
                || Math.Abs(t0 * r00 + t1 * r10 + t2 * r20) > b0 + a0 * q00 + a1 * q10 + a2 * q20
                || Math.Abs(t0 * r01 + t1 * r11 + t2 * r21) > b1 + a0 * q01 + a1 * q11 + a2 * q21
                || Math.Abs(t0 * r02 + t1 * r12 + t2 * r22) > b2 + a0 * q02 + a1 * q12 + a2 * q22
                || Math.Abs(t2 * r10 - t1 * r20) > a1 * q20 + a2 * q10 + b1 * q02 + b2 * q01
                || Math.Abs(t2 * r11 - t1 * r21) > a1 * q21 + a2 * q11 + b0 * q02 + b2 * q00
                || Math.Abs(t2 * r12 - t1 * r22) > a1 * q22 + a2 * q12 + b0 * q01 + b1 * q00
                || Math.Abs(t0 * r20 - t2 * r00) > a0 * q20 + a2 * q00 + b1 * q12 + b2 * q11
                || Math.Abs(t0 * r21 - t2 * r01) > a0 * q21 + a2 * q01 + b0 * q12 + b2 * q10
                || Math.Abs(t0 * r22 - t2 * r02) > a0 * q22 + a2 * q02 + b0 * q11 + b1 * q10
                || Math.Abs(t1 * r00 - t0 * r10) > a0 * q10 + a1 * q00 + b1 * q22 + b2 * q21
                || Math.Abs(t1 * r01 - t0 * r11) > a0 * q11 + a1 * q01 + b0 * q22 + b2 * q20
                || Math.Abs(t1 * r02 - t0 * r12) > a0 * q12 + a1 * q02 + b0 * q21 + b1 * q20);
        }
    }
}
