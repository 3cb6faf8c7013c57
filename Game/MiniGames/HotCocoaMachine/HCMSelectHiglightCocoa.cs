/*
 * Button that sends its configured cocoa type to the cocoa selector panel when pressed.
 */
namespace MiniGames.HotCocoaMachine
{
	public class HCMSelectHiglightCocoa : HCMSelectHiglight
	{
		public HCMCocoaSelector.CocoaType cocoaType;

		// ---------------------------------------------------
		public override void Selected ()
		{
			HCMCocoaSelector.Instance.Selected (cocoaType);
		}
	}
}
