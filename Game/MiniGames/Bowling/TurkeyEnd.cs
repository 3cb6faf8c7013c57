/*
 * Forwards the end of the turkey animation to the bowling manager's TurkeyAnimComplete, if a
 * manager instance exists.
 */
using UnityEngine;
namespace MiniGames.Bowling
{
	/*===============================================*/
	public class TurkeyEnd : MonoBehaviour
	{
		public TurkeyEnd()
		{
		}

		/*===============================================*/
		public void TurkeyEndFX()
		{
			BowlingGameManager g = BowlingGameManager.instance;
			if(g)
			{
				g.TurkeyAnimComplete();
			}
		}
	}
}
