/*
 * Shows one pending pack invite or join request and turns its buttons into PackManager calls. The
 * four modes say who sent it and whether it is an invite or a join request. Setup shows only the
 * group for the current mode and fills its label. For the two modes that refer to another pack, it
 * fetches the pack's info asynchronously to fill in the name and crest. Accept opens the pack info
 * window for invites and accepts join requests. Reject calls the PackManager action for the mode
 * and usually removes this row from the packs window.
 */
using UnityEngine;

public class UI_Btn_PackActiveInvite : ManagedBehaviour
{
	public enum InviteMode
	{
		INCOMING_INVITE, // Receiving another users' pack invite 
		OUTGOING_JOIN_REQUEST, // Sending your user a pack join request
		OUTGOING_INVITE, // Sending another user a pack invite
		INCOMING_JOIN_REQUEST // Receiving another users' pack join request
	}

	public InviteMode Mode { get; private set; }
	public PackJoinRequestInfo requestInfo { get; private set; }

	public UITexture[] texturesCrest;
	public GameObject canRejectGroup;

	[Header("Incoming Invite (not a pack)")]
	public GameObject incomingInviteGroup;
	public UILabel incomingInviteLabel;
	public GameObject incomingInviteCanAcceptGroup;

	[Header("Outgoing Join Request (not in pack)")]
	public GameObject outgoingRequestGroup;
	public UILabel outgoingRequestLabel;

	[Header("Outgoing Invite (in a pack)")]
	public GameObject outgoingInviteGroup;
	public UILabel outgoingInviteLabel;

	[Header("Incoming Join Request (in a pack)")]
	public GameObject incomingRequestGroup;
	public UILabel incomingRequestLabel;
	public GameObject incomingRequestCanAcceptGroup;
	public GameObject incomingRequestCantAcceptGroup;

	private PackInfo _packInfo;

	public void Setup( PackJoinRequestInfo inRequestInfo, InviteMode inMode )
	{
		requestInfo = inRequestInfo;
		Mode = inMode;

		// Exactly one of the four mode groups ends up active.
		SharedUtils.SetActiveUI( incomingInviteGroup, inMode == InviteMode.INCOMING_INVITE );
		SharedUtils.SetActiveUI( outgoingRequestGroup, inMode == InviteMode.OUTGOING_JOIN_REQUEST );
		SharedUtils.SetActiveUI( outgoingInviteGroup, inMode == InviteMode.OUTGOING_INVITE );
		SharedUtils.SetActiveUI( incomingRequestGroup, inMode == InviteMode.INCOMING_JOIN_REQUEST );

		// Set only for modes whose label needs another pack's details, which are fetched below.
		bool isInvite = false;
		switch( Mode )
		{
		case InviteMode.INCOMING_INVITE:
			// "..." stands in until the pack info arrives, and accepting stays hidden until then.
			incomingInviteLabel.text = "...";
			SharedUtils.SetActiveUI( incomingInviteCanAcceptGroup, false );
			isInvite = true;
			break;
		case InviteMode.OUTGOING_JOIN_REQUEST:
			SharedUtils.SetActiveUI( incomingInviteCanAcceptGroup, Mode == InviteMode.INCOMING_JOIN_REQUEST && UserInfo.Me.User.packMemberInfo.CanAccept );
			outgoingRequestLabel.text = "...";
			isInvite = true;
			break;
		case InviteMode.OUTGOING_INVITE:
			// The invitee's display name is put into the localized format string.
			outgoingInviteLabel.text = LocalizationChartData.Format("44792", SharedUtils.GetDisplayUserName( requestInfo.username, requestInfo.usernameStatus ) );
			SharedUtils.SetActiveUI( canRejectGroup, UserInfo.Me.User.packMemberInfo.CanReject );
			break;
		case InviteMode.INCOMING_JOIN_REQUEST:
			incomingRequestLabel.text = SharedUtils.GetDisplayUserName( requestInfo.username, requestInfo.usernameStatus ) + " requested";
			// The can-accept and can't-accept groups are mutually exclusive on the local member's
			// CanAccept flag.
			SharedUtils.SetActiveUI( incomingRequestCanAcceptGroup, UserInfo.Me.User.packMemberInfo.CanAccept );
			SharedUtils.SetActiveUI( incomingRequestCantAcceptGroup, !UserInfo.Me.User.packMemberInfo.CanAccept );
			SharedUtils.SetActiveUI( canRejectGroup, UserInfo.Me.User.packMemberInfo.CanReject );
			break;
		}

		if( isInvite )
		{
			// Get information about pack
			PackManager.instance.GetPackInfo( inRequestInfo.packId, delegate( PackInfo p )
				{
					// An invalid pack is rejected automatically: an incoming invite is rejected
					// and its row removed, and an outgoing join request is deleted.
					if( !p.IsValid )
					{
						// Bad pack?
						BtnClicked_Reject();
						return;
					}

					_packInfo = p;

					if( Mode == InviteMode.INCOMING_INVITE)
					{
						SharedUtils.SetActiveUI( incomingInviteCanAcceptGroup, true );
						incomingInviteLabel.text = _packInfo.NameForDisplay;
					}
					else
					{
						// Outgoing requests show the pack name behind a "{{Pending}}" prefix.
						outgoingRequestLabel.text = "{{Pending}} " + _packInfo.NameForDisplay;
					}

					SetPackCrest();
				} );
		}
	}

