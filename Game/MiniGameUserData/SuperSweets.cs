/*
 * Reads a stored win count. The increment call passes 1 to Shared.SetUserData with the flag true.
 */
using UnityEngine;

namespace MiniGameUserData
{
	public static class SuperSweets
	{	

		public static int GetWinCountForTrophy()
		{
			return Shared.GetUserData("34831");
		}
		
		public static void IncrementWinCountForTrophy()
		{
			Shared.SetUserData("34831", 1, true);
		}
	}
}
