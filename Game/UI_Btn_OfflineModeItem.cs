/*
 * Displays one entry of the offline-mode menu, either a fact or a mini-game, and acts on it when
 * clicked. Setup casts the stored definition to the type the menu type implies, sets the label
 * from its localized name, and uses a shared placeholder texture held by the UI_Window_OfflineMode
 * instance. A click on a fact opens the facts window and fills it once it exists; a click on a
 * game closes the offline window and teleports to the game's level.
 */
using UnityEngine;
using System.Collections;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Btn_OfflineModeItem : ManagedBehaviour 
{
	private UI_Window_OfflineMode.OfflineModeMenu _type;
	
	public UITexture texture;
	public UILabel label;
	
	private BaseDef _def;

	public GameObject groupNotDownloaded; 

	public void Setup( BaseDef inDef, UI_Window_OfflineMode.OfflineModeMenu inType )
	{
		_type = inType;
		_def = inDef;

		// Any other menu type leaves the label and texture as they were.
		switch( _type )
		{
		case UI_Window_OfflineMode.OfflineModeMenu.Facts:
			FactsDef factDef = _def as FactsDef;
			label.text = LocalizationChartData.GetString( factDef.localizedNameID );
			texture.mainTexture = UI_Window_OfflineMode.instance.textureFact;
			break;
		case UI_Window_OfflineMode.OfflineModeMenu.Games:
			MiniGameDef miniGameDef = _def as MiniGameDef;
			label.text = LocalizationChartData.GetString( miniGameDef.localizedNameID );
			texture.mainTexture = UI_Window_OfflineMode.instance.textureMiniGame;
			break;
		}

		// The object is named after the displayed text, so each entry is recognizable by name in
		// the hierarchy.
		gameObject.name = label.text;
	}
	
	public void BtnClicked()
	{
		switch( _type )
		{
		case UI_Window_OfflineMode.OfflineModeMenu.Facts:
			FactsDef factDef = _def as FactsDef;
			// Runs on GCR.instance rather than on this button, so the coroutine does not depend on
			// this button staying active.
			GCR.instance.StartCoroutine( SetupFacts( factDef ) );
			break;
		case UI_Window_OfflineMode.OfflineModeMenu.Games:
			AJPWWindowManager.CloseWindow( "UI_Window_OfflineMode" );

			MiniGameDef miniGameDef = _def as MiniGameDef;
			LevelDef levelDef = LevelChartData.GetDefWithDefID( miniGameDef.levelRef, true );
			RoomManager.instance.TeleportToLevel( levelDef.defName, false, true );

			break;
		}
	}

	IEnumerator SetupFacts( FactsDef inDef )
	{
		AJPWWindowManager.OpenWindow<UI_Window_Facts>("UI_Window_Facts");
		// Polls every frame until the facts window has an instance, then sets it up with this fact
		// and this button's transform; it keeps waiting if the window never appears.
		while( UI_Window_Facts.instance == null )
		{
			yield return null;
		}

		UI_Window_Facts.instance.Setup( inDef.defID, this.transform );
	}
}//class
