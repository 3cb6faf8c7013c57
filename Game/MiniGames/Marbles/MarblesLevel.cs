/*
 * Holds a level prefab's data and prepares it. Setup selects the world, has each spawner add its
 * marble to this level's marbles list, then hands that same list to the game manager and turns the
 * placer to startRotation. Because the list is shared, the shooter the manager appends later also
 * appears here.
 */
using System.Collections.Generic;
using MiniGames.Marbles.DPhysics;
using UnityEngine;

namespace MiniGames.Marbles
{
    public class MarblesLevel : MonoBehaviour
    {
        [RootSelector("Level Name", "LocalizationChartData", false, false)]
        public string localizationDefID;
        /// <summary>Picture of the level on its level select item.</summary>
        public Texture levelImage;
        public int WorldIndex;

        public float startRotation = 0;
        public List<MarbleSpawner> mSpawners = new List<MarbleSpawner>();

        public List<RBody> obstacles = new List<RBody>();
        public List<Marble> marbles = new List<Marble>();

        public void Setup()
        {
            MarblesGameManager.instance.worldManager.SetWorld(WorldIndex);
            for (int i = 0; i < mSpawners.Count; i++)
            {
                mSpawners[i].SapwnMarble(this);
            }

            MarblesGameManager.instance.marbles = marbles;

            // The placer's transform and its TargetRotation are both set, so it starts at
            // startRotation and stays there.
            MarblesGameManager.instance.Placer.transform.rotation = Quaternion.Euler(0, startRotation, 0);
            MarblesGameManager.instance.Placer.TargetRotation = startRotation;
        }
    }
}
