/*
 * Describes a window entry whose preload setting is the integer Preload column cast to
 * PreloadType.
 */
using System;
using UnityEngine;

[Serializable]
public class WindowDef : BaseDef
{
  public PreloadType preloadType;
  
  public WindowDef( )
  {
  }

  public override void LoadEntry( )
  {
    base.LoadEntry( );

    preloadType      = (PreloadType)LoadInt("Preload");
  }
}
