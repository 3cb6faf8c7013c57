/*
 * Declares the DogJump data type and a manager built on MiniGameBase that holds scene references
 * and one avatar info slot per player.
 */
using System;
using UnityEngine;
using MiniGames.DogJump;

namespace MiniGames.DogJump
{
    [Serializable]
    public class DogJumpData : MiniGameData
    {
    }

    public class DogJumpManager : MiniGameBase<DogJumpManager, DogJumpData>
    {
        public Camera gameCamera;
        public GameObject frisbee;
        public Collider endPlatform;
        public GameObject boost;
        public DogJumpPlayer _myPlayer;
        public MiniGameBase.MiniGameAvatarInfo[] miniGameAvatarInfos;
        public GameObject playerPositions;
        public GameObject _layerPlayer;
        public DogJumpUIManager uiManager;

        public float dogGrav = 1;

        /// <summary>
        /// DogJumpPlayer.init calls this for remote players after it has filled the slot at the
        /// given index.
        /// </summary>
        public void setupNewAvatar(int index)
        {
            this.SetUpAvatarByIndex(this.miniGameAvatarInfos, index);
        }
    }

}
