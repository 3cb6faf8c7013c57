/*
 * Serializable pair of a Material and a ParticleSystem for one colour.
 */
using System;
using UnityEngine;
using MiniGames.LongShot;

namespace MiniGames.GemBreaker
{
	[System.Serializable]
	public struct ColorInfo
	{
		public Material colorMat;
		public ParticleSystem colorFx;
	}
}
