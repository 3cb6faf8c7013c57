/*
 * Accessors for stored user-data values: a prize-level completion flag, read as one bit of a
 * stored value, and the highest unlocked level. Each setter passes its argument to
 * Shared.SetUserData with the flag set to true.
 */
using UnityEngine;

namespace MiniGameUserData
{
	public static class PhantomPhrenzy
	{	
	#region Getters and Setters		
		public static bool GetPrizeLevelCompleted(int inPrizeLevelBit)
		{
			return Shared.GetUserDataBit("36452", inPrizeLevelBit);
		}

		public static void SetPrizeLevelCompleted(int inPrizeLevelBit)
		{
			bool test = Shared.GetUserDataBit("36453", inPrizeLevelBit);
			int value = Shared.GetUserData("36453");
			int value2 = Shared.GetUserData("36452");
			Shared.SetUserData("36452", inPrizeLevelBit, true);
		}

        public static int GetHighestLevelUnLocked()
		{
			return Shared.GetUserData("36467");
		}

		public static void SetHighestLevelUnLocked(int inHighestLevelUnlocked)
		{
			Shared.SetUserData("36467", inHighestLevelUnlocked, true);
		}
	#endregion
	}
}
