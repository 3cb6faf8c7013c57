/*
 * Switches which marble world is visible. Each world is a geometry object plus two avatar stands.
 * SetWorld hides all three objects of the current world and shows those of the chosen one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MarblesWorldManager : MonoBehaviour
{
    public List<MarbleWorld> worlds;
    public MarbleWorld currentWorld;

    [Serializable]
    public struct MarbleWorld
    {
        public GameObject worldGeometry;
        public GameObject avatarStandLeft;
        public GameObject avatarStandRight;
    }

    public void SetWorld(int worldIndex)
    {
        if (worldIndex >= worlds.Count) return;
        // IndexOf compares the struct's fields, so this returns early when the requested entry
        // holds the same three objects as currentWorld.
        if (worldIndex == worlds.IndexOf(currentWorld)) return;
        else
        {
            currentWorld.worldGeometry.SetActive(false);
            currentWorld.avatarStandLeft.SetActive(false);
            currentWorld.avatarStandRight.SetActive(false);
            currentWorld = worlds[worldIndex];
			currentWorld.worldGeometry.SetActive(true);
			currentWorld.avatarStandLeft.SetActive(true);
			currentWorld.avatarStandRight.SetActive(true);
        }
    }
}
