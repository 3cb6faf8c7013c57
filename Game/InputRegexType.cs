/*
 * Serializable enum with three values for chat, user name and email input.
 */
using System;
using UnityEngine;

[Serializable]
public enum InputRegexType
{
	Chat,
	UserName,
	Email
}
