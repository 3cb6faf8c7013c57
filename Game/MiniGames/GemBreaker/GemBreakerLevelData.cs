using System;
using UnityEngine;

namespace MiniGames.GemBreaker
{
	[System.Serializable]
	public class GemBreakerLevelData
	{
		/// <summary>
		/// Caps which gem colours the level's palette may use.
		/// </summary>
		public GemColors maxGemColor;							//lets levels determine what max color a palette can have
		public int phantomCount;
		public int startingRows;
		/// <summary>
		/// Number of shots taken between added rows.
		/// </summary>
		public int turnsBetweenAddingRows = 5;					// = 5
	}
}
