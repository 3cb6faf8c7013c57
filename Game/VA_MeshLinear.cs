/*
 * Finds the point on a mesh's triangle surface nearest a given point by brute force. Each triangle
 * of each triangle-topology submesh goes through VA_Helper.ClosestPointToTriangle, and the result
 * with the smallest squared distance wins. Coordinates are in the mesh's own vertex space. A null
 * mesh, or one with no triangles, returns the input point unchanged.
 */
using UnityEngine;

public class VA_MeshLinear
{
    // Returns the closest point to 'point' on the mesh.
    public static Vector3 FindClosestPoint(Mesh mesh, Vector3 point)
    {
        if (mesh != null)
        {
            // Read once outside the loops, since mesh.vertices builds a new array on each access.
            Vector3[] vertices = mesh.vertices;
                
            float     closestDistance = float.PositiveInfinity;
            Vector3   closestPoint    = point;
                
            for (int submesh = 0; submesh < mesh.subMeshCount; submesh++)
            {
                // Ignore anything but triangle-based meshes.
                if (mesh.GetTopology(submesh) != MeshTopology.Triangles) continue;
                    
                int[] triangles = mesh.GetTriangles(submesh);
                    
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    Vector3 v0 = vertices[triangles[i]];
                    Vector3 v1 = vertices[triangles[i + 1]];
                    Vector3 v2 = vertices[triangles[i + 2]];
                    
                    Vector3 currentClosestPoint = VA_Helper.ClosestPointToTriangle(v0, v1, v2, point);
                        
                    // The squared distance keeps the same ordering while skipping a square root.
                    float currentDistance = (currentClosestPoint - point).sqrMagnitude;
                        
                    if (currentDistance < closestDistance)
                    {
                        closestDistance = currentDistance;
                        closestPoint    = currentClosestPoint;
                    }
                }
            }
                
            return closestPoint;
        }

        return point;
    }
}
