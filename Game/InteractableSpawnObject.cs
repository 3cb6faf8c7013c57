/*
 * Marks a spot where a den accessory, an avatar accessory or an NPC is placed, chosen by whichever
 * def ID is valid first in that order. In the editor, OnDrawGizmos reloads the charts once and
 * renames the object after the def's bundle. While the parent InteractableSpawner has preview on,
 * it also builds a local preview model as the first child, gives it its own material copies and
 * applies the chosen color slot; turning preview off deletes that child. In play mode, MStart asks
 * the parent spawner whether to spawn, places the real item or NPC at this transform, then
 * destroys this marker.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;

[SelectionBase]
public class InteractableSpawnObject : ManagedBehaviour
{
    enum InteractableSpawnType
    {
        Undefined,
        DenAcc,
        NPC,
        AvatarAcc,
    }

    [Header("Den Accessory")]
    [RootSelector("Den Accessory Def", "DenAccessoryChartData", false, false)]
    [FormerlySerializedAs("defID")]
    public string denAccDefID;
    /// <summary>
    /// Index into the den accessory's list of color slots. The editor resets it to 0 when the def
    /// changes and clamps it to the last slot.
    /// </summary>
    [FormerlySerializedAs("colorIndex")]
    public int denAccColorIndex;
    [Header("Avatar Accessory")]
    [RootSelector("Avatar Accessory Def", "AvatarAccessoryChartData", false, false)]
    public string avatarAccDefID;
    /// <summary>
    /// Index into the avatar accessory's color slots. At runtime it picks the four color def IDs
    /// passed to ChangeColor.
    /// </summary>
    [FormerlySerializedAs("colorIndex")]
    public int avatarAccColorIndex;
    [Header("NPC")]
    [RootSelector("NPC Def", "AvatarChartData", false, false)]
    public string npcDefID;
    [RootSelector("NPC Emote Def", "AvatarEmoteChartData", false, false)]
    public string npcEmoteDef;
    /// <summary>
    /// Animation name played on the NPC once its mesh has finished building; an empty value means
    /// no animation.
    /// </summary>
    public string npcAnimation;

    /// <summary>
    /// Def ID last seen by the gizmo code. It is used so the object is renamed and the color index
    /// reset only when the def changes.
    /// </summary>
    string _lastDefID;
    bool _isQuitting;
    /// <summary>
    /// Static, so the three charts are reloaded from CSV once for all markers rather than on every
    /// gizmo draw.
    /// </summary>
    static bool _reloadedCharts = false;

    [FormerlySerializedAs("_lastColorIndex")]
    int _lastDenAccColorIndex = -1;
    [FormerlySerializedAs("_lastColorIndex")]
    int _lastAvatarAccColorIndex = -1;

    /// <summary>
    /// Checked in a fixed order: a valid den accessory ID wins over a valid avatar accessory ID,
    /// which wins over an NPC ID. With none valid, the marker is Undefined and nothing is drawn or
    /// spawned.
    /// </summary>
    InteractableSpawnType SpawnType
    {
        get
        {
            if (BaseDef.isValidDefID(denAccDefID))
                return InteractableSpawnType.DenAcc;
            if (BaseDef.isValidDefID(avatarAccDefID))
                return InteractableSpawnType.AvatarAcc;
            if (BaseDef.isValidDefID(npcDefID))
                return InteractableSpawnType.NPC;
            return InteractableSpawnType.Undefined;
        }
    }

    InteractableSpawner _parentSpawner;
    InteractableSpawner ParentSpawner
    {
        get
        {
            // In edit mode the parent is looked up again on every read, so a change of parent in
            // the hierarchy is picked up. In play mode the first parent found is kept.
            if (Application.isPlaying == false || _parentSpawner == null)
                _parentSpawner = GetComponentInParent<InteractableSpawner>();
            return _parentSpawner;
        }
    }

    /// <summary>
    /// Def ID the current preview child was built for. It is compared against the active def ID to
    /// detect a def change.
    /// </summary>
    string _spawnedDefID;
    Transform _spawnedObject;
    /// <summary>
    /// Has side effects. In play mode it always returns null. In edit mode it adopts the first
    /// child as the preview and destroys that child when it was not built for the active def ID,
    /// including when _spawnedDefID is still unset. Every read repeats this check.
    /// </summary>
    Transform SpawnedObject
    {
        get
        {
            if (Application.isPlaying)
                return null;

            if (_spawnedObject == null && transform.childCount >= 1)
                _spawnedObject = transform.GetChild(0);

            // Check for change in definition, delete if old object is spawned
            if (_spawnedObject != null &&
                ((SpawnType == InteractableSpawnType.DenAcc && denAccDefID != _spawnedDefID) ||
                (SpawnType == InteractableSpawnType.AvatarAcc && avatarAccDefID != _spawnedDefID) ||
                (SpawnType == InteractableSpawnType.NPC && npcDefID != _spawnedDefID)))
            {
                DestroyImmediate(_spawnedObject.gameObject);
                _spawnedObject = null;
            }

            return _spawnedObject;
        }
    }

    void OnApplicationQuit()
    {
        // Set when the application quits, so OnDrawGizmos does nothing from then on for this
        // instance.
        _isQuitting = true;
    }

    void OnDrawGizmos()
    {
        // Previews exist only in edit mode; at runtime the marker is handled by MStart instead.
        if (Application.isPlaying || _isQuitting)
            return;

        // Without a parent spawner there is no preview flag to read, so nothing is drawn.
        if (ParentSpawner == null)
            return;

        if (!_reloadedCharts)
        {
            AvatarChartData.EditorDownloadAndReloadCSVChart();
            DenAccessoryChartData.EditorDownloadAndReloadCSVChart();
            ColorChartData.EditorDownloadAndReloadCSVChart();
            _reloadedCharts = true;
        }

        switch (SpawnType)
        {
            case InteractableSpawnType.DenAcc:
                OnDrawDenAccGizmo();
                break;
            case InteractableSpawnType.AvatarAcc:
                OnDrawAvatarAccGizmo();
                break;
            case InteractableSpawnType.NPC:
                OnDrawNPCGizmo();
                break;
        }
    }

    void OnDrawNPCGizmo()
    {
        // Renames the object to the def's bundle ID only when the NPC def ID changes. An unknown
        // def leaves the name as it is, but its ID is still remembered.
        if (_lastDefID != npcDefID)
        {
            AvatarDef def = AvatarChartData.EditorGetDefWithDefID(npcDefID);
            if (def != null)
            {
                gameObject.name = def.bundleID;
            }

            _lastDefID = npcDefID;
        }

        // Builds the preview when preview is on and no matching child exists. The SpawnedObject
        // read here may itself have just deleted a child left over from another def.
        if (SpawnedObject == null && ParentSpawner.preview)
        {
            var npcDef = AvatarChartData.EditorGetDefWithDefID(npcDefID);
            string bundlePrefix = "BundledAssets/Avatars/" + npcDef.bundleID + "/";
            // Loads every GameObject asset under the avatar bundle's Model_HQ folder. A null
            // result builds nothing and leaves _spawnedDefID unchanged, so the attempt repeats on
            // the next gizmo pass.
            var outFiles = CoreBundleManager.GetLocalAssetsAtPath<GameObject>(bundlePrefix + "/Model_HQ/");

            if (outFiles != null)
            {
                foreach (var loadedGameObject in outFiles)
                {
                    var go = Instantiate<GameObject>(loadedGameObject);

                    // Remove Collision
                    var collisionNodes = new List<Transform>();
                    // Collision children are deactivated, not removed, so the preview model does
                    // not collide with anything in the scene.
                    collisionNodes.AddRange(go.transform.FindChildrenByName("box_collider"));
                    collisionNodes.AddRange(go.transform.FindChildrenByName("collision"));
                    foreach (var trans in collisionNodes)
                    {
                        trans.gameObject.SetActive(false);
                    }

                    // Passing false for worldPositionStays keeps the asset's local pose relative
                    // to this marker.
                    go.transform.SetParent(transform, false);

                    var renderersToMaterialChange = go.transform.GetAllComponentsOfType<Renderer>();

                    // Every material on each renderer is replaced with a fresh copy, so later
                    // color changes alter only this preview and not the shared source asset.
                    foreach (Renderer r in renderersToMaterialChange)
                    {
                        // Duplicate Material
                        Material newMat = new Material(r.sharedMaterial);
                        r.sharedMaterial = newMat;

                        Material[] mats = r.sharedMaterials;
                        for (int i = 0; i < mats.Length; i++)
                        {
                            Material origMat = mats[i];

                            // Duplicate Material
                            newMat = new Material(origMat);
                            mats[i] = newMat;
                        }
                        r.sharedMaterials = mats;
                    }
                }
                // Recording the def ID makes SpawnedObject keep this child on later reads.
                _spawnedDefID = npcDefID;
            }
        }
        else if (SpawnedObject != null && !ParentSpawner.preview)
        {
            // Preview was turned off. DestroyImmediate is used because Destroy is not allowed
            // outside play mode.
            DestroyImmediate(SpawnedObject.gameObject);
        }
    }

    void OnDrawDenAccGizmo()
    {
        if (_lastDefID != denAccDefID)
        {
            DenAccessoryDef def = DenAccessoryChartData.EditorGetDefWithDefID(denAccDefID);
            if (def != null)
            {
                gameObject.name = def.bundleID;
            }

            _lastDefID = denAccDefID;
            // A new def resets the color choice to slot 0 and marks the last applied index as -1
            // so the colors are applied again.
            denAccColorIndex = 0;
            _lastDenAccColorIndex = -1;
        }

        // This also runs on the pass after a preview is built, because the last applied index is
        // still -1 then. Because this step comes before the build step, a fresh preview is colored
        // one gizmo pass later.
        if (SpawnedObject != null && denAccColorIndex != _lastDenAccColorIndex)
        {
            _lastDenAccColorIndex = denAccColorIndex;

            var denAccDef = DenAccessoryChartData.EditorGetDefWithDefID(denAccDefID);
            // Modify Colors
            denAccDef.colors.Clear();

            // One list per color slot, holding the primary color of each color def in that slot.
            // Unknown color def IDs are skipped, so a slot can end up shorter than its ID list.
            var colorDefID_list = new List<List<Color>>();

            for (int x = 0; x < denAccDef.colorDefIDs.Count; x++)
            {
                var colorDefID_slot = new List<Color>();
                var colorsInSlot = denAccDef.colorDefIDs[x];
                for (int y = 0; y < colorsInSlot.Count; y++)
                {
                    var colorDef = ColorChartData.EditorGetDefWithDefID(colorsInSlot[y]);
                    if (colorDef == null)
                        continue;

                    colorDefID_slot.Add(colorDef.primaryColor);
                }

                colorDefID_list.Add(colorDefID_slot);
            }

            if (denAccDef != null)
            {
                // Clamps the index to the slot range and writes it back to the field. With 4 slots
                // an index of 7 becomes 3, and a negative index becomes 0.
                denAccColorIndex = Mathf.Clamp(denAccColorIndex, 0, colorDefID_list.Count - 1);

                var renderArr = SpawnedObject.transform.GetAllComponentsOfType<Renderer>();
                foreach (Renderer r in renderArr)
                {
                    for (int i = 0; i < r.sharedMaterials.Length; i++)
                    {
                        Material m = r.sharedMaterials[i];

                        // The first three colors of the chosen slot feed the red, green and blue
                        // channel parameters on every material of every renderer in the preview.
                        SharedUtils.SetMatParam(m, "_RedColor", colorDefID_list[denAccColorIndex][0]);
                        SharedUtils.SetMatParam(m, "_GreenColor", colorDefID_list[denAccColorIndex][1]);
                        SharedUtils.SetMatParam(m, "_BlueColor", colorDefID_list[denAccColorIndex][2]);
                    }
                }
            }
        }

        if (SpawnedObject == null && ParentSpawner.preview)
        {
            var denAccDef = DenAccessoryChartData.EditorGetDefWithDefID(denAccDefID);
            string bundlePrefix = "BundledAssets/DenAccessories/" + denAccDef.bundleID + "/";
            // Den accessory models come from the Model folder of the accessory's bundle. The rest
            // of the build mirrors the NPC preview.
            var outFiles = CoreBundleManager.GetLocalAssetsAtPath<GameObject>(bundlePrefix + "/Model/");

            if (outFiles != null)
            {
                foreach (var loadedGameObject in outFiles)
                {
                    var go = Instantiate<GameObject>(loadedGameObject);

                    // Remove Collision
                    var collisionNodes = new List<Transform>();
                    collisionNodes.AddRange(go.transform.FindChildrenByName("box_collider"));
                    collisionNodes.AddRange(go.transform.FindChildrenByName("collision"));
                    foreach (var trans in collisionNodes)
                    {
                        trans.gameObject.SetActive(false);
                    }

                    go.transform.SetParent(transform, false);

                    var renderersToMaterialChange = go.transform.GetAllComponentsOfType<Renderer>();

                    foreach (Renderer r in renderersToMaterialChange)
                    {
                        // Duplicate Material
                        Material newMat = new Material(r.sharedMaterial);
                        r.sharedMaterial = newMat;

                        Material[] mats = r.sharedMaterials;
                        for (int i = 0; i < mats.Length; i++)
                        {
                            Material origMat = mats[i];

                            // Duplicate Material
                            newMat = new Material(origMat);
                            mats[i] = newMat;
                        }
                        r.sharedMaterials = mats;
                    }
                }
                _spawnedDefID = denAccDefID;
            }
        }
        else if (SpawnedObject != null && !ParentSpawner.preview)
        {
            DestroyImmediate(SpawnedObject.gameObject);
        }
    }

    void OnDrawAvatarAccGizmo()
    {
        if (_lastDefID != avatarAccDefID)
        {
            AvatarAccessoryDef def = AvatarAccessoryChartData.EditorGetDefWithDefID(avatarAccDefID);
            if (def != null)
            {
                gameObject.name = def.bundleID;
            }

            _lastDefID = avatarAccDefID;
            avatarAccColorIndex = 0;
            _lastAvatarAccColorIndex = -1;
        }

        if (SpawnedObject != null && avatarAccColorIndex != _lastAvatarAccColorIndex)
        {
            _lastAvatarAccColorIndex = avatarAccColorIndex;

            var avatarAccDef = AvatarAccessoryChartData.EditorGetDefWithDefID(avatarAccDefID);
            // Modify Colors
            avatarAccDef.colors.Clear();

            var colorDefID_list = new List<List<Color>>();

            for (int x = 0; x < avatarAccDef.colorDefIDs.Count; x++)
            {
                var colorDefID_slot = new List<Color>();
                var colorsInSlot = avatarAccDef.colorDefIDs[x];
                for (int y = 0; y < colorsInSlot.Count; y++)
                {
                    var colorDef = ColorChartData.EditorGetDefWithDefID(colorsInSlot[y]);
                    if (colorDef == null)
                        continue;

                    colorDefID_slot.Add(colorDef.primaryColor);
                }

                colorDefID_list.Add(colorDefID_slot);
            }

            if (avatarAccDef != null)
            {
                // Same clamping as the den accessory path: with 2 slots, an index of 5 becomes 1.
                avatarAccColorIndex = Mathf.Clamp(avatarAccColorIndex, 0, colorDefID_list.Count - 1);

                var renderArr = SpawnedObject.transform.GetAllComponentsOfType<Renderer>();
                foreach (Renderer r in renderArr)
                {
                    for (int i = 0; i < r.sharedMaterials.Length; i++)
                    {
                        Material m = r.sharedMaterials[i];

                        SharedUtils.SetMatParam(m, "_RedColor", colorDefID_list[avatarAccColorIndex][0]);
                        SharedUtils.SetMatParam(m, "_GreenColor", colorDefID_list[avatarAccColorIndex][1]);
                        SharedUtils.SetMatParam(m, "_BlueColor", colorDefID_list[avatarAccColorIndex][2]);
                    }
                }
            }
        }

        if (SpawnedObject == null && ParentSpawner.preview)
        {
            var avatarAccDef = AvatarAccessoryChartData.EditorGetDefWithDefID(avatarAccDefID);
            string bundlePrefix = "BundledAssets/AvatarAccessories/" + avatarAccDef.bundleID + "/";
            // Avatar accessories load from Model1/Model_HQ inside the accessory's bundle.
            var outFiles = CoreBundleManager.GetLocalAssetsAtPath<GameObject>(bundlePrefix + "/Model1/Model_HQ/");

            if (outFiles != null)
            {
                foreach (var loadedGameObject in outFiles)
                {
                    var go = Instantiate<GameObject>(loadedGameObject);

                    // Remove Collision
                    var collisionNodes = new List<Transform>();
                    collisionNodes.AddRange(go.transform.FindChildrenByName("box_collider"));
                    collisionNodes.AddRange(go.transform.FindChildrenByName("collision"));
                    foreach (var trans in collisionNodes)
                    {
                        trans.gameObject.SetActive(false);
                    }

                    go.transform.SetParent(transform, false);

                    var renderersToMaterialChange = go.transform.GetAllComponentsOfType<Renderer>();

                    foreach (Renderer r in renderersToMaterialChange)
                    {
                        // Duplicate Material
                        Material newMat = new Material(r.sharedMaterial);
                        r.sharedMaterial = newMat;

                        Material[] mats = r.sharedMaterials;
                        for (int i = 0; i < mats.Length; i++)
                        {
                            Material origMat = mats[i];

                            // Duplicate Material
                            newMat = new Material(origMat);
                            mats[i] = newMat;
                        }
                        r.sharedMaterials = mats;
                    }
                }
                _spawnedDefID = avatarAccDefID;
            }
        }
        else if (SpawnedObject != null && !ParentSpawner.preview)
        {
            DestroyImmediate(SpawnedObject.gameObject);
        }
    }

    public override void MStart()
    {
        // A marker outside any InteractableSpawner is removed at start without spawning anything.
        if (ParentSpawner == null)
        {
            Destroy(gameObject);
            return;
        }

        // The parent decides once, at start, whether anything appears; the marker is destroyed
        // either way.
        bool shouldSpawn = ParentSpawner.ShouldSpawn();

        if (shouldSpawn)
        {
            switch (SpawnType)
            {
                case InteractableSpawnType.DenAcc:
                    // Den accessories are placed through Interactable.Spawn at this transform with
                    // the chosen color index.
                    Interactable.Spawn(denAccDefID, denAccColorIndex, transform);
                    break;
                case InteractableSpawnType.AvatarAcc:
                    GameObject loadedGameObject = null;
                    // loadedGameObject is set only if the callback runs before this call returns;
                    // otherwise nothing is placed.
                    SharedUtils.GetDenAccessoryModel(avatarAccDefID, inLoadedGameObject => { loadedGameObject = inLoadedGameObject; }, null);
                    if (loadedGameObject == null)
                        break;
                    loadedGameObject.transform.SetParent(transform, false);
        
                    loadedGameObject.transform.SplitAllMaterials();
        
                    AvatarAccessoryDef accessoryDef = AvatarAccessoryChartData.GetDefWithDefID(avatarAccDefID);
        
                    // The four color def IDs of the chosen slot are passed in order.
                    // avatarAccColorIndex is used as it stands, without the clamping the editor
                    // applies.
                    SharedUtils.ChangeColor(loadedGameObject,
                        accessoryDef.colorDefIDs[avatarAccColorIndex][0],
                        accessoryDef.colorDefIDs[avatarAccColorIndex][1],
                        accessoryDef.colorDefIDs[avatarAccColorIndex][2],
                        accessoryDef.colorDefIDs[avatarAccColorIndex][3]);
                    break;
                case InteractableSpawnType.NPC:
                    // Each spawned NPC gets a freshly generated random name and is created at this
                    // marker's position and rotation.
                    string npcName = AvatarNameUtils.GenerateRandomName();
                    AvatarInfo info = AvatarInfo.CreateNPC(npcName, npcDefID);
                    var npcActor = AvatarManager.CreateAvatarNow("22085", info, transform.position, transform.rotation, null);
                    if (!string.IsNullOrEmpty(npcAnimation))
                    {
                        // Both coroutines run on the NPC actor rather than on this marker, because
                        // the marker is destroyed at the end of MStart and its coroutines would
                        // stop with it.
                        npcActor.StartCoroutine(NPCPlayAnimationWhenFinishedLoading(npcActor, npcAnimation));
                    }
                    if (BaseDef.isValidDefID(npcEmoteDef))
                    {
                        npcActor.StartCoroutine(NPCPlayEmoteWhenFinishedLoading(npcActor, npcEmoteDef));
                    }
                    break;
            }
        }

        // Runs on every path, including when nothing was spawned, so markers never outlive start.
        Destroy(gameObject);
    }


    private IEnumerator NPCPlayAnimationWhenFinishedLoading(ActorBase inNPCActor, string inAnimationName)
    {
        // Polls once per frame until the actor's mesh reports that it has finished building.
        while (inNPCActor.Mesh.finishedBuilding == false)
        {
            yield return null;
        }
        // Plays the npcAnimation field; the call site passes that same value as inAnimationName.
        inNPCActor.PlayAnim(npcAnimation, false);
    }


    private IEnumerator NPCPlayEmoteWhenFinishedLoading(ActorBase inNPCActor, string inEmoteDefID)
    {
        while (inNPCActor.Mesh.finishedBuilding == false)
        {
            yield return null;
        }
        while (true)
        {
            // The emote def is fetched again on every repeat. The field npcEmoteDef holds the
            // value passed in as inEmoteDefID.
            inNPCActor.ActorUI.ShowEmote(AvatarEmoteChartData.GetDefWithDefID( npcEmoteDef ), null);
            // Random.Range with two ints excludes the upper bound, so the wait is a whole number
            // of seconds from 4 to 9.
            yield return new WaitForSeconds(UnityEngine.Random.Range(4, 10));
        }
    }
}
