// Stand-in for the KDTree nearest-point helper script, not the script itself.
// A 3-d tree over a point set: each node splits its points at the median along x, y, z in turn.
using UnityEngine;

public class KDTree
{
    public KDTree[] lr = new KDTree[2];
    public Vector3 pivot;
    public int pivotIndex;
    public int axis;

    /// <summary>Builds the tree over the given points (node indices refer to this array).</summary>
    public static KDTree MakeFromPoints(params Vector3[] points)
    {
        int[] indices = new int[points.Length];
        for (int i = 0; i < indices.Length; i++) indices[i] = i;
        return Build(points, indices, 0, indices.Length, 0);
    }

    private static KDTree Build(Vector3[] points, int[] idx, int start, int end, int depth)
    {
        if (end <= start) return null;
        int axis = depth % 3;
        System.Array.Sort(idx, start, end - start, new AxisComparer(points, axis));
        int mid = start + (end - start) / 2;
        var node = new KDTree { axis = axis, pivotIndex = idx[mid], pivot = points[idx[mid]] };
        node.lr[0] = Build(points, idx, start, mid, depth + 1);
        node.lr[1] = Build(points, idx, mid + 1, end, depth + 1);
        return node;
    }

    private sealed class AxisComparer : System.Collections.Generic.IComparer<int>
    {
        private readonly Vector3[] _points;
        private readonly int _axis;
        public AxisComparer(Vector3[] points, int axis) { _points = points; _axis = axis; }
        public int Compare(int a, int b) { return _points[a][_axis].CompareTo(_points[b][_axis]); }
    }
}
