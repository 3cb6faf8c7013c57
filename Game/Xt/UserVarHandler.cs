/*
 * Applies user-variable replies to UserInfo.Me, then announces them. A get reply holds a count
 * followed by three entries per variable, of which the middle one is skipped. A set reply holds
 * one def id and one value.
 */
namespace Xt
{
    static class UserVarHandler
	{
		public static void HandleGet(string[] inData)
		{
			int index = 2;

			int varCount = int.Parse(inData[index++]);
			for (int varIndex = 0; varIndex < varCount; varIndex++)
			{
				string defID = inData[index++];
				index++;
				int value = int.Parse(inData[index++]);

				UserInfo.Me.SetUserVar(defID, value, true, true);
			}

			CoreMessageManager.SendMessageOld("Network.zg");
		}

		public static void HandleSet(string[] inData)
		{
			int index = 2;

			string defID = inData[index++];
			int value = int.Parse(inData[index++]);

			UserInfo.Me.SetUserVar(defID, value, false, true);
			CoreMessageManager.SendMessageOld("Network.zs", "defID", defID, "value", value);
		}

		public static void HandleAchievements(string[] inData)
		{
		}
	}
}
