/*
 * Describes how a surface affects actors. It holds a surface type, a run type, speed and animation
 * multipliers, walk and run controller values, body and foot effect bundle IDs, and a mud color.
 * LoadEntry reads each column after the base fields and casts the integer columns directly to
 * their enums.
 */
using UnityEngine;
using System;

[Serializable]
public class WorldSurfaceDef : BaseDef
{
  public WorldSurfaceType surfaceType;
  public ActorMoverRunType moveType;
  public float moveSpeedMultiplier;
  public float animationSpeedMultiplier;
  public float controllerWalkType;
  public float controllerRunType;
  public string bodyFXBundleID;
  public string footFXBundleID;

  public Color mudColor;

  public WorldSurfaceDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();

    moveSpeedMultiplier = LoadFloat("MoveSpeedMultiplier");
    animationSpeedMultiplier = LoadFloat("AnimationSpeedMultiplier");
    controllerWalkType = LoadFloat("ControllerWalkType");
    controllerRunType = LoadFloat("ControllerRunType");
    moveType = (ActorMoverRunType)LoadInt("MoveType");
    bodyFXBundleID = LoadString("BodyFXBundleID", "Missing");
    footFXBundleID = LoadString("FootFXBundleID", "Missing");
    surfaceType = (WorldSurfaceType)LoadInt("SurfaceType");
    mudColor = LoadColor("MudColor");
  }
}
