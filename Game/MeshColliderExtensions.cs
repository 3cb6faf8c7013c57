/*
 * Finds the point on a mesh collider's surface nearest to a given point. It tests every triangle
 * in world space with a per-triangle closest-point routine, and falls back to the collider bounds
 * when no mesh is found.
 */
using UnityEngine;

/// <summary>
/// Extensions on MeshCollider.
/// </summary>
public static class MeshColliderExtensions
{
	/// <summary>
	/// The point of the collider's mesh surface nearest to inPoint (world space). Without a mesh,
	/// the nearest point of its bounds.
	/// </summary>
	public static Vector3 ClosestPointOnSurface(this MeshCollider inCollider, Vector3 inPoint)
	{
		Mesh mesh = inCollider.sharedMesh;
		if (mesh == null)
		{
			// Falls back to the mesh of a MeshFilter on the same object when the collider has
			// none.
			MeshFilter filter = inCollider.GetComponent<MeshFilter>();
			mesh = filter != null ? filter.sharedMesh : null;
		}
		if (mesh == null)
		{
			return inCollider.ClosestPointOnBounds(inPoint);
		}

		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		Transform transform = inCollider.transform;
		// The bounds point is the answer only if the mesh has no complete triangle; the first
		// triangle always beats float.MaxValue.
		Vector3 best = inCollider.ClosestPointOnBounds(inPoint);
		float bestDistance = float.MaxValue;

		// Cost grows with the triangle count on every call. Comparing squared distances avoids a
		// square root.
		for (int i = 0; i + 2 < triangles.Length; i += 3)
		{
			Vector3 a = transform.TransformPoint(vertices[triangles[i]]);
			Vector3 b = transform.TransformPoint(vertices[triangles[i + 1]]);
			Vector3 c = transform.TransformPoint(vertices[triangles[i + 2]]);
			Vector3 candidate = ClosestPointOnTriangle(inPoint, a, b, c);
			float distance = (candidate - inPoint).sqrMagnitude;
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = candidate;
			}
		}
		return best;
	}

	/// <summary>
	/// Nearest point of triangle abc to p (by the triangle's regions: vertices, edges, face).
	/// </summary>
	public static Vector3 ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
	{
		// Tests the vertex regions, then the edge regions, then the face. Example: with a=(0,0,0),
		// b=(1,0,0), c=(0,1,0) and p=(-1,-1,0), d1=-1 and d2=-1, so a is returned.
		Vector3 ab = b - a;
		Vector3 ac = c - a;
		Vector3 ap = p - a;
		float d1 = Vector3.Dot(ab, ap);
		float d2 = Vector3.Dot(ac, ap);
		if (d1 <= 0f && d2 <= 0f) return a;

		Vector3 bp = p - b;
		float d3 = Vector3.Dot(ab, bp);
		float d4 = Vector3.Dot(ac, bp);
		if (d3 >= 0f && d4 <= d3) return b;

		// vc is the scaled barycentric weight of c. When vc <= 0 and p lies between a and b along
		// ab, p is beside edge ab and is projected onto it.
		float vc = d1 * d4 - d3 * d2;
		if (vc <= 0f && d1 >= 0f && d3 <= 0f)
		{
			return a + ab * (d1 / (d1 - d3));
		}

		Vector3 cp = p - c;
		float d5 = Vector3.Dot(ab, cp);
		float d6 = Vector3.Dot(ac, cp);
		if (d6 >= 0f && d5 <= d6) return c;

		float vb = d5 * d2 - d1 * d6;
		if (vb <= 0f && d2 >= 0f && d6 <= 0f)
		{
			return a + ac * (d2 / (d2 - d6));
		}

		float va = d3 * d6 - d5 * d4;
		if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f)
		{
			return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
		}

		// Inside the face, v and w are the normalized barycentric weights of b and c.
		float denominator = 1f / (va + vb + vc);
		float v = vb * denominator;
		float w = vc * denominator;
		return a + ab * v + ac * w;
	}
}
