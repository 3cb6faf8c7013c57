/*
 * A touchable layer entry that carries only the base def fields and reads no extra columns.
 */
using UnityEngine;
using System;

[Serializable]
public class TouchableLayerDef : BaseDef
{
  public TouchableLayerDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();
  }

}
