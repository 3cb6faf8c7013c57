/*
 * Filter button for one pack allegiance in the pack search window. Setup must run before MStart,
 * which uses the stored allegiance to fill the name label and icon. A click passes the allegiance
 * to the search window, and SetSelected shows the label and hides the overlay only on the button
 * whose allegiance matches.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Btn_PackAllegianceFilter : ManagedBehaviour
{
	public GameObject grpOverlay;
	public UILabel labelAvatarName;
	public UITexture textureAllegianceIcon;
	
	public GameObject grpLabel;
	
	public PackAlpha packAllegiance { get; private set; }
	
	public void Setup( PackAlpha inAllegiance )
	{
		packAllegiance = inAllegiance;
	}
	
	override public void MStart()
	{
		base.MStart();

		PackUtils.SetAllegianceName( packAllegiance, labelAvatarName );
		PackUtils.SetAllegianceIcon( packAllegiance, textureAllegianceIcon );
	}
	
	public void BtnClicked()
	{
		AJPWWindow windowPackSearch = AJPWWindowManager.GetWindow( "UI_Window_PackSearch" );
		// A missing window stays null through the cast and is caught by the check below.
		UI_Window_PackSearch uiWindowPAckSearch = ( UI_Window_PackSearch )windowPackSearch;

		if( uiWindowPAckSearch != null )
		{
			uiWindowPAckSearch.BtnClicked_Allegiance( packAllegiance );
		}
	}
	
	public void SetSelected( PackAlpha inPackAllegiance )
	{
		// Label and overlay are opposite: the matching button shows its label, every other button
		// shows the overlay.
		SharedUtils.SetActiveUI(grpLabel, packAllegiance == inPackAllegiance);
		SharedUtils.SetActiveUI(grpOverlay, packAllegiance != inPackAllegiance);
	}
}//class
