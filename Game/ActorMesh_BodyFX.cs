/*
 * Plays a surface-dependent effect at the actor's body while the actor stands on ground whose
 * surface definition names a body FX bundle. InitUpdater starts an endless coroutine. Each pass
 * raycasts from the body node and looks up the surface by the mover's current ground collision
 * name. It then either starts that bundle on a lazily created AttachedFXController or stops all of
 * its effects. The body node is ActorMesh.OffsetBase, read on first use or again through
 * RefreshBodyFXNode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class ActorMesh_BodyFX : MonoBehaviour
{
    private ActorMesh _actorMesh;
    private Actor_Mover_World _actorMoverWorld;
    private Transform _bodyFXNode;
    private AttachedFXController _bodyAttachedFXController;
    [System.NonSerialized]
    private WorldSurfaceDef _lastSurfaceDef;

    /// <summary>
    /// Component lookups are cached on first use; ActorMesh and Actor_Mover_World are expected on
    /// this same GameObject.
    /// </summary>
    private ActorMesh ActorMesh
    {
        get
        {
            if (_actorMesh == null)
            {
                _actorMesh = GetComponent<ActorMesh>();
            }
            return _actorMesh;
        }
    }

    private Actor_Mover_World Actor_Mover_World
    {
        get
        {
            if (_actorMoverWorld == null)
            {
                _actorMoverWorld = GetComponent<Actor_Mover_World>();
            }
            return _actorMoverWorld;
        }
    }

    private Transform BodyFXNode
    {
        get
        {
            if (_bodyFXNode == null)
            {
                FindBodyFXNode();
            }
            return _bodyFXNode;
        }
    }

    /// <summary>
    /// Created on first access as a child of BodyFXNode with zero local position, identity rotation
    /// and unit scale, so its effects follow that node.
    /// </summary>
    private AttachedFXController BodyAttachedFXController
    {
        get
        {
            if (_bodyAttachedFXController == null)
            {
                var footFXGO = new GameObject("FootAttachedFXController");
                var footAttachedFXController = footFXGO.AddComponent<AttachedFXController>();
                footFXGO.transform.parent = BodyFXNode;
                footFXGO.transform.localPosition = CoreSharedUtils.Zero;
                footFXGO.transform.localRotation = CoreSharedUtils.Identity;
                footFXGO.transform.localScale = CoreSharedUtils.One;
                footFXGO.SetActive(true);
                _bodyAttachedFXController = footAttachedFXController;
            }
            return _bodyAttachedFXController;
        }
    }

    public void InitUpdater()
    {
        StartCoroutine(UpdateCoroutine());
    }

    /// <summary>
    /// Only re-reads the node; a controller that already exists keeps its old parent and is not
    /// moved.
    /// </summary>
    public void RefreshBodyFXNode()
    {
        FindBodyFXNode();
    }

    private void FindBodyFXNode()
    {
        _bodyFXNode = ActorMesh.OffsetBase;
    }

    private IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            bool activatedFX = false;
            Vector3 groundPoint = Vector3.zero;
            Vector3 groundNormal = Vector3.zero;
            // The surface name used next is read from the mover's CurrentGroundCollisionName after
            // this raycast.
            Actor_Mover_World.RaycastToGround(BodyFXNode, Vector3.up, ref groundPoint, ref groundNormal);
            WorldSurfaceDef surfaceDef = ChartDataObject<WorldSurfaceDef, WorldSurfaceChartData>.instance.SurfaceDict.GetExistingEntryOrNull(Actor_Mover_World.CurrentGroundCollisionName);
            if (surfaceDef != null && !string.IsNullOrEmpty(surfaceDef.bodyFXBundleID))
            {
                activatedFX = true;
                // While the surface keeps its bundle, the play coroutine is started again on every
                // pass, roughly every 0.1 seconds plus a frame.
                StartCoroutine(BodyAttachedFXController.PlayFXWithBundleID(surfaceDef.bodyFXBundleID, true, true));
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                BodyAttachedFXController.StopAllFX();
            }
            if (!activatedFX)
            {
                BodyAttachedFXController.StopAllFX();
            }
            // Waiting for the end of the frame keeps the loop at one pass per frame at most.
            yield return new WaitForEndOfFrame();
        }
    }
}
