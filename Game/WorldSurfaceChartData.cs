/*
 * A chart of world surface definitions that also offers a lookup keyed by lowercased def name,
 * built on first access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldSurfaceChartData : ChartDataObject<WorldSurfaceDef, WorldSurfaceChartData>
{
  private Dictionary<string, WorldSurfaceDef> _surfaceDict;

  public WorldSurfaceChartData()
  {
  }

  public Dictionary<string, WorldSurfaceDef> SurfaceDict
  {
    get
    {
      // Built once from defList. Later changes to defList are not reflected. Two defs whose names
      // differ only by case make Dictionary.Add throw ArgumentException.
      if (_surfaceDict == null)
      {
        _surfaceDict = new Dictionary<string, WorldSurfaceDef>();

        foreach(WorldSurfaceDef surfaceDef in defList)
        {
          _surfaceDict.Add(surfaceDef.defName.ToLower(), surfaceDef);
        }
      }
      return _surfaceDict;
    }
  }
}
