/*
 * Serializable SkeeBall chart data adding a payout adjustment, default 0.004.
 */
using UnityEngine;

namespace MiniGames.SkeeBall
{
	[System.Serializable]
	public class SkeeBall_ChartData : MiniGameData
	{
		public float payoutAdjustment = 0.004f;
	}
}
