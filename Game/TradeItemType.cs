/*
 * Serializable tradable item kinds, numbered 0 to 3.
 */
using System;

[Serializable]
public enum TradeItemType
{
	AvatarAccessory,
	DenAccessory,
	DenAudio,
	PetAccessory
}
