using UnityEngine;
using System;

namespace UnityEngine.XR.iOS
{
    [Serializable]
    //this is used to transfer video information between the native plugin and unity
    public struct UnityVideoParams
    {
        public int yWidth;
        public int yHeight;
        public int screenOrientation;
        public float texCoordScale;
        /// <summary>
        /// This holds only a native address, not a managed reference.
        /// </summary>
        public IntPtr cvPixelBufferPtr;
    }
}
