/*
 * Panel for the second topping; like the first-topping panel it drops input while hidden, passes
 * the choice to the game manager, plays a tray sound and hides, and its enum values double as
 * array indices there.
 */
namespace MiniGames.HotCocoaMachine
{
	public class HCMSecondaryToppingSelector : HCMSelector<HCMSecondaryToppingSelector>
	{
		public enum SecondaryToppingType
		{
			ChocolateShavings = 0,
			ChocolateSprinkles = 1,
			ChocolateChips = 2,
			CinnamonDust = 3,
			CinnamonSticks = 4,
			PeppermintSticks = 5,
		}

		// ---------------------------------------------------
		public override void Show ()
		{
			base.Show ();
		}

		// ---------------------------------------------------
		public void Selected(SecondaryToppingType inType)
		{
			if (!IsShowing) return;

			HCMGameManager game = HCMGameManager.instance;

			if (game)
			{
				game.Topping2Selected (inType);
			}

			HCMAudio.PlayCupTraySelect ();

			Hide ();
		}
	}
}
