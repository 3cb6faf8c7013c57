/*
 * Spawns an NPC avatar for each avatar definition in the chart data under a UI grid, then dresses
 * all of them in a chosen accessory. MStart sets a static instance and MOnDestroy clears it, so
 * other code can reach the spawner while it exists. The spawn coroutine waits for chart data,
 * creates the avatars and repositions the grid. The accessory coroutine then waits for each
 * avatar's mesh to finish building, clears its accessories, waits a frame and applies the single
 * accessory as an override.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugRoom_SpawnAvatars : ManagedBehaviour
{
    public UIGrid grid;
    private string _lastDefId;
    List<ActorBase> _actorBases = new List<ActorBase>();

    public static DebugRoom_SpawnAvatars instance { get; private set; }

    public override void MStart()
    {
        base.MStart();

        instance = this;
    }

    public void SpawnAvatars()
    {
        // Once any avatar has been spawned, further calls do nothing, so the grid is filled only
        // once.
        if (_actorBases.Count == 0)
        {
            StartCoroutine(SpawnAvatarsCoroutine());
        }
    }

    public IEnumerator SpawnAvatarsCoroutine()
    {
        // The chart data may not be loaded yet, so this checks again each frame until it is.
        while (ChartDataObject<AvatarDef, AvatarChartData>.instance == null)
        {
            yield return null;
        }

        List<string> sDefIds = ChartDataObject<AvatarDef, AvatarChartData>.GetDefIDs();

        for (int ii = 0; ii < sDefIds.Count; ii++)
        {
            if (sDefIds[ii] == "19752" || sDefIds[ii] == "41070")
            {
                continue;
            }

            AvatarDef cAvatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(sDefIds[ii], false);

            // Missing definitions and pets are skipped, as are avatars whose info cannot be built.
            if (cAvatarDef == null || cAvatarDef.isPet)
            {
                continue;
            }

            string sName = LocalizationChartData.GetString(cAvatarDef.localizedNameID);

            AvatarInfo cAvatarInfo = AvatarInfo.CreateNPC(sName, cAvatarDef);

            if (cAvatarInfo == null)
            {
                continue;
            }

            ActorBase cActorBase = AvatarManager.CreateAvatarNow("29427", cAvatarInfo, grid.transform.position, grid.transform.rotation);

            // An avatar that was not created (its actor prefab missing) is left out.
            if (cActorBase == null)
            {
                continue;
            }

            cActorBase.transform.parent = grid.transform;
            // Resetting local scale and position under the grid leaves the layout to
            // grid.Reposition.
            cActorBase.transform.localScale = CoreSharedUtils.One;
            cActorBase.transform.localPosition = CoreSharedUtils.Zero;

            _actorBases.Add(cActorBase);
        }

        grid.Reposition();
    }

    public void SpawnAccessory(string inAccessoryId)
    {
        StartCoroutine(SpawnAccessoryCoroutine(inAccessoryId));
    }

    public IEnumerator SpawnAccessoryCoroutine(string inAccessoryId)
    {
        AvatarAccessoryDef cAvatarAccessoryDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inAccessoryId);

        // Asking again for the accessory that was last applied, or for an unknown id, does
        // nothing.
        if (cAvatarAccessoryDef == null || cAvatarAccessoryDef.defID == _lastDefId)
        {
            yield break;
        }

        _lastDefId = cAvatarAccessoryDef.defID;

        // The same one-item list is given to every actor as its override accessories.
        List<ClothingInfo> cClothingInfos = new List<ClothingInfo>();
        ClothingInfo cClothingInfo = StoreManager.GetAvatarAccessoryInfo(cAvatarAccessoryDef);
        cClothingInfos.Add(cClothingInfo);

        for (int ii = 0; ii < _actorBases.Count; ii++)
        {
            // Accessories are changed only after the avatar's mesh has finished building, waiting
            // frame by frame.
            while (!_actorBases[ii].Mesh.finishedBuilding)
            {
                yield return null;
            }

            _actorBases[ii].ClearAllAccessories();
            // A frame passes between clearing and applying, so the clear is handled before the new
            // accessory goes on.
            yield return null;

            _actorBases[ii].overrideAccessories = cClothingInfos;
            _actorBases[ii].UpdateAccessoriesFromInfo();
        }
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }
}
