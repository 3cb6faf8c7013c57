/*
 * Button that passes its configured second-topping type to the second-topping panel, through its
 * Instance, when pressed.
 */
namespace MiniGames.HotCocoaMachine
{
	public class HCMSelectHiglightSecondaryTopping : HCMSelectHiglight
	{
		public HCMSecondaryToppingSelector.SecondaryToppingType toppingType;

		// ---------------------------------------------------
		public override void Selected ()
		{
			HCMSecondaryToppingSelector.Instance.Selected (toppingType);
		}
	}
}
