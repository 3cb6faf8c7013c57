/*
 * Tracks up to four foot nodes, found by the names of the ActorMeshFootFXNode values, through a
 * Planted or Lifted state per foot. It plays a ground-surface effect and a footstep sound when a
 * foot returns to Planted. The coroutine started by InitUpdater checks every foot each frame and
 * compares its y with the position stored on the previous pass. Each foot uses its own
 * AttachedFXController, created lazily under that foot's node. The node, state and controller
 * arrays are all indexed 0 to 3 and must stay aligned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class ActorMesh_FootFX : MonoBehaviour
{
    private ActorMesh _actorMesh;
    private Actor_Mover_World _actorMoverWorld;
    private Transform[] _footFXNodes;
    private AttachedFXController[] _footAttachedFXControllers;
    private ActorMeshFootState[] _footGroundState;
    /// <summary>
    /// Each foot's world position from the previous pass; it starts at zero, so each foot's first
    /// comparison is against the origin.
    /// </summary>
    private Vector3[] _lastFootPos = new Vector3[4];
    [System.NonSerialized]
    private WorldSurfaceDef _lastSurfaceDef;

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

    private Transform[] FootFXNodes
    {
        get
        {
            // The search runs again whenever the array length is not 4, so an enum with a
            // different value count triggers a fresh search on every access.
            if (_footFXNodes == null || _footFXNodes.Length != 4)
            {
                FindFootFXNodes();
            }
            return _footFXNodes;
        }
    }

    private AttachedFXController[] FootAttachedFXControllers
    {
        get
        {
            // A controller is created for any foot whose node exists but whose controller is
            // missing or destroyed, so nodes found later by RefreshFootFXNodes also get one.
            if (_footAttachedFXControllers == null)
            {
                _footAttachedFXControllers = new AttachedFXController[4];
            }
            for (int i = 0; i < 4; i++)
            {
                if (FootFXNodes[i] == null || _footAttachedFXControllers[i] != null)
                {
                    continue;
                }
                Transform transform = FootFXNodes[i];
                // Before attaching, the foot node is moved vertically to the actor root's y while
                // keeping its x and z; this happens once per controller created.
                transform.position = new Vector3(transform.position.x, base.transform.position.y, transform.position.z);
                var golocal = new GameObject("FootAttachedFXController");
                var attachedFXController = golocal.AddComponent<AttachedFXController>();
                golocal.transform.parent = FootFXNodes[i];
                golocal.transform.localPosition = CoreSharedUtils.Zero;
                golocal.transform.localRotation = CoreSharedUtils.Identity;
                golocal.transform.localScale = CoreSharedUtils.One;
                golocal.SetActive(true);
                _footAttachedFXControllers[i] = attachedFXController;
            }
            return _footAttachedFXControllers;
        }
    }

    public void InitUpdater()
    {
        StartCoroutine(UpdateCoroutine());
    }

    public void RefreshFootFXNodes()
    {
        FindFootFXNodes();
    }

    private void FindFootFXNodes()
    {
        var values = (ActorMeshFootFXNode[])System.Enum.GetValues(typeof(ActorMeshFootFXNode));
        _footFXNodes = new Transform[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            _footFXNodes[i] = FindFXNodeTransformOnMesh(values[i]);
        }
        // Every foot restarts as Planted whenever the nodes are searched again, so a refresh
        // resets foot tracking.
        _footGroundState = new ActorMeshFootState[4];
        for (int j = 0; j < 4; j++)
        {
            _footGroundState[j] = ActorMeshFootState.Planted;
        }
    }

    public Transform FindFXNodeTransformOnMesh(ActorMeshFootFXNode inFXNode)
    {
        string name = inFXNode.ToString();
        // Returns null when no child carries the enum value's name.
        Transform transform = base.transform.FindChildByName(name);
        if (transform != null)
        {
            return transform;
        }
        return null;
    }

    public void EnableFootFXForCollisionName(string inName)
    {
    }

    private IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            for (int i = 0; i < 4; i++)
            {
                Transform cTrans = FootFXNodes[i];
                if (cTrans == null)
                {
                    continue;
                }
                // Height is measured from the actor root; a foot at y 1.05 with the root at 1.0
                // gives 0.05, below the 0.1 landing threshold.
                float cHeight = cTrans.position.y - base.transform.position.y;
                ActorMeshFootState state = _footGroundState[i];
                bool activatedFX = false;
                if (state == ActorMeshFootState.Planted)
                {
                    // A planted foot can change state only if mover speed is at least 0.03 or the
                    // current animation is not a movement animation.
                    if (Actor_Mover_World.VelocityMagnitude >= 0.03f || !ActorMesh.IsMovementAnimation)
                    {
                        // The foot must be lower than on the last pass by at least 0.02; a last y
                        // of 1.10 and a current y of 1.07 gives 0.03 and marks it Lifted, while a
                        // rise of any size does not.
                        if (_lastFootPos[i].y - cTrans.position.y > 0f && Mathf.Abs(_lastFootPos[i].y - cTrans.position.y) >= 0.02f)
                        {
                            FootAttachedFXControllers[i].StopAllFX();
                            _footGroundState[i] = ActorMeshFootState.Lifted;
                        }
                    }
                }
                else if (state == ActorMeshFootState.Lifted && cHeight < 0.1f)
                {
                    Vector3 groundPoint = Vector3.zero;
                    Vector3 groundNormal = Vector3.zero;
                    string surfaceName = Actor_Mover_World.CurrentGroundCollisionName;
                    // An active accessory set can replace the surface name used for the lookup;
                    // the footstep sound below still uses the mover's own collision name.
                    if (ActorMesh.ActiveAccessorySetDef != null && !string.IsNullOrEmpty(ActorMesh.ActiveAccessorySetDef.overrideGroundCollisionFX))
                    {
                        surfaceName = ActorMesh.ActiveAccessorySetDef.overrideGroundCollisionFX;
                    }
                    Actor_Mover_World.RaycastToGround(cTrans, Vector3.up, ref groundPoint, ref groundNormal);
                    WorldSurfaceDef surfaceDef = ChartDataObject<WorldSurfaceDef, WorldSurfaceChartData>.instance.SurfaceDict.GetExistingEntryOrNull(surfaceName);
                    if (surfaceDef != null && !string.IsNullOrEmpty(surfaceDef.footFXBundleID))
                    {
                        activatedFX = true;
                        // Yielding on the started coroutine suspends this loop until playback
                        // returns, so the sound and the remaining feet wait for it.
                        yield return StartCoroutine(FootAttachedFXControllers[i].PlayFXWithBundleID(surfaceDef.footFXBundleID, true, true));
                        if (ActorMesh.IsLocal)
                        {
                            CoreAudioManager.PlayFootstepSound(ActorMesh.AvatarDef.footstepSoundType, Actor_Mover_World.CurrentGroundCollisionName, cTrans.position);
                        }
                    }
                    else
                    {
                        FootAttachedFXControllers[i].StopAllFX();
                    }
                    // The foot returns to Planted whether or not a bundle was found; a Lifted foot
                    // at height 0.1 or more stays Lifted.
                    _footGroundState[i] = ActorMeshFootState.Planted;
                }
                // activatedFX is true only on a landing that started effects, so every other pass
                // stops this foot's effects, including the pass right after a landing.
                if (!activatedFX)
                {
                    FootAttachedFXControllers[i].StopAllFX();
                }
                // Recorded after the state checks so that the next pass compares against this
                // frame's position.
                _lastFootPos[i] = cTrans.position;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
