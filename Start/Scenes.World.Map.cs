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
			Action<GameObject, Component> before;
			ioScenes.TryGetValue("Beach", out before);
			ioScenes["Beach"] = (root, manager) =>
			{
				before?.Invoke(root, manager);
				GameObject gate = NewChild(root, "Gate_Map");
				gate.layer = GetLayer.PlayerInteract();
				gate.transform.localPosition = BeachMapGate;
				BoxCollider box = gate.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(3f, 2f, 1f);
				gate.AddComponent<LevelGate>().type = LevelGateType.OpenMap;
			};
		}
	}
}
