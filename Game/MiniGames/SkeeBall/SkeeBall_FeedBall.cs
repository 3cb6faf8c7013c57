/*
 * Component holding a settable feed position index for a ball.
 */
using UnityEngine;

namespace MiniGames.SkeeBall
{
	public class SkeeBall_FeedBall : MonoBehaviour
	{
		public int feedPositionIndex
		{
			get; set;
		}
	}
}
