/*
 * Serializable MiniGameData subtype for the horse race, adding no members.
 */
using System;
using DG.Tweening;

namespace MiniGames.HorseRace
{
	[Serializable]
	public class HorseDerbyData : MiniGameData
	{
		public HorseDerbyData()
		{
		}
	}
}
