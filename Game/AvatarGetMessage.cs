/*
 * Parses a full profile lookup for one user: base account fields, avatar appearance, worn
 * clothing, an optional pet with its clothing, level, and pack details. The reads share one index,
 * so the order of the blocks is fixed. The parsed data updates the shared UserInfo, and a known
 * avatar or pet is reused with its equipped clothing cleared first, so only what this message
 * lists ends up equipped. The message is tagged with the avatar's user name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarGetMessage : XtMessage, ITaggedMessage{

	// ──────────────────────────────────────────────────────────────────────────

	public AvatarInfo AvatarInfo { get; private set; }
	public int PackId { get; private set; }				//	Only non-zero if they aren't one of the user's packs.
    public LanguageId PackLanguage { get; private set; }
	public PackCrestInfo PackCrestInfo { get; private set; }
	public string PackOwnerUsername { get; private set; }
    public UserNameStatus PackOwnerUsernameStatus { get; private set; }

	public enum Status {
		Offline,
		Online,
		NotFound = 3
	}

	// ──────────────────────────────────────────────────────────────────────────

	public AvatarGetMessage( string[] inData ) : base( inData, true ) {
		int startingIndex = 2;
		AvatarInfo = null;
		string username = inData[ startingIndex++ ];
		Status avatarStatus = ( Status )( int.Parse( inData[ startingIndex++ ] ) );

		// A NotFound status ends parsing here: AvatarInfo stays null and GetTag returns an empty
		// string.
		if ( avatarStatus != Status.NotFound ) {
			// get base info
			AccountType accountType = ( AccountType )int.Parse( inData[ startingIndex++ ] );
			bool isGuide = ( int.Parse( inData[ startingIndex++ ] ) == 1 );
            
            var user_name_status = (UserNameStatus)int.Parse(inData[startingIndex++]);
			
			long lastLoginTime = long.Parse(inData[startingIndex++]);

			// set up avatar
			var newAvInfo = AvatarAppearanceInfo.Parse( inData, ref startingIndex);
			
			var userInfo = UserInfo.GetByUserName( username );

			if (userInfo == null)
			  userInfo = UserInfo.Create( username, user_name_status);
			else
				userInfo.userNameStatus = user_name_status;

			AvatarInfo = userInfo.GetAvatarByInvId( newAvInfo.invId );
			if ( AvatarInfo == null ) {
				AvatarInfo = AvatarInfo.CreateAvatar( userInfo, newAvInfo.invId );
			} else {
				// Clearing here means that clothing from an earlier lookup does not stay equipped.
				AvatarInfo.EquippedAccessories.Clear();
			}

			AvatarInfo.SetAppearance( newAvInfo );

			userInfo.accountType = accountType;
			userInfo.isGuide = isGuide;
			userInfo.CurrentAvInfo = AvatarInfo;
			// The server value is multiplied by 1000 before conversion, so 1500 becomes 1500000.
			userInfo.lastLoginTime = CoreDateUtils.FromUnixTimestampUtc( lastLoginTime * 1000 ).ToLocalTime();

			// get avatar clothing info
			List<ClothingInfo> avatarClothingInfos = new List<ClothingInfo>();
			// Each clothing item takes five fields: def id and four color def ids.
			int numAvClothing = int.Parse( inData[ startingIndex++ ] );
			for ( int i = 0; i < numAvClothing; ++i ) {
				string avClothingDefID = inData[ startingIndex++ ];
				string avClothingColor1DefID = inData[ startingIndex++ ];
				string avClothingColor2DefID = inData[ startingIndex++ ];
				string avClothingColor3DefID = inData[ startingIndex++ ];
				string avClothingColor4DefID = inData[ startingIndex++ ];

				AvatarAccessoryDef avAccessoryDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID( avClothingDefID );
				if ( avAccessoryDef != null ) {// possibility asset wasn't uploaded, so no matching def
                    ClothingInfo clothingInfo = new ClothingInfo();
					clothingInfo.def = avAccessoryDef;
					// The invId is the item's 1-based position in the server list. If item 2 has
					// no def, the kept items have invIds 1 and 3.
					clothingInfo.invId = i + 1;
					clothingInfo.color1DefID = avClothingColor1DefID;
					clothingInfo.color2DefID = avClothingColor2DefID;
					clothingInfo.color3DefID = avClothingColor3DefID;
					clothingInfo.color4DefID = avClothingColor4DefID;

					avatarClothingInfos.Add( clothingInfo );
					AvatarInfo.SetEquipped( clothingInfo, true );
				}
			}
			// The user's avatar clothing list is replaced, not merged.
			userInfo.avatarAccessories = avatarClothingInfos;

			// get pet info
			int petInvId = int.Parse( inData[ startingIndex++ ] );
			// A pet inventory id of 0 means no pet fields and no pet clothing count follow, and
			// the user's current pet and pet clothing are left unchanged.
			if ( petInvId != 0 ) {
				// Steps back so that PetInfo reads its fields starting from the pet inventory id.
				startingIndex--;
				
				PetInfo updatePetInfo = userInfo.GetPetWithInvId( petInvId );
				// petIndex remembers where the pet fields start, so Load can read the same fields
				// again into an existing pet.
				int petIndex = startingIndex;
				// Constructing newPetInfo is also what moves startingIndex past the pet fields,
				// even when the existing pet is kept instead.
				PetInfo newPetInfo = new PetInfo( inData, ref startingIndex );

				// A new pet is added. An already known pet is kept, its clothing cleared as the
				// avatar's is above, and it takes the freshly read fields. Either becomes the current pet.
				if (updatePetInfo == null) {
					updatePetInfo = newPetInfo;
					userInfo.AddPet(updatePetInfo);
				} else {
					updatePetInfo.EquippedAccessories.Clear();
					updatePetInfo.Load( inData, ref petIndex );
				}
				userInfo.CurrentPetInfo = updatePetInfo;
                
				// get pet clothing info
				List<ClothingInfo> petClothingInfos = new List<ClothingInfo>();
				int numPetClothing = int.Parse( inData[ startingIndex++ ] );
				for ( int i = 0; i < numPetClothing; ++i ) {
					string petClothingDefID = inData[ startingIndex++ ];
					string petClothingColor1DefID = inData[ startingIndex++ ];
					string petClothingColor2DefID = inData[ startingIndex++ ];
					string petClothingColor3DefID = inData[ startingIndex++ ];
					string petClothingColor4DefID = inData[ startingIndex++ ];

					AvatarAccessoryDef avPetAccessoryDef = ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID( petClothingDefID );
					if ( avPetAccessoryDef != null ) { // possibility asset wasn't uploaded, so no matching def
                        ClothingInfo clothingInfo = new ClothingInfo();
						clothingInfo.def = avPetAccessoryDef;
						clothingInfo.invId = i + 1;
						clothingInfo.color1DefID = petClothingColor1DefID;
						clothingInfo.color2DefID = petClothingColor2DefID;
						clothingInfo.color3DefID = petClothingColor3DefID;
						clothingInfo.color4DefID = petClothingColor4DefID;

						petClothingInfos.Add( clothingInfo );
						// Clothing is equipped onto the stored pet, which may be the older
						// instance (updated above) rather than newPetInfo.
						updatePetInfo.SetEquipped( clothingInfo, true );
					}
				}
				// The user's pet clothing list is replaced only when a pet was sent.
				userInfo.petClothing = petClothingInfos;
				
			}
            
			userInfo.level = int.Parse(inData[startingIndex++]);

            // Pack fields are read only when packs are enabled on the client, so that setting has
            // to match what the server sends.
            if( PackManager.packsEnabled ) {
                // Pack info
                PackId = int.Parse( inData[ startingIndex++ ] );
                // A PackId of 0 means that none of the four pack fields follow.
                if( PackId != 0 ) {
                    PackLanguage = (LanguageId)int.Parse( inData[ startingIndex++ ] );
                    PackCrestInfo = new PackCrestInfo( inData, ref startingIndex );
                    PackOwnerUsername = inData[ startingIndex++ ];
                    PackOwnerUsernameStatus = (UserNameStatus)int.Parse( inData[ startingIndex++ ] );
                }
            } else {
                PackId = 0;
            }
		}
	}


	// ──────────────────────────────────────────────────────────────────────────

	public string GetTag() {
		return AvatarInfo != null ? AvatarInfo.userName : string.Empty;
	}

}
