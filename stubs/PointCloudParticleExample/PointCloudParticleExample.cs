// Stand-in for the AR plug-in's PointCloudParticleExample script, not the plug-in itself. AR is
// unsupported on this machine: it is a plain component that shows no scanned points.
using UnityEngine;

public class PointCloudParticleExample : MonoBehaviour
{
}
