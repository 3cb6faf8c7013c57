/*
 * Presence result of an avatar lookup: offline, online or not found.
 */
using UnityEngine;

public enum AvatarGetStatus
{
	Offline = 0,
	Online = 1,
	NotFound = 3
}
