/*
 * Counts paired with native pointers to face vertices, texture coordinates and triangle indices;
 * warning 649 about never-assigned fields is silenced here.
 */
#pragma warning disable 649
using UnityEngine;
using System;

namespace UnityEngine.XR.iOS
{
    public struct UnityARFaceGeometry
    {
        public int vertexCount;
        public IntPtr vertices;
        public int textureCoordinateCount;
        public IntPtr textureCoordinates;
        public int triangleCount;
        public IntPtr triangleIndices;
    }
}
#pragma warning restore 649
