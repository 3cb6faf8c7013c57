/*
 * Holds the board data types. EBoardData codes what a board cell holds, grouped by tens, with each
 * path code one above its creature code. GameboardInfo holds 37 values and 37 orders, and GameData
 * holds one level's settings.
 */
using UnityEngine;

public class PillBugsData : MonoBehaviour
{	
	public enum EBoardData
	{
		NONE 					= 0,
		PEG 					= 2,
		PEG_POWERUP				= 3,
		PEG_DUNNO				= 4,
		PEG_SPECIAL				= 5,
		BUTTERFLY1 				= 10,
		BUTTERFLY_PATH1 		= 11,
		BUTTERFLY2 				= 12,
		BUTTERFLY_PATH2 		= 13,
		BUTTERFLY3 				= 14,
		BUTTERFLY_PATH3 		= 15,
		BUTTERFLY4 				= 16,
		BUTTERFLY_PATH4 		= 17,
		SPIDER1 				= 20,
		SPIDER_PATH1 			= 21,
		SPIDER2 				= 22,
		SPIDER_PATH2 			= 23,
		SPIDER3 				= 24,
		SPIDER_PATH3 			= 25,
		SPIDER4 				= 26,
		SPIDER_PATH4 			= 27,
		ANT_LEFT				= 30,
		ANT_RIGHT				= 31,
		LEAF_LEFT				= 40,
		LEAF_RIGHT				= 41,
		FLOWER					= 50,
		SPIDER5 				= 60,
		SPIDER_PATH5 			= 61,
		SPIDER6 				= 62,
		SPIDER_PATH6 			= 63,
		BUTTERFLY5 			= 70,
		BUTTERFLY_PATH5 	= 71,
		BUTTERFLY6 			= 72,
		BUTTERFLY_PATH6 	= 73,
	}

	[System.Serializable]
	public class GameboardInfo
	{
		/// <summary>
		/// Each entry holds an EBoardData code as an int; order is a matching int per entry.
		/// </summary>
		public int[] value = new int[37];
		public int[] order = new int[37];
	}

	[System.Serializable]
	public class GameData
	{
		public string level = "1-1";
		/// <summary>
		/// Unity does not serialize multidimensional arrays, so this field is not saved with the
		/// asset.
		/// </summary>
		public int[,] gameboard;

		[Tooltip("Blue bugs found in level")]
		public int pegs = 11;

		[Tooltip("Amount of pillbugs in easy difficulty")]
		public int easy = 24;

		[Tooltip("Amount of pillbugs in medium difficulty")]
		public int medium = 22;

		[Tooltip("Amount of pillbugs in hard difficulty")]
		public int hard = 20;

		[Tooltip("Offset is based off 1024x768 resolution. Make sure your game screen is set to 1024x768 before modifying this number!")]
		public float boardOffset = 0.6f;

		/// <summary>
		/// A C# array of 27 null references until it is filled by serialization or code.
		/// </summary>
		public GameboardInfo[] gameboardInfo = new GameboardInfo[27];
	}
}
