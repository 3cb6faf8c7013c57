// Stand-in for the AR plug-in's UnityEngine.XR.iOS pieces that the program uses but does not hold (not the
// plug-in): AR is unsupported here, so there are no anchors, planes or camera frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
    public struct UnityARMatrix4x4
    {
        public Vector4 column0, column1, column2, column3;
        public UnityARMatrix4x4(Vector4 c0, Vector4 c1, Vector4 c2, Vector4 c3) { column0 = c0; column1 = c1; column2 = c2; column3 = c3; }
    }

    public struct ARCamera
    {
        public UnityARMatrix4x4 worldTransform;
        public UnityARMatrix4x4 projectionMatrix;
    }

    /// <summary>Keeps the plane objects made for detected planes; none are ever detected here.</summary>
    public class UnityARAnchorManager
    {
        readonly Dictionary<string, GameObject> _planes = new Dictionary<string, GameObject>();
        public void Destroy()
        {
            foreach (var go in _planes.Values) if (go != null) Object.Destroy(go);
            _planes.Clear();
        }
    }

    public static class UnityARUtility
    {
        static GameObject _planePrefab;
        public static void InitializePlanePrefab(GameObject go) { _planePrefab = go; }
    }
}
