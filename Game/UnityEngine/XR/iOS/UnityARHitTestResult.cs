/*
 * Hit-test result holding type flags, distance, local and world transforms, a native anchor
 * pointer, and a validity flag.
 */
using UnityEngine;

namespace UnityEngine.XR.iOS
{
    public struct UnityARHitTestResult
    {
        public ARHitTestResultType type;
        public double distance;
        public Matrix4x4 localTransform;
        public Matrix4x4 worldTransform;
        public System.IntPtr anchor;
        public bool isValid;
    }
}
