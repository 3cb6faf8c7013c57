using System;
using Server;
using UnityEngine;

[Serializable]
public enum InputRegexType
{
	Chat,
	UserName,
	Email
}
