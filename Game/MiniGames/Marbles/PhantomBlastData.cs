/*
 * Adds no members to MiniGameData and is marked serializable.
 */
using System;

namespace MiniGames.Marbles
{
	[Serializable]
	public class PhantomBlastData : MiniGameData
	{
	}
}
