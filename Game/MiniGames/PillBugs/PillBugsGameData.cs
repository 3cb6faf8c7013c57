/*
 * Serializable mini-game settings adding a keyboard rotation speed, default 200.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
	[System.Serializable]
	public class PillBugsGameData : MiniGameData
	{
		public float keyboardRotateSpeed = 200f;
	}
}
