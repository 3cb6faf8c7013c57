using System;

/// <summary>
/// Describes the possible types of ChatMessage.
/// </summary>
public enum ChatType
{
	Safe,
	Bubble,
	Emote,
	Action,
	Attachment,
	PermEmote,
	Slide,
	PetAction,
	BlendColor,
	Restricted,
	AlphaLevel,
	/// <summary>
	/// The implicit run ends with AlphaLevel at 10. A member inserted above it would give
	/// AlphaLevel 11 and collide with CustomAdventure.
	/// </summary>
	CustomAdventure = 11,
	HostPVP = 12,
    Teleporter = 13,
}
