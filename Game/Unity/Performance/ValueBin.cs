/*
 * Serializable struct pairing a float v with an int f.
 */
using System;

namespace Unity.Performance
{
    [Serializable]
    public struct ValueBin
    {
        public float    v;
        public int      f;
    }
}
