/*
 * Buddy entry in the portal list that keeps its window and den item, toggles its highlight, and
 * when clicked and not blocked reports itself to the window.
 */
using FENSANOR.NGUI;

public class UI_Btn_PortalItem : UI_Buddy
{
	public DenItem denItem { get; private set; }

	private UI_Window_Portal _window;

	public void Setup(UI_Window_Portal inWindow, BuddyInfo inBuddyInfo, DenItem inDenItemRef)
	{
		denItem = inDenItemRef;
		_window = inWindow;

		SetBuddyInfo(inBuddyInfo, false);
	}

	public void Selected(bool inSelected)
	{
		SharedUtils.SetActiveUI(groupHighlight, inSelected);
	}

	public override void OnClick()
	{
		if (!IsBlocked)
		{
			_window.SelectBuddyPortal(this);
		}
	}
}
