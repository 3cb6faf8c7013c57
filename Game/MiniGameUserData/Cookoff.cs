/*
 * Reads and writes a stage's rank in user data, keyed by that stage's UserVarDefID. SetHighRank
 * writes unconditionally, without comparing against the stored rank.
 */
using UnityEngine;

namespace MiniGameUserData
{
	public static class Cookoff
	{	
	#region Getters and Setters
		
		public static int GetRank(MiniGames.Cookoff.CookoffStageData inStageData)
		{			
			return Shared.GetUserData(inStageData.UserVarDefID);
		}

		public static void SetHighRank(MiniGames.Cookoff.CookoffStageData inStageData, int inRank)
		{
			Shared.SetUserData(inStageData.UserVarDefID, inRank, true);
		}
	#endregion
	}
}
