/*
 * Serializable inventory kinds; Unknwon is -1, item kinds run 0 to 8, and Trade, Gift and IAP sit
 * at 50 to 52.
 */
using System;

[Serializable]
public enum InventoryType
{
	Unknwon    			= -1,
	DenAccessory 		= 0,
	Pet 				= 1,
	AvatarAccessory 	= 2,
	DenRoom 			= 3,
	Avatar 				= 4,
	Currency 			= 5,
	EBook 				= 6,
	DenAudio 			= 7,
	Hotspot				= 8,
	Trade				= 50,
	Gift				= 51,
	IAP					= 52
}
