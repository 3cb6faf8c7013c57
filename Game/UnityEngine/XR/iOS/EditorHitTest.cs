/*
 * Holds a fixed message id and the settings of an editor hit-test component: a hit transform, a
 * layer mask and a 30-unit maximum ray distance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.XR.iOS
{
    public static class SubMessageIds
    {
        public static System.Guid editorInitARKit => System.Guid.Parse("2e5d7c45-daef-474d-bf55-1f02f0a10b69");
    }

    public class EditorHitTest : MonoBehaviour
    {
        public Transform m_HitTransform;
        public LayerMask collisionLayerMask;

        public float maxRayDistance = 30.0f;
    }
}
