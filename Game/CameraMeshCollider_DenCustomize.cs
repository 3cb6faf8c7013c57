/*
 * Uses the base class's nearest-point mesh queries unchanged, adding no members.
 */
using UnityEngine;

[RequireComponent(typeof(MeshCollider))] 
public class CameraMeshCollider_DenCustomize : CameraMeshColliderBase 
{
}
