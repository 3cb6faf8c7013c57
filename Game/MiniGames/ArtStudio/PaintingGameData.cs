/*
 * Serializable settings for the painting mini game: default colors, starting and per-size brush
 * point sizes, save count, brush count limit and auto-save timing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.ArtStudio
{
	[Serializable]
	public class PaintingGameData : MiniGameData
	{
		public List<PaintingUI.ColorHistoryInfo> defaultColors;

		public BrushSize startBrushSize;

		[EnumList(typeof(BrushSize), 0.35f)]
		public List<float> brushPointSizes;

		public int saveCount = 16;

		public int maxFreeMoveBrushCount = 2500;

		[Header("Auto Saving")]
		public bool doAutoSave = true;

		public float autoSaveInterval = 120f;
	}
}
