/*
 * A help search window that grades the search field's length into NONE, NO or YES states as the
 * text changes. The search button sends a query only in the YES state: it trims the text, shows
 * the loading group and passes the current user name, or "Unknown" when there is no user. The
 * static instance is set only while the window is enabled.
 */
using System;
using FENSANOR.NGUI;
using UnityEngine;


public class UI_Window_Help : AJPWWindow
{
	public static UI_Window_Help instance;
	private string _searchString { get { return inputSearch.Text; } }

	public UI_UserInput inputSearch;
	public GameObject groupLoading;
	public override void MOnEnable()
	{
		instance = this;
	}
	public override void MOnDisable()
	{
		instance = null;
	}

	public void OnSearchChanged()
	{
		// Example: "" gives NONE, "ab" gives NO and "abc" gives YES; the state checks skip calling
		// SetState when the state would not change.
		if( inputSearch.Text.Length == 0 )
			inputSearch.SetState( UI_UserInput.STATE.NONE );
		else if( inputSearch.Text.Length <= 2 && inputSearch.CurrentState != UI_UserInput.STATE.NO )
			inputSearch.SetState( UI_UserInput.STATE.NO );
		else if( inputSearch.Text.Length >= 3 && inputSearch.CurrentState != UI_UserInput.STATE.YES )
			inputSearch.SetState( UI_UserInput.STATE.YES );
	}

	public void BtnCLicked_Search()
	{
		if( inputSearch.CurrentState == UI_UserInput.STATE.YES )
			GetArticlesFromZendesk();
	}

	private void GetArticlesFromZendesk()
	{
		inputSearch.Text = _searchString.Trim();
		// An active loading group blocks a second query, so repeated clicks while one query is
		// pending send nothing more.
		if( inputSearch != null && _searchString.Length > 0 && !groupLoading.activeSelf )
		{
			string currentUserName = "Unknown";
			if( UserInfo.Me.User != null )
				currentUserName = UserInfo.Me.UserName;

			Loading( true );
			ZenDeskHelper.SendZendeskHelpQuery( _searchString, currentUserName );
		}
			
	}

	public void Loading( bool inValue )
	{
		SharedUtils.SetActiveUI( groupLoading, inValue );
	}
}
