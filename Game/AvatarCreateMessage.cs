/*
 * Parses the message that places a user's avatar in a room and loads it into the shared UserInfo
 * and AvatarInfo records. The required fields come first, read in a fixed order. Then comes a flag
 * word that says which optional blocks follow. Every value is read into locals before any shared
 * record is touched. After that, the user is found by name or created, the avatar is found by
 * inventory id or created, and both are updated from the message.
 */
using System;
using System.Globalization;
using UnityEngine;

public class AvatarCreateMessage : XtMessage {
	/// <summary>
	/// Each bit of the server's flag word marks one optional block as present. For example, a word
	/// of 5 (bits 0 and 2) means that an account type and pet data follow, and nothing else.
	/// </summary>
	private struct OptionalFlags {
		private const uint ACCOUNT_TYPE = 1 << 0;
		private const uint NAME_BAR_DATA = 1 << 1;
		private const uint PET = 1 << 2;
		private const uint BLEND_COLOR = 1 << 3;
		private const uint PERSISTENT_EMOTE = 1 << 4;
		private const uint ACTIVE_EMOTE = 1 << 5;
		private const uint HOST_PVP_MINIGAME_DEF_ID = 1 << 6;
		private const uint CUSTOM_ADVENTURE = 1 << 7;	//	Note: CustomAdventure removed as a message field; but server occassionally still sends it.
		private const uint ENVIRONMENTAL_EFFECT = 1 << 8;
		private const uint PACK_CREST_INFO = 1 << 9;

		private uint _flags;

		// ──────────────────────────────────────────────────────────────────────────
		public OptionalFlags(uint flags) { _flags = flags; }
		public bool accountType { get { return (_flags & ACCOUNT_TYPE) != 0; } }
		public bool nameBarData { get { return (_flags & NAME_BAR_DATA) != 0; } }
		public bool pet { get { return (_flags & PET) != 0; } }
		public bool blendColor { get { return (_flags & BLEND_COLOR) != 0; } }
		public bool persistentEmote { get { return (_flags & PERSISTENT_EMOTE) != 0; } }
		public bool activeEmote { get { return (_flags & ACTIVE_EMOTE) != 0; } }
		public bool hostPvpMinigameDefId { get { return (_flags & HOST_PVP_MINIGAME_DEF_ID) != 0; } }
		public bool customAdventure { get { return (_flags & CUSTOM_ADVENTURE) != 0; } }
		public bool environmentalEffect { get { return (_flags & ENVIRONMENTAL_EFFECT) != 0; } }
		public bool packCrestInfo { get { return (_flags & PACK_CREST_INFO) != 0; } }
	}

	// ──────────────────────────────────────────────────────────────────────────

	public int IssRoomID { get; private set; }
	public Vector3 Position { get; private set; }
	public Quaternion Rotation { get; private set; }
	public string ActionDefID { get; private set; }
	public AvatarInfo AvatarInfo { get; private set; }
	public PetInfo PetInfo { get; private set; }
	public ActorMoverEnvironmentalEffect EnvEffect { get; private set; }
	public float EnvEffectAlpha { get; private set; }
	public PackCrestInfo PackCrestInfo { get; private set; }

// ──────────────────────────────────────────────────────────────────────────────

