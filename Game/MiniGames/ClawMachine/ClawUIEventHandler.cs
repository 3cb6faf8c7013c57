// ------------------------------------------------------------------------
// ClawUIEventHandler.cs
// ------------------------------------------------------------------------
using MiniGames;

namespace MiniGames.ClawMachine
{
	public class ClawUIEventHandler : MiniGameUIActions
	{
		public UILabel txt_NumGems;

		public void Start()
		{
			// Start runs once before this component's first Update, so the mini game UI camera
			// setting takes effect as soon as the handler is active.
			MiniGamePopupUIManager.UseMiniGameUICamera(true);
		}

		public override void ButtonGreen(MiniGamePopupType inType)
		{
		}

		public override void ButtonRed(MiniGamePopupType inType)
		{
		}
	}
}
