// Stand-in for the game engine's renderers (not the engine): they keep their settings and materials and draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Renderers keep their materials, sorting, shadow and line settings as plain values. Bounds
    /// come from the MeshFilter's mesh, a SkinnedMeshRenderer's sharedMesh or a sprite, moved into
    /// world space through the eight box corners, and isVisible tests those bounds against every
    /// camera's frustum planes.
    /// </summary>
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool enabledFlag = true;

        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool isVisible
        {
            get
            {
                if (!enabledFlag || this == null || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (Camera c in Camera.allCameras)
                    if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(c), b)) return true;
                return false;
            }
        }

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = value != null ? (Material[])value.Clone() : new Material[0]; }
        public Material material
        {
            get { if (mats.Length == 0) return null; return mats[0] = Own(mats[0]); }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) mats[i] = Own(mats[i]); return (Material[])mats.Clone(); }
            set => sharedMaterials = value;
        }
        Material Own(Material m)
        {
            if (m == null || ReferenceEquals(m.instanceOwner, this)) return m;
            var copy = new Material(m);
            copy.name = m.name.EndsWith(" (Instance)") ? m.name : m.name + " (Instance)";
            copy.instanceOwner = this;
            return copy;
        }

        public virtual Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : LocalMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                return TransformBounds(mesh.bounds, transform);
            }
        }
        internal virtual Mesh LocalMesh => null;

        internal static Bounds TransformBounds(Bounds local, Transform t)
        {
            Vector3 c = local.center, e = local.extents;
            var result = new Bounds(t.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                result.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return result;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        internal override Mesh LocalMesh => sharedMesh;
    }


    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds => sprite != null ? TransformBounds(sprite.bounds, transform) : new Bounds(transform.position, Vector3.zero);
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int positionCount { get => points.Length; set => System.Array.Resize(ref points, Mathf.Max(0, value)); }
        public float widthMultiplier { get; set; } = 1f;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPositions(Vector3[] positions) { positionCount = positions.Length; System.Array.Copy(positions, points, positions.Length); }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; } = 2f;
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
    }

    public enum ShadowProjection { CloseFit, StableFit }

    public static class QualitySettings
    {
        /// <summary>
        /// This always returns 3, whatever level is set, where Unity returns the current quality
        /// level.
        /// </summary>
        public static int GetQualityLevel() => 3;
        public static float shadowDistance { get; set; } = 40f;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
    }


    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
