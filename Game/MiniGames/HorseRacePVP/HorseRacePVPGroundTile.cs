/*
 * Gives a placed ground tile its decorations: OnPlaced asks each DecorationSpawner found among its
 * children to spawn one.
 */
using UnityEngine;
using DG.Tweening;
using MiniGames.HorseRacePVP;

namespace MiniGames.HorseRacePVP
{
	public class HorseRacePVPGroundTile : MonoBehaviour
	{
		public void OnPlaced()
		{
			System.Collections.Generic.List<DecorationSpawner> decorationSpawners = transform.GetAllComponentsInChildren<DecorationSpawner>();
			foreach (DecorationSpawner decorationSpawner in decorationSpawners)
			{
            decorationSpawner.SpawnDecoration();
			}
		}
	}
}
