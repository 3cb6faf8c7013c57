// Stand-in for the game engine's Transform (not the engine): hierarchy and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lpos = Vector3.zero;
        Quaternion lrot = Quaternion.identity;
        Vector3 lscale = Vector3.one;

        public bool hasChanged { get; set; } = true;
        /// <summary>
        /// This only stores the value it is given, 64 until set. Unity grows the capacity by itself
        /// as the hierarchy grows.
        /// </summary>
        public int hierarchyCapacity { get; set; } = 64;
        public int hierarchyCount => 1 + CountBelow(this);
        static int CountBelow(Transform t) { int n = 0; foreach (var c in t.children) n += 1 + CountBelow(c); return n; }

        internal void CopyFrom(Transform o) { lpos = o.lpos; lrot = o.lrot; lscale = o.lscale; }

        // ---- local ----
        public Vector3 localPosition { get => lpos; set { lpos = value; Changed(); } }
        public Quaternion localRotation { get => lrot; set { lrot = value; Changed(); } }
        public Vector3 localScale { get => lscale; set { lscale = value; Changed(); } }
        public Vector3 localEulerAngles { get => lrot.eulerAngles; set { lrot = Quaternion.Euler(value); Changed(); } }
        void Changed()
        {
            hasChanged = true;
            foreach (var c in children) c.Changed();
        }

        // ---- world ----
        public Vector3 position
        {
            get => parentRef == null ? lpos : parentRef.TransformPoint(lpos);
            set { lpos = parentRef == null ? value : parentRef.InverseTransformPoint(value); Changed(); }
        }
        public Quaternion rotation
        {
            get => parentRef == null ? lrot : parentRef.rotation * lrot;
            set { lrot = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; Changed(); }
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentRef == null ? lscale : Vector3.Scale(parentRef.lossyScale, lscale);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot) { rotation = rot; position = pos; }
        public void GetPositionAndRotation(out Vector3 pos, out Quaternion rot) { pos = position; rot = rotation; }
        public void SetLocalPositionAndRotation(Vector3 pos, Quaternion rot) { lpos = pos; lrot = rot; Changed(); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(lpos, lrot, lscale);
                return parentRef == null ? m : parentRef.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        static Vector3 SafeDiv(Vector3 a, Vector3 s) =>
            new Vector3(s.x == 0f ? 0f : a.x / s.x, s.y == 0f ? 0f : a.y / s.y, s.z == 0f ? 0f : a.z / s.z);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lpos + lrot * Vector3.Scale(lscale, p);
            return parentRef == null ? v : parentRef.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentRef != null) p = parentRef.InverseTransformPoint(p);
            return SafeDiv(Quaternion.Inverse(lrot) * (p - lpos), lscale);
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));
        public Vector3 TransformVector(Vector3 v)
        {
            var r = lrot * Vector3.Scale(lscale, v);
            return parentRef == null ? r : parentRef.TransformVector(r);
        }
        public Vector3 TransformVector(float x, float y, float z) => TransformVector(new Vector3(x, y, z));
        public Vector3 InverseTransformVector(Vector3 v)
        {
            if (parentRef != null) v = parentRef.InverseTransformVector(v);
            return SafeDiv(Quaternion.Inverse(lrot) * v, lscale);
        }
        public Vector3 InverseTransformVector(float x, float y, float z) => InverseTransformVector(new Vector3(x, y, z));

        // ---- movement ----
        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo)
        {
            if (relativeTo != null) position += relativeTo.TransformDirection(translation); else position += translation;
        }
        public void Translate(float x, float y, float z, Transform relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lrot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = lrot * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        [Obsolete] public void RotateAround(Vector3 axis, float angle) => Rotate(axis, angle, Space.World);
        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // ---- hierarchy ----
        public Transform parent { get => parentRef; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentRef || p == this) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform under its own child"); return; }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = gameObjectRef.activeInHierarchy;
            (parentRef != null ? parentRef.children : roots).Remove(this);
            parentRef = p;
            (p != null ? p.children : roots).Add(this);
            if (p != null) gameObjectRef.sceneHandle = p.root.gameObjectRef.sceneHandle;
            if (worldPositionStays)
            {
                lrot = p == null ? wr : Quaternion.Inverse(p.rotation) * wr;
                lpos = p == null ? wp : p.InverseTransformPoint(wp);
                lscale = p == null ? ws : SafeDiv(ws, p.lossyScale);
            }
            Changed();
            bool nowActive = gameObjectRef.activeInHierarchy;
            if (wasActive != nowActive) Lifecycle.HierarchyActivation(gameObjectRef, nowActive);
            Lifecycle.ParentChanged(this);
        }

        public Transform root { get { var t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws
        /// a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentRef) if (t == p) return true;
            return false;
        }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }

        internal static readonly List<Transform> roots = new List<Transform>();
        List<Transform> Siblings => parentRef != null ? parentRef.children : roots;
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..") { t = t.parentRef; if (t == null) return null; continue; }
                Transform next = null;
                foreach (var c in t.children) if (c.gameObjectRef.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        [Obsolete] public Transform FindChild(string n) => Find(n);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
