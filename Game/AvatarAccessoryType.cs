/*
 * Enum telling whether an accessory belongs to an avatar or a pet.
 */
using UnityEngine;

public enum AvatarAccessoryType
{
	Avatar,
	Pet
}
