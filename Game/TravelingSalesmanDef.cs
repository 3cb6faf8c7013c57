/*
 * Describes a traveling salesman visit. It holds NPC, store, calendar, level and bundle
 * references, plus the positions and rotations of the avatar and the bundle inside that level.
 * LoadEntry overwrites every field, using "Missing" for absent strings.
 */
using UnityEngine;
using System;

[Serializable]
public class TravelingSalesmanDef : BaseDef
{
  /// <summary>
  /// The "-1" and zero defaults last only until LoadEntry runs. After that each field holds the
  /// loaded value or the "Missing" fallback.
  /// </summary>
  public string npcRef = "-1";
  public string storeRef = "-1";
  public string calendarRef = "-1";
  public string levelRef = "-1";
  public Vector3 avatarLevelRotation = CoreSharedUtils.Zero;
  public Vector3 avatarLevelPosition = CoreSharedUtils.Zero;
  public string bundleIDRef = "-1";
  public Vector3 bundleLevelRotation = CoreSharedUtils.Zero;
  public Vector3 bundleLevelPosition = CoreSharedUtils.Zero;

  public TravelingSalesmanDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();

    storeRef = LoadString("StoreRef", "Missing");
    calendarRef = LoadString("CalendarRef", "Missing");
    levelRef = LoadString("LevelRef", "Missing");
    bundleLevelRotation = LoadVector3("BundleLevelRotation");
    bundleLevelPosition = LoadVector3("BundleLevelPosition");
    avatarLevelRotation = LoadVector3("AvatarLevelRotation");
    avatarLevelPosition = LoadVector3("AvatarLevelPosition");
    bundleIDRef = LoadString("BundleIDRef", "Missing");
    npcRef = LoadString("NpcRef", "Missing");
  }
}
