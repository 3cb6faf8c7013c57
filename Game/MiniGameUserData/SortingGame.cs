/*
 * Reads a prize-level completion flag as one bit of a stored user-data value. It writes the flag
 * by passing the bit argument to Shared.SetUserData under that same key.
 */
using UnityEngine;

namespace MiniGameUserData
{
	public static class SortingGame
	{	
	#region Getters and Setters		
		public static bool GetPrizeLevelCompleted(int inPrizeLevelBit)
		{
			return Shared.GetUserDataBit("36600", inPrizeLevelBit);
		}

		public static void SetPrizeLevelCompleted(int inPrizeLevelBit)
		{
			bool test = Shared.GetUserDataBit("36601", inPrizeLevelBit);
			int value = Shared.GetUserData("36601");
			int value2 = Shared.GetUserData("36600");
			Shared.SetUserData("36600", inPrizeLevelBit, true);
		}

	#endregion
	}
}
