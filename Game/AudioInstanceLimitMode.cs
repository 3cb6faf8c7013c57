/*
 * Enum whose tooltips give three ways to cap a clip's simultaneous instances: no cap, stopping the
 * oldest, or refusing new plays.
 */
using System;
using UnityEngine;

[Serializable]
public enum AudioInstanceLimitMode
{
	[Tooltip("No limit to the number of instances at once for this clip.  Always plays whe requeted.")]
	AlwaysPlay,
	[Tooltip("If an instance of this clip is max, kills the oldest and plays the requested.")]
	KillOldestAndPlay,
	[Tooltip("If an instance of this clip is already max, will not play any more requests.")]
	DontPlayWhenOverCount
}
