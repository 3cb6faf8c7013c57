/*
 * Finds the nearest point on this object's mesh surface to a world-space position. Awake caches
 * the mesh's vertices, triangle indices, a VertTriList and a KD tree. ClosestPointOnSurface moves
 * the query into local space, where the cached vertices live, and NearestPointOnMesh tests the
 * triangles that the VertTriList gives for each vertex, keeping the smallest squared distance. The
 * result goes back to world space. Awake must run before any query, since the cached arrays start
 * null.
 */
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
public abstract class CameraMeshColliderBase : MonoBehaviour
{
  private int[] _tris;
  private Vector3[] _verts;
  private KDTree _kdTree;
  private VertTriList _vertexTri;

  public void Awake()
  {
    MeshFilter mf = GetComponent<MeshFilter>();
    Mesh m = mf.mesh;
    _vertexTri = new VertTriList(m);
    _verts = m.vertices;
    _tris = m.triangles;
    _kdTree = KDTree.MakeFromPoints(_verts);
  }

  public Vector3 ClosestPointOnSurface(Vector3 inPosition)
  {
    inPosition = transform.InverseTransformPoint(inPosition);
    return transform.TransformPoint(NearestPointOnMesh(inPosition, _verts, _kdTree, _tris, _vertexTri));
  }

  private Vector3 NearestPointOnMesh(Vector3 pt, Vector3[] verts, KDTree vertProx, int[] tri, VertTriList vt)
  {
    Vector3 closest = Vector3.zero;
    Vector3 cp;
    // Squared-distance start value. A mesh with no vertices, or none within 10000 units (1e8
    // squared), leaves closest at Vector3.zero, which is the transform's origin once converted
    // back.
    float dist = 100000000;
    for (int i = 0; i < verts.Length; i++)
    {
      int[] trix = vt[i];
      for (int j = 0; j < trix.Length; j++)
      {
        // Each triangle takes three consecutive slots in tri, so triangle 5 reads slots 15, 16 and
        // 17.
        int trixBase = trix[j] * 3;
        Vector3 v0 = verts[tri[trixBase]];
        Vector3 v1 = verts[tri[trixBase + 1]];
        Vector3 v2 = verts[tri[trixBase + 2]];
        ClosestPointOnTriangleToPoint(ref pt, ref v0, ref v1, ref v2, out cp);
        // Squared length ranks distances the same way as true length, without a square root.
        float d = (pt - cp).sqrMagnitude;
        if (d < dist)
        {
          closest = cp;
          dist = d;
        }
      }
    }
    return closest;
  }


  /// <summary>
  /// Classifies the point into the vertex, edge or face region of triangle ABC using dot products,
  /// and returns the matching vertex, the projection onto an edge, or a barycentric interior point.
  /// The ref parameters avoid copying the structs.
  /// </summary>
  public static void ClosestPointOnTriangleToPoint(ref Vector3 point, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out Vector3 result)
  {
    Vector3 ab = vertex2 - vertex1;
    Vector3 ac = vertex3 - vertex1;
    Vector3 ap = point - vertex1;

    float d1 = Vector3.Dot(ab, ap);
    float d2 = Vector3.Dot(ac, ap);
    // The point lies behind A along both AB and AC, so A is closest. With A=(0,0,0), B=(1,0,0),
    // C=(0,1,0) and P=(-1,-1,0), d1=-1 and d2=-1, which gives A.
    if (d1 <= 0f && d2 <= 0f)
    {
      result = vertex1; //#1
      return;
    }

    Vector3 bp = point - vertex2;
    float d3 = Vector3.Dot(ab, bp);
    float d4 = Vector3.Dot(ac, bp);
    if (d3 >= 0f && d4 <= d3)
    {
      result = vertex2; // #2
      return;
    }

    float vc = d1 * d4 - d3 * d2;
    // The point projects between A and B, outside the face, so it lands on AB at parameter
    // d1/(d1-d3).
    if (vc <= 0f && d1 >= 0f && d3 <= 0f)
    {
      float v = d1 / (d1 - d3);
      result = vertex1 + v * ab; //#3
      return;
    }

    Vector3 cp = point - vertex3;
    float d5 = Vector3.Dot(ab, cp);
    float d6 = Vector3.Dot(ac, cp);
    if (d6 >= 0f && d5 <= d6)
    {
      result = vertex3; //#4
      return;
    }

    float vb = d5 * d2 - d1 * d6;
    if (vb <= 0f && d2 >= 0f && d6 <= 0f)
    {
      float w = d2 / (d2 - d6);
      result = vertex1 + w * ac; //#5
      return;
    }

    float va = d3 * d6 - d5 * d4;
    // The point projects onto edge BC, at a fraction of the way from B toward C.
    if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f)
    {
      float w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
      result = vertex2 + w * (vertex3 - vertex2); //#6
      return;
    }

    // Interior case with barycentric weights. For P=(0.25,0.25,1) on the triangle above: va=0.5,
    // vb=0.25 and vc=0.25, so v2=w2=0.25, which gives (0.25,0.25,0).
    float denom = 1f / (va + vb + vc);
    float v2 = vb * denom;
    float w2 = vc * denom;
    result = vertex1 + ab * v2 + ac * w2; //#0
  }
}
