/*
 * Button that passes its configured first-topping type to the first-topping panel when pressed.
 */
namespace MiniGames.HotCocoaMachine
{
	public class HCMSelectHiglightPrimaryTopping : HCMSelectHiglight
	{
		public HCMPrimaryToppingSelector.PrimaryToppingType toppingType;

		// ---------------------------------------------------
		public override void Selected ()
		{
			HCMPrimaryToppingSelector.Instance.Selected (toppingType);
		}
	}
}
