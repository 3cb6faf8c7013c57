/*
 * Describes a touchable mode as the list of layer def IDs read from the Layers column. The list is
 * null until LoadEntry runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TouchableModeDef : BaseDef
{

  public List<string> layerDefIDs;

  public TouchableModeDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();
    layerDefIDs = LoadStringList("Layers", false);
  }
}
