/*
 * Panel for the first topping; Selected ignores input while hidden, forwards the choice to the
 * game manager and hides itself.
 */
namespace MiniGames.HotCocoaMachine
{
	public class HCMPrimaryToppingSelector : HCMSelector<HCMPrimaryToppingSelector>
	{
		public enum PrimaryToppingType
		{
			WhipCream = 0,
			Marshmallow = 1,
		}

		// ---------------------------------------------------
		public void Selected(PrimaryToppingType inType)
		{
			if (!IsShowing) return;

			HCMGameManager game = HCMGameManager.instance;

			if (game)
			{
				game.Topping1Selected (inType);
			}

			Hide ();
		}
	}
}
