/*
 * Reads and writes a stored high score. SetHighScore writes only when the new score is strictly
 * greater than the stored one, so equal or lower scores change nothing.
 */
using UnityEngine;

namespace MiniGameUserData
{
	public static class CarnivalDarts
	{	
	#region Getters and Setters		
		public static int GetHighScore()
		{
			return Shared.GetUserData("17290");
		}

		public static void SetHighScore(int inHighScore)
		{
			int oldHighScore = GetHighScore();
			if(inHighScore > oldHighScore)
			{
				Shared.SetUserData("17290", inHighScore, true);
			}
		}

	#endregion
	}
}
