using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The world map's way in from a level (blank art): the beach's map gate, a trigger south of its
	/// spawn point that opens the world map when the player walks into it.
	/// </summary>
	public static partial class Scenes
	{
		public static readonly Vector3 BeachMapGate = new Vector3(0f, 0f, -8f);

		private static void AddWorldMapScenes(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			AddToLevel(ioScenes, "Beach", root =>
				Trigger(root, "Gate_Map", BeachMapGate, new Vector3(3f, 2f, 1f)).AddComponent<LevelGate>().type = LevelGateType.OpenMap);
		}
	}
}
