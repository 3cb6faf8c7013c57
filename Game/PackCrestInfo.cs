/*
 * Holds nine definition ids for a pack crest: an icon with a pattern and two pattern colors, and a
 * shape with a color, a pattern and two pattern colors, filled from server data or by random
 * choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct PackCrestInfo
{
	public string iconDefId;
	public string iconPatternDefId;
	public string iconPatternColor1DefId;
	public string iconPatternColor2DefId;

	public string shapeDefId;
	public string shapeColorDefId;
	public string shapePatternDefId;
	public string shapePatternColor1DefId;
	public string shapePatternColor2DefId;

	/// <summary>
	/// Reads nine strings starting at index in a fixed order, icon fields first and then shape
	/// fields, leaving index nine past where it started.
	/// </summary>
	public PackCrestInfo(string[] data, ref int index)
	{
		iconDefId = data[index++];
		iconPatternDefId = data[index++];
		iconPatternColor1DefId = data[index++];
		iconPatternColor2DefId = data[index++];
		
		shapeDefId = data[index++];
		shapeColorDefId = data[index++];
		shapePatternDefId = data[index++];
		shapePatternColor1DefId = data[index++];
		shapePatternColor2DefId = data[index++];
	}

	/// <summary>
	/// This is a struct, so calling this on a copy changes only that copy.
	/// </summary>
	public void RandomizeCrestInfo(string inColorListDefId)
	{
		List<string> colorDefIdList = ListChartData.GetListWithDefID(inColorListDefId);

		shapeDefId = PackCrestShapeChartData.GetRandomDef().defID;
		iconDefId = PackCrestIconChartData.GetRandomDef().defID;
		iconPatternDefId = PackCrestPatternChartData.GetRandomDef().defID;
		shapePatternDefId = PackCrestPatternChartData.GetRandomDef().defID;
		// if there colors for the list
		if((colorDefIdList != null) &&
			(colorDefIdList.Count > 0))
		{
			shapeColorDefId = SharedUtils.Random(colorDefIdList);
			int randIndex1 = UnityEngine.Random.Range(0, colorDefIdList.Count);
			// The offset from Random.Range(1, Count - 1) keeps the second pick off the first when
			// the list has three or more entries; with five colors and randIndex1 at 3, randIndex2
			// comes out as 4, 0 or 1.
			int randIndex2 = (UnityEngine.Random.Range(1, colorDefIdList.Count - 1) + randIndex1) % colorDefIdList.Count;
			iconPatternColor1DefId = colorDefIdList[randIndex1];
			iconPatternColor2DefId = colorDefIdList[randIndex2];

			randIndex1 = UnityEngine.Random.Range(0, colorDefIdList.Count);
			randIndex2 = (UnityEngine.Random.Range(1, colorDefIdList.Count - 1) + randIndex1) % colorDefIdList.Count;
			shapePatternColor1DefId = colorDefIdList[randIndex1];
			shapePatternColor2DefId = colorDefIdList[randIndex2];
		}
		else
		{
			// With no usable color list, every color id falls back to "0", while shape, icon and
			// patterns are still drawn at random above.
			shapeColorDefId = "0";
			iconPatternColor1DefId = "0";
			iconPatternColor2DefId = "0";
			shapePatternColor1DefId = "0";
			shapePatternColor2DefId = "0";
		}
	}
}
