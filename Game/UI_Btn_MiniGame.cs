/*
 * Configures one tile in the mini-game list from a MiniGameDef and launches that game when
 * clicked. Setup stores the definition, decides whether the game is PvP by looking it up in a
 * chart list, starts loading the icon and, for any language other than English, shows a localized
 * name label. A click loads a non-PvP game directly; a PvP game is handed to the local avatar for
 * hosting and the games window closes.
 */
using UnityEngine;
using System.Collections;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Btn_MiniGame : ManagedBehaviour 
{
	private MiniGameDef _miniGameDef;
	
	public UITexture texture;
	public UILabel label;
	public GameObject groupLoading;
	public GameObject groupOnOff;
	public UIButton button;

	public UI_PageSystemItem pageSystemItem { get; private set; }

	public bool isPvp { get; private set; } 

	public void Setup( UI_PageSystemItem inPagesystemItem, MiniGameDef inMiniGameDef, int inIdx )
	{
		// A null definition leaves the tile unconfigured, with pageSystemItem and isPvp unchanged.
		if( inMiniGameDef == null  )
		{
			return;
		}
		
		pageSystemItem = inPagesystemItem; 
		_miniGameDef = inMiniGameDef;

		ListDef pvpMiniGamesList = ListChartData.GetDefWithDefID( "22007", true );
		isPvp = IsPvpGame( _miniGameDef );

		StartCoroutine( SetupIcon() );

		// Setup label
		string defLangContry = LocalizationChartData.GetCurrentLanguageAbbreviation();
		defLangContry = defLangContry.ToLower();

		// English shows only the icon; every other language also shows the localized name and
		// moves the icon up 25 units to make room.
		if (defLangContry != "en")
		{
			SharedUtils.SetActiveUI(label.gameObject, true);
			label.text = LocalizationChartData.GetString( _miniGameDef.localizedNameID );
			texture.transform.localPosition = new Vector3(0, 25, 0);
		}
	}

	/// <summary>
	/// Linear scan of the list's refs: entries that don't resolve to a MiniGameDef are skipped, a
	/// match is decided by defID, and false is returned when nothing matches.
	/// </summary>
	private bool IsPvpGame( MiniGameDef inMiniGameDef )
	{
		ListDef pvpMiniGamesList = ListChartData.GetDefWithDefID( "22007", true );
		bool isPvp = false;
		for( int i=0; i<pvpMiniGamesList.refs.Count; i++ )
		{
			MiniGameDef mgDef = MiniGameChartData.GetDefWithDefID( pvpMiniGamesList.refs[i], true );

			if( mgDef == null )
			{
				continue;
			}

			if( mgDef.defID == inMiniGameDef.defID )
			{
				isPvp = true;
				break;
			}
		}

		return isPvp;
	}

	IEnumerator SetupIcon()
	{
		// groupOnOff is only activated once the icon-loaded callback runs.
		SharedUtils.SetIconUsingImageDefID( _miniGameDef.imageRef, texture, SharedUtils.EImageQuality.DeviceLow, delegate(Texture2D inTexture) 
		{
			SharedUtils.SetActiveUI( groupOnOff, true );
			return;
		});
		
		// Yields once after starting the load; it does not wait for the callback.
		yield return null;
	}

	override public void MOnDestroy()
	{
		base.MOnDestroy();

		texture.mainTexture = null;
	}

	public void BtnClicked_PlayGame()
	{
		if( !isPvp )
		{
			SharedUtils.LoadMiniGame( _miniGameDef );
		}
		else
		{
			if( Avatar_Local.instance )
			{
				Avatar_Local.instance.ShowHostPVP(_miniGameDef);
			}
			// The games window is closed for PvP even when no local avatar exists.
			AJPWWindowManager.CloseWindow( "UI_Window_Games" );
		}
	}
}//class
