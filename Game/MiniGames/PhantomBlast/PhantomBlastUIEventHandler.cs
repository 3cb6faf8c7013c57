/*
 * Popup button handler for this mini-game: the green and red buttons do nothing, and X uses the
 * base behaviour.
 */
using UnityEngine;
using MiniGames.UI;
using UnityEngine.SceneManagement;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastUIEventHandler : MiniGameUIActions
	{
		public void Start()
		{
		}

		public override void ButtonGreen(MiniGamePopupType inType)
		{
		}

		public override void ButtonRed(MiniGamePopupType inType)
		{
		}

		public override void ButtonX(MiniGamePopupType inType)
		{
			base.ButtonX(inType);
		}
	}
}
