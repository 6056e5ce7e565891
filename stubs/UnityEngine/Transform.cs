// Stand-in for the Unity engine: Transform and RectTransform (hierarchy and TRS maths on System.Numerics).
using System;
using System.Collections;
using System.Collections.Generic;
using SN = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        SN.Matrix4x4 m_World;
        bool m_Dirty = true;

        internal Transform() { }

        // Marks this transform and everything below it for recomputation. A dirty node only has dirty descendants.
        internal void MarkDirty()
        {
            if (m_Dirty) return;
            m_Dirty = true;
            for (int i = 0; i < m_Children.Count; i++) m_Children[i].MarkDirty();
        }

        // localToWorld in System.Numerics row-vector form: world = v * World.
        internal SN.Matrix4x4 World
        {
            get
            {
                if (m_Dirty)
                {
                    SN.Matrix4x4 local = SN.Matrix4x4.CreateScale(m_LocalScale.Num) * SN.Matrix4x4.CreateFromQuaternion(m_LocalRotation.Num);
                    local.Translation = m_LocalPosition.Num;
                    m_World = m_Parent == null ? local : local * m_Parent.World;
                    m_Dirty = false;
                }
                return m_World;
            }
        }

        public Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; MarkDirtyForce(); } }
        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set { m_LocalRotation = new Quaternion(SN.Quaternion.Normalize(value.Num)); MarkDirtyForce(); }
        }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; MarkDirtyForce(); } }

        void MarkDirtyForce()
        {
            m_Dirty = false;
            MarkDirty();
        }

        public Vector3 TransformPoint(Vector3 p) => new Vector3(SN.Vector3.Transform(p.Num, World));

        public Vector3 position
        {
            get => new Vector3(World.Translation);
            set
            {
                if (m_Parent == null) localPosition = value;
                else if (SN.Matrix4x4.Invert(m_Parent.World, out SN.Matrix4x4 inv))
                    localPosition = new Vector3(SN.Vector3.Transform(value.Num, inv));
            }
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        /// <summary>
        /// Multiplies the scales component by component and ignores every rotation, unlike Unity,
        /// where a rotated child under a non-uniformly scaled parent gets its lossy scale along its
        /// own axes.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        // Children, inactive ones included (a snapshot, so the loop may reparent them).
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.m_Destroyed) p = null;
            if (ReferenceEquals(p, m_Parent) || m_Destroyed) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent " + name + " under its own child " + p.name); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else Engine.s_Roots.Remove(m_GameObject);
            bool rootDontDestroy = root.m_GameObject.m_DontDestroy;
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else { Engine.s_Roots.Add(m_GameObject); m_GameObject.m_DontDestroy = rootDontDestroy; }
            MarkDirtyForce();
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.RefreshActive(m_GameObject);
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }

        // Rotate and Translate work in local (Self) space, as Unity's defaults do.
        public void Rotate(Vector3 eulers) => localRotation = m_LocalRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Translate(Vector3 translation) => position = position + rotation * translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        // Anchors are taken at the parent's pivot, so the anchored position is the local x/y.
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => localPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
