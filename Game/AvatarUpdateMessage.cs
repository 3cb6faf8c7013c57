/*
 * Parses batched movement updates and pack membership changes. In an AvatarUpdateMessage, each
 * avatar section holds a user id and a count of nodes. Each AvatarUpdateNodeMessage reads its own
 * fields from the shared index, which is passed by ref down through the nested Avatar. Every read
 * moves that index, so one node that is read wrongly shifts every later node and avatar.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine; // Added for vector 3 calculations

public class AvatarUpdateMessage : XtMessage {

	// ──────────────────────────────────────────────────────────────────────────
	public List<Avatar> Avatars { get; private set; }
	
	// ──────────────────────────────────────────────────────────────────────────

	public AvatarUpdateMessage( string[] inData ) : base( inData, true ) {
		Avatars = new List<Avatar>();
		int startingIndex = 2;
		// The field at index 2 is the number of avatar sections that follow.
		int length = int.Parse( inData[ startingIndex++ ] );
		for ( int i = 0; i < length; ++i ) {
			Avatars.Add( new Avatar( inData, ref startingIndex ) );
		}
	}

	// ──────────────────────────────────────────────────────────────────────────
	
	public class Avatar {

		public List<AvatarUpdateNodeMessage> Nodes { get; private set; }
		
		public Avatar( string[] inData, ref int inIndex ) {
			Nodes = new List<AvatarUpdateNodeMessage>();

			string userId = inData[ inIndex++ ];
			// Each section is a user id, a node count, then the nodes.
			int length = int.Parse( inData[ inIndex++ ] );
			for ( int i = 0; i < length; ++i ) {
				// In fake server mode every node is tagged "CLONE" instead of the sender's user
				// id.
				Nodes.Add( new AvatarUpdateNodeMessage( inData, ref inIndex, NetworkManager.IsFakeServerMode ? "CLONE" : userId ) );
			}
		}
	}
}

/// <summary>
/// Parses a user's pack change and updates that user's crest.
/// </summary>
public class AvatarPackUpdateMessage : XtMessage, ITaggedMessage {

	// ──────────────────────────────────────────────────────────────────────────
	
	public string Username { get; private set; }
	public int PackId { get; private set; }
	public PackCrestInfo? Crest { get; private set; }

	// ──────────────────────────────────────────────────────────────────────────

	public AvatarPackUpdateMessage( string[] inData ) : base( inData, true ) {
		int startingIndex = 2;
		var sfsId = int.Parse( inData[ startingIndex++ ] );
		var packId = int.Parse( inData[ startingIndex++ ] );
		PackId = packId;
		// A pack id of -1 means that no crest fields follow. Crest then stays null, and the user's
		// crest and pack member info are cleared.
		if( packId != -1 ) {
			Crest = new PackCrestInfo( inData, ref startingIndex );
		}

		UserInfo userInfo = UserInfo.GetBySfsUserId( sfsId );
		if (userInfo != null) {
			// Username stays null when the sfs id matches no known user, and GetTag then returns
			// null.
			Username = userInfo.GetUserName(false);
			userInfo.CurrentPackCrestInfo = Crest;
			if (packId == -1) userInfo.packMemberInfo = null;
		}
	}

	public string GetTag() {
		return Username;
	}
}

/// <summary>
/// One movement step: type, position, rotation, and at most one extra id that depends on the type.
/// </summary>
public class AvatarUpdateNodeMessage : Message, ITaggedMessage {

	// ──────────────────────────────────────────────────────────────────────────

	public string IssUserIdString { get; private set; }
	public AvatarUpdateType UpdateType { get; private set; }
	public Vector3 Pos { get; private set; } // Changed from float array to Vector 3 due to client not responding as quickly
	public int Rot { get; private set; }
	public string ActionDefID { get; private set; }
	public string SlideID { get; private set; }
	public string TeleporterID { get; private set; }

	// ──────────────────────────────────────────────────────────────────────────

	public AvatarUpdateNodeMessage( string[] inData, ref int inIndex, string issUserId ) {
		IssUserIdString = issUserId;
		UpdateType = ( AvatarUpdateType )int.Parse( inData[ inIndex++ ] );

		// Coordinates are parsed with the invariant culture, so "1.5" reads the same on devices
		// whose locale uses a comma as the decimal mark.
		float x = float.Parse( inData[ inIndex++ ], CultureInfo.InvariantCulture );
		float y = float.Parse( inData[ inIndex++ ], CultureInfo.InvariantCulture );
		Pos = new Vector3( x, y, float.Parse( inData[ inIndex++ ], CultureInfo.InvariantCulture ) );

		// Rotation is a whole number, read the same way as the yaw in AvatarCreateMessage.
		Rot = int.Parse( inData[ inIndex++ ] );
		// Ids that this node type does not carry stay empty strings rather than null.
		this.ActionDefID = string.Empty;
		this.SlideID = string.Empty;
		this.TeleporterID = string.Empty;
		
		// Action and SlideAction carry an action def id, Slide a slide id and Teleporter a
		// teleporter id. Any other type has no extra field, so reading must not advance past the
		// rotation.
		switch ( this.UpdateType ) {
			case AvatarUpdateType.Action:
			case AvatarUpdateType.SlideAction: {
				this.ActionDefID = inData[ inIndex++ ];
			} break;
			case AvatarUpdateType.Slide: {
				this.SlideID = inData[ inIndex++ ];
			} break;
			case AvatarUpdateType.Teleporter: {
				this.TeleporterID = inData[ inIndex++ ];
			} break;
		}
	}

	public string GetTag() {
		return IssUserIdString;
	}

}
