/*
 * Shows one pack from search results and forwards join and info requests. Setup stores the
 * PackInfo and gives its allegiance to the child UX helper. Setup must run before MStart, which
 * fills the name, member count, allegiance icon, crest and lock indicator from that stored info.
 * Joining goes through the pack search window, and the info button opens the pack's info window.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Btn_PackAvailable : ManagedBehaviour 
{
	public UILabel labelPackName;
	public UILabel labelMembers;
	public UITexture textureAllegianceIcon;
	public UITexture textureCrestIcon;
	public GameObject grpLockedPack;
	
	public PackInfo _packInfo { get; private set; }
	
	public void Setup( PackInfo inPackAvailable ) 
	{
		_packInfo = inPackAvailable;

		GetComponentInChildren<UI_Btn_PackUXHelper>().SetPackAllegiance( _packInfo.packAllegiance );
	}
	
	override public void MStart()
	{
		base.MStart();

		PackUtils.SetPackName( _packInfo, labelPackName );
		PackUtils.SetPackMembers( _packInfo, labelMembers );
		PackUtils.SetAllegianceIcon( _packInfo.packAllegiance, textureAllegianceIcon );
		PackUtils.SetPackCrest( _packInfo.crestInfo, textureCrestIcon );

        SharedUtils.SetActiveUI( grpLockedPack, _packInfo.locked );

		// Resizing freely first gives the name's natural width; past 1250 the label is capped at
		// 1250 and shrinks its text. A name measuring 1400 is shrunk to fit 1250, while one
		// measuring 900 keeps its size.
		labelPackName.overflowMethod = UILabel.Overflow.ResizeFreely;
		if( labelPackName.width > 1250 )
		{
			labelPackName.overflowMethod = UILabel.Overflow.ShrinkContent;
			labelPackName.width = 1250;
		}
	}


	public void BtnClicked_JoinPack()
	{
		AJPWWindow windowPackSearch = AJPWWindowManager.GetWindow( "UI_Window_PackSearch" );
		UI_Window_PackSearch uiWindowPAckSearch = ( UI_Window_PackSearch )windowPackSearch;

		if( uiWindowPAckSearch != null )
		{
			// Joining is handled by the search window, not here, and nothing happens when that
			// window isn't found.
			uiWindowPAckSearch.BtnClicked_JoinPack( _packInfo );
		}
	}
	
	public void BtnClicked_OpenPackInfo()
	{
		PackUtils.OpenPackInfoWindow( _packInfo.packId );
	}

}//class