	public AvatarCreateMessage( string[] inData ) : base( inData, true ) {

		// Fields start at index 1 and every read advances index. The reads must therefore keep
		// this exact order: one missing or extra read shifts every later field.
		int index = 1;

		// Main required values.
		IssRoomID = Int32.Parse( inData[ index++ ] );
		int sfsUserId = Int32.Parse( inData[ index++ ] );
		string userName = inData[ index++ ];
		var user_name_status = (UserNameStatus)Int32.Parse( inData[ index++ ] );
		int nextLvExp = Int32.Parse( inData[ index++ ] );

		Position = new Vector3( float.Parse( inData[ index++ ], CultureInfo.InvariantCulture ), float.Parse( inData[ index++ ], CultureInfo.InvariantCulture ), float.Parse( inData[ index++ ], CultureInfo.InvariantCulture ) );
		// Only yaw is sent, as whole degrees: "90" gives a rotation of 90 degrees about the Y
		// axis.
		Rotation = Quaternion.Euler(0, Int32.Parse( inData[ index++ ] ), 0 );

		ActionDefID = inData[ index++ ];
		var newAvInfo = AvatarAppearanceInfo.Parse( inData, ref index);

		var optionalData = new OptionalFlags((uint)Int32.Parse( inData[ index++ ]));
		// These defaults stay in place when their flag is clear, and they are still written to the
		// user at the end.
		AccountType accountType = AccountType.NonMember;
		int nameBarData = 0;
		
		PetInfo = null;
		var avGuide = false;
		string persistent_emote_def_id = null, persistent_emote_data = null, active_emote_def_id = null;
		string pvp_mg_def_id = null;

		EnvEffect = ActorMoverEnvironmentalEffect.None;
		EnvEffectAlpha = 0.0f;
		
		if (optionalData.accountType)
			accountType = (AccountType)Int32.Parse( inData[ index++ ] );
		if (optionalData.nameBarData)
			nameBarData = Int32.Parse( inData[ index++ ] );
		if (optionalData.pet) {
			PetInfo = new PetInfo( inData, ref index );
		}

		// The blend color field is stepped over without being stored, so index stays aligned with
		// the blocks after it.
		if (optionalData.blendColor)
			index++;
		
		if (optionalData.persistentEmote) {
			persistent_emote_def_id = inData[ index++ ];
			persistent_emote_data = inData[ index++ ];
			// Empty persistent emote data is stored as null.
			if (persistent_emote_data == string.Empty) persistent_emote_data = null;
		}
		
		if (optionalData.activeEmote)
			active_emote_def_id = inData[ index++ ];

		if (optionalData.hostPvpMinigameDefId) {
			pvp_mg_def_id = inData[ index++ ];
		}

		if (optionalData.environmentalEffect) {
			EnvEffect = (ActorMoverEnvironmentalEffect)Int32.Parse( inData[index++] );
			// Alpha arrives as a whole-number percentage: 75 becomes 0.75.
			EnvEffectAlpha = Int32.Parse( inData[index++] ) / 100.0f;
		}

		if (optionalData.packCrestInfo) {
			PackCrestInfo = new PackCrestInfo( inData, ref index );
		}

		// Shared records are updated only after the whole message has been read.
		var userInfo = UserInfo.GetByUserName( userName );
		if (userInfo==null)
		  userInfo = UserInfo.Create( userName, user_name_status );
        

		userInfo.sfsUserId = sfsUserId;
		userInfo.level = nextLvExp;
		// The crest is replaced only when its block was sent; otherwise the user keeps the crest
		// they had before.
		if( optionalData.packCrestInfo )
			userInfo.CurrentPackCrestInfo = PackCrestInfo;

		// A pet sent with the message is added to the user and becomes their current pet.
		if (PetInfo != null) {
			userInfo.AddPet( PetInfo );
			userInfo.CurrentPetInfo = PetInfo;
		}

		// An existing avatar with the same inventory id is reused, and its appearance is
		// overwritten from the message.
		AvatarInfo = userInfo.GetAvatarByInvId( newAvInfo.invId );
		if( AvatarInfo == null ) {
			AvatarInfo = AvatarInfo.CreateAvatar( userInfo, newAvInfo.invId );
		}

		AvatarInfo.SetAppearance( newAvInfo );

		AvatarInfo.persistentEmote = persistent_emote_def_id != null ? ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID( persistent_emote_def_id ) : null;
		AvatarInfo.persistentEmoteData = persistent_emote_data;
		AvatarInfo.activeEmote = active_emote_def_id != null ? ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID( active_emote_def_id, false ) : null;
		AvatarInfo.hostPvpDef = pvp_mg_def_id != null ? ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID( pvp_mg_def_id, false ) : null;

		// These are written on every create, so a message without an account type block resets the
		// user to NonMember and the name bar data to 0.
		userInfo.accountType = accountType;
		userInfo.isGuide = avGuide;
		userInfo.nameBarData = nameBarData;
		userInfo.userNameStatus = user_name_status;
		userInfo.CurrentAvInfo = AvatarInfo;
	}
}