	public void BtnClicked_Accept()
	{
		Debug.Log( "Invite BtnClicked Accept: " + Mode );

		switch( Mode )
		{
		// Both invite modes open the pack info window instead of accepting directly.
		case InviteMode.INCOMING_INVITE:
		case InviteMode.OUTGOING_INVITE:
			UI_Window_PackInfo.OpenWindow( requestInfo.packId );
			break;
		case InviteMode.OUTGOING_JOIN_REQUEST:
		case InviteMode.INCOMING_JOIN_REQUEST:
			PackManager.instance.AcceptJoinRequest( requestInfo );
			break;
		}

	}

	public void BtnClicked_Reject()
	{
		Debug.Log( "Invite BtnClicked Reject: " + Mode );

		switch( Mode )
		{
		case InviteMode.OUTGOING_INVITE:
			PackManager.instance.DeleteInvite( requestInfo );
			break;
		case InviteMode.INCOMING_INVITE:
			PackManager.instance.RejectInvite( requestInfo );
			break;
		case InviteMode.OUTGOING_JOIN_REQUEST:
			PackManager.instance.DeleteJoinRequest( requestInfo );
			// Returns before RemovePackInvite, so this method does not remove the row for a
			// deleted outgoing join request.
			return;
		case InviteMode.INCOMING_JOIN_REQUEST:
			PackManager.instance.RejectJoinRequest( requestInfo );
			break;
		}

		UI_Window_Packs.instance.RemovePackInvite( this );
	}

	public void BtnClicked_OpenBuddyCard()
	{
		// No buddy card opens for the local user's own name.
		if( requestInfo.username != UserInfo.Me.UserName )
		{
			UI_BuddyCard.Open( requestInfo.username );
		}
	}

	private void ToggleCrestImageVis( bool inValue )
	{
		foreach( UITexture ut in texturesCrest )
		{
            SharedUtils.SetActiveUI( ut.gameObject, inValue );
		}
	}
	
	private void SetPackCrest()
	{
		foreach( UITexture ut in texturesCrest )
		{
			// The UX helper is optional and only receives the pack ID when present; the crest is
			// set on every texture.
			UI_Btn_PackUXHelper uiHelper = ut.GetComponent<UI_Btn_PackUXHelper>();

			if( uiHelper )
			{
				uiHelper.SetPackID( _packInfo.packId );
			}

			PackUtils.SetPackCrest( _packInfo.crestInfo, ut );
		}
	}

	public void BtnClicked_OpenPackInfo()
	{
		PackUtils.OpenPackInfoWindow( _packInfo.packId );
	}
}//class
