/*
 * Serializable PopN data type that adds no members of its own to MiniGameData.
 */
using System;

namespace MiniGames.PopN
{
	[Serializable]
	public class PopNData : MiniGameData
	{
	}

}
