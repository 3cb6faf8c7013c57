/*
 * Spawner that also places a wallpaper and a flooring den item by def ID. MStart runs Init as a
 * coroutine only when ShouldSpawn allows it. Init waits for the managers it needs, then starts
 * each item's spawn on GCR.instance.
 */
using UnityEngine;

public class InteractableSpawnerEpicDen : InteractableSpawner
{
    [RootSelector("Use WallpaperRef", "DenAccessoryChartData", false, false)]
    public string wallpaperID;
    [RootSelector("Use FlooringRef", "DenAccessoryChartData", false, false)]
    public string flooringID;

    System.Collections.IEnumerator Init()
    {
        // Waits frame by frame until both the den item manager and the local avatar exist, since
        // the spawn below uses the den item manager.
        while (DenItemManager.instance == null || Avatar_Local.instance == null)
        {
            yield return null;
        }

        if (BaseDef.isValidDefID(wallpaperID))
        {
            DenAccessoryDef wallpaperDef = DenAccessoryChartData.GetDefWithDefID(wallpaperID);
            // The def must be of wallpaper type; a def of any other type is ignored.
            if (wallpaperDef.itemType == DenAccessoryDef.EItemType.WALLPAPER)
            {
                DenAccessoryInfo defInfo = new DenAccessoryInfo();
                defInfo.def = wallpaperDef;
                // The spawn coroutine runs on GCR.instance rather than on this spawner.
                GCR.instance.StartCoroutine( DenItemManager.instance.External_SpawnDenItemInWorld(defInfo, false) );
            }
        }

        if (BaseDef.isValidDefID(flooringID))
        {
            DenAccessoryDef flooringDef = DenAccessoryChartData.GetDefWithDefID(flooringID);
            // Same rule for flooring: only a FLOORING def is spawned.
            if (flooringDef.itemType == DenAccessoryDef.EItemType.FLOORING)
            {
                DenAccessoryInfo defInfo = new DenAccessoryInfo();
                defInfo.def = flooringDef;
                GCR.instance.StartCoroutine( DenItemManager.instance.External_SpawnDenItemInWorld(defInfo, false) );
            }
        }
    }

    public override void MStart()
    {
        if (!ShouldSpawn())
            return;

        StartCoroutine(Init());
    }
}
