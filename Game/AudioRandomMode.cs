/*
 * Enum choosing the next clip from a list: random without repeating, in order, or in order from a
 * random start.
 */
using System;
using UnityEngine;

[Serializable]
public enum AudioRandomMode
{
	[Tooltip("Plays a random clip, unless only one was availabe to play, in which case that one.")]
	NotSameTwice,
	[Tooltip("Goes in order of the list, starting with the first clip.")]
	Sequence,
	[Tooltip("Goes in order of the list, starting with a random clip.")]
	SequenceRandomStart
}
