// Stand-in for the game engine's Mesh and MeshFilter (not the engine): geometry is kept in arrays, bounds and normals are computed.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Geometry is kept as plain arrays plus one index array and one topology per submesh, and only
    /// Triangles is ever set. MeshFilter.mesh relies on the internal Copy and instanceOwner to give
    /// each filter its own copy.
    /// </summary>
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        List<int[]> subs = new List<int[]> { new int[0] };
        List<MeshTopology> topo = new List<MeshTopology> { MeshTopology.Triangles };

        internal Component instanceOwner;
        public Mesh() { }
        public Bounds bounds { get; set; }
        public int vertexCount => verts.Length;
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        public Color[] colors { get => (Color[])cols.Clone(); set => cols = value != null ? (Color[])value.Clone() : new Color[0]; }
        public Color32[] colors32
        {
            get { var a = new Color32[cols.Length]; for (int i = 0; i < a.Length; i++) a[i] = cols[i]; return a; }
            set { cols = new Color[value != null ? value.Length : 0]; for (int i = 0; i < cols.Length; i++) cols[i] = value[i]; }
        }
        public int[] triangles
        {
            get { var all = new List<int>(); for (int i = 0; i < subs.Count; i++) if (topo[i] == MeshTopology.Triangles) all.AddRange(subs[i]); return all.ToArray(); }
            set { subs = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] }; topo = new List<MeshTopology> { MeshTopology.Triangles }; }
        }
        public int subMeshCount
        {
            get => subs.Count;
            set { while (subs.Count < value) { subs.Add(new int[0]); topo.Add(MeshTopology.Triangles); } if (value >= 1 && subs.Count > value) { subs.RemoveRange(value, subs.Count - value); topo.RemoveRange(value, topo.Count - value); } }
        }

        public int[] GetTriangles(int submesh) => (int[])subs[submesh].Clone();
        public MeshTopology GetTopology(int submesh) => topo[submesh];
        /// <summary>
        /// Here an index past the last submesh grows subMeshCount instead of failing, where Unity
        /// reports an out-of-range error. Indices are not checked against vertexCount, and bounds
        /// are not recalculated as Unity's SetTriangles does by default.
        /// </summary>
        public void SetTriangles(int[] tris, int submesh)
        {
            if (submesh >= subs.Count) subMeshCount = submesh + 1;
            subs[submesh] = (int[])tris.Clone(); topo[submesh] = MeshTopology.Triangles;
        }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0];
            subs = new List<int[]> { new int[0] }; topo = new List<MeshTopology> { MeshTopology.Triangles }; bounds = default(Bounds);
        }
        public void MarkDynamic() { }
        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default(Bounds); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            for (int i = 1; i < verts.Length; i++) b.Encapsulate(verts[i]);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int s = 0; s < subs.Count; s++)
            {
                if (topo[s] != MeshTopology.Triangles) continue;
                int[] t = subs[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(verts[t[i + 1]] - verts[t[i]], verts[t[i + 2]] - verts[t[i]]);
                    n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        internal Mesh Copy()
        {
            var m = new Mesh { name = name };
            m.verts = (Vector3[])verts.Clone(); m.norms = (Vector3[])norms.Clone(); m.uvs = (Vector2[])uvs.Clone();
            m.cols = (Color[])cols.Clone(); m.bounds = bounds;
            m.subs = new List<int[]>(); foreach (var s in subs) m.subs.Add((int[])s.Clone());
            m.topo = new List<MeshTopology>(topo);
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        public Mesh sharedMesh { get => shared; set => shared = value; }
        // Like the engine, `mesh` gives this filter its own copy on first access.
        public Mesh mesh
        {
            get
            {
                if (shared == null) shared = new Mesh { instanceOwner = this };
                else if (!ReferenceEquals(shared.instanceOwner, this)) { var m = shared.Copy(); m.name = shared.name + " Instance"; m.instanceOwner = this; shared = m; }
                return shared;
            }
            set => shared = value;
        }
    }
}
