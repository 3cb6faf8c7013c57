/*
 * Image asset kinds, labelled in the inspector by tooltips.
 */
using System;
using UnityEngine;

[Serializable]
public enum ImageType
{
	[Tooltip("UI Asset")]
	UI = 0,
	[Tooltip("Jag Asset")]
	Jag = 0xA,
	[Tooltip("Jag Asset Stamp")]
	JagStamp = 0x14,
	[Tooltip("Den Icon Asset")]
	DenIcon = 0x1E
}
