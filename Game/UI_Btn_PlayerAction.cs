using System;
using DG.Tweening;
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute( "AJPWWindowManager" )]
public class UI_Btn_PlayerAction : ManagedBehaviour
{
	/// <summary>
	/// The action id
	/// </summary>
	[RootSelector( "Action", "AvatarActionChartData" )]
	public string ActionID;

	/// <summary>
	/// Performs the player action
	/// </summary>
	public void PlayerAction()
	{
		// Without a local avatar, nothing happens and the actions window stays open.
		if( Avatar_Local.instance )
		{
			// get the action
			AvatarActionDef action = AvatarActionChartData.GetDefWithDefID( ActionID );
			if( action != null )
			{
				// An unknown action ID skips the action but still closes the window.
				Avatar_Local.instance.Action( action );
			}

			// close action window
			AJPWWindowManager.CloseWindow( "UI_Window_Actions" );
		}
	}
}
