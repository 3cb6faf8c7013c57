/*
 * Serializable settings for the true/false quiz, adding a base gem award per answer, 10 by
 * default.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

namespace MiniGames
{
	namespace BestGuess
	{
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="test")]
		[System.Serializable]
		public class BestGuessData : MiniGameData
		{
			public int baseGemsPerAnswer = 10;
		}
	}
}
