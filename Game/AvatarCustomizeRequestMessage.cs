/*
 * Builds the outgoing avatar and pet customize request as a flat list of strings. Callers fill the
 * ids and call AddAvatar or AddPet for each avatar or pet that changed. ToXtRequest then writes
 * everything in a fixed order. Each list is written as a count followed by its entries, and "0"
 * stands in for anything that is null.
 */
using System.Collections.Generic;
using System.Text;

public class AvatarCustomizeRequestMessage : Message {

	public class Avatar {

		public class Appearance {
			public string colorBody1DefId;
			public string colorBody2DefId;
			public string colorPatternDefId;
			public string colorEyeDefId;
			public string patternDefId;
			public string eyeDefId;
			public bool hasEyelashes;
		}

		public int avatarInvId;
		public List<int> clothingInvIdsOn;
		public List<int> clothingInvIdsOff;
		public Appearance appearance;

		public Avatar( int avatarInvId ) {
			this.avatarInvId = avatarInvId;
		}
	}

	public class Pet {

		public class Appearance {
			public string colorBody1DefId;
			public string colorBody2DefId;
			public string colorEyeDefId;
			public string eyeDefId;
		}

		public int petInvId;
		public List<int> clothingInvIdsOn;
		public List<int> clothingInvIdsOff;
		public Appearance appearance;

		public Pet( int petInvId ) {
			this.petInvId = petInvId;
		}
	}

	public int newAvatarInvId;
	public int newPetInvId;
	public List<Avatar> avatars;
	public List<Pet> pets;

	// ──────────────────────────────────────────────────────────────────────────

	public void AddAvatar( int avatarInvId, List<int> clothingInvIdsOn, List<int> clothingInvIdsOff, Avatar.Appearance appearance ) {
		if( this.avatars == null ) {
			this.avatars = new List<Avatar>();
		}

        Avatar avatar = new Avatar(avatarInvId);
		avatar.clothingInvIdsOff = clothingInvIdsOff;
		avatar.clothingInvIdsOn = clothingInvIdsOn;
		avatar.appearance = appearance;

		this.avatars.Add( avatar );
	}

	/// <summary>
	/// Works the same way as AddAvatar, but for pets.
	/// </summary>
	public void AddPet( int petInvId, List<int> clothingInvIdsOn, List<int> clothingInvIdsOff, Pet.Appearance appearance ) {
		if( this.pets == null ) {
			this.pets = new List<Pet>();
		}

        Pet pet = new Pet(petInvId);
		pet.clothingInvIdsOff = clothingInvIdsOff;
		pet.clothingInvIdsOn = clothingInvIdsOn;
		pet.appearance = appearance;

		this.pets.Add( pet );
	}

	// ──────────────────────────────────────────────────────────────────────────

	private void WriteInvIdList( List<string> to, List<int> from ) {
		if ( from != null ) {
			to.Add( from.Count.ToString() );
			foreach ( int invId in from ) {
				to.Add( invId.ToString() );
			}
		} else {
			to.Add( "0" );
		}
	}

	/// <summary>
	/// Formats ids for reading: [5,7] builds "[5,7," and then drops the trailing comma to give
	/// "[5,7]". An empty list gives "[]" and null gives "(null)".
	/// </summary>
	private string ListToString( List<int> list ) {
		if ( list == null ) {
			return "(null)";
		}
		StringBuilder to = new StringBuilder();
		to.Append( "[" );
		foreach ( int invId in list ) {
			to.Append( invId.ToString() ).Append( "," );
		}
		if ( list.Count > 0 ) {
			--to.Length;	// remove trailing ','
		}
		to.Append( "]" );
		return to.ToString();
	}

	// ──────────────────────────────────────────────────────────────────────────

	public string[] ToXtRequest() {
		// The layout is: new avatar id, new pet id, the avatar section, then the pet section. Each
		// section is a count ("0" when there is no list), followed by each entry's id, its
		// on-list, its off-list and its appearance.
		var items = new List<string>();

		items.Add( newAvatarInvId.ToString() );
		items.Add( newPetInvId.ToString() );

		if( avatars != null ) {
			items.Add( avatars.Count.ToString() );
			foreach( Avatar avatar in avatars ) {
				items.Add( avatar.avatarInvId.ToString() );

				this.WriteInvIdList( items, avatar.clothingInvIdsOn );
				this.WriteInvIdList( items, avatar.clothingInvIdsOff );

				// An appearance is seven fields, with eyelashes as "1" or "0". A missing
				// appearance writes a single "0" instead.
				if( avatar.appearance != null ) {
					var appearance = avatar.appearance;
					items.Add( appearance.colorBody1DefId );
					items.Add( appearance.colorBody2DefId );
					items.Add( appearance.colorPatternDefId );
					items.Add( appearance.colorEyeDefId );
					items.Add( appearance.patternDefId );
					items.Add( appearance.eyeDefId );
					items.Add(appearance.hasEyelashes ? "1" : "0");
				}
				else {
					items.Add( "0" );
				}
			}
		}
		else {
			items.Add( "0" );
		}

		if( pets != null ) {
			items.Add( pets.Count.ToString() );
			foreach( Pet pet in pets ) {
				items.Add( pet.petInvId.ToString() );

				this.WriteInvIdList( items, pet.clothingInvIdsOn );
				this.WriteInvIdList( items, pet.clothingInvIdsOff );

				// A pet appearance is four fields; a missing one writes a single "0".
				if( pet.appearance != null ) {
					var appearance = pet.appearance;
					items.Add( appearance.colorBody1DefId );
					items.Add( appearance.colorBody2DefId );
					items.Add( appearance.colorEyeDefId );
					items.Add( appearance.eyeDefId );
				}
				else {
					items.Add( "0" );
				}
			}
		}
		else {
			items.Add( "0" );
		}

		return items.ToArray();
	}
}
