// Stand-in for the VertTriList helper script (paired with KDTree), not the script itself.
// For each vertex of a mesh it lists the triangles (by triangle number) that use that vertex.
using System.Collections.Generic;
using UnityEngine;

public class VertTriList
{
    public int[][] list;

    public int[] this[int vertexIndex] { get { return list[vertexIndex]; } }

    public VertTriList(Mesh mesh)
    {
        int[] triangles = mesh.triangles;
        int vertexCount = mesh.vertexCount;
        var lists = new List<int>[vertexCount];
        for (int i = 0; i < vertexCount; i++) lists[i] = new List<int>();
        for (int t = 0; t < triangles.Length / 3; t++)
        {
            for (int k = 0; k < 3; k++)
            {
                List<int> l = lists[triangles[t * 3 + k]];
                if (!l.Contains(t)) l.Add(t);
            }
        }
        list = new int[vertexCount][];
        for (int i = 0; i < vertexCount; i++) list[i] = lists[i].ToArray();
    }
}
