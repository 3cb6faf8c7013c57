/*
 * Serializable MiniGameData subclass for the claw game; adds no members.
 */
using UnityEngine;
using System;

namespace MiniGames.ClawMachine 
{
	[Serializable]
	public class Claw3DData : MiniGameData
	{
		
	}
}
