/*
 * Serializable bowling settings that add nothing to the MiniGameData fields.
 */
using UnityEngine;

namespace MiniGames
{
	namespace Bowling
	{
		[System.Serializable]
		public class BowlingData : MiniGameData
		{
		}
	}
}
