using System;
using UnityEngine;

// This enum describes the types of footstep sounds.
[Serializable]
public enum FootstepSoundType
{
	/// <summary>
	/// Unity stores these by number, from None 0 to Claws 5, so inserting a member shifts every
	/// later saved choice.
	/// </summary>
	None, // No sound will be played
	Paws, // A sound representing an animal with paws
	Hooves,  // A sound representing an animal with hooves
	Insect, // A sound representing an insect
	Sticky,  // A sound representing a vaiety of clicking and suction sounds typically associated with insects or other aliens.
	Claws  // A sound representing an animal with claws
}
