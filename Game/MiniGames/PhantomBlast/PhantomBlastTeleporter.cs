/*
 * Holds the settings and state for a teleporter mini-game object: a destination and parent
 * transform, speed and delay values set in the inspector, and private fields for collision, entry
 * velocity and a move between two positions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Timeline;

namespace MiniGames.PhantomBlast
{
    public class PhantomBlastTeleporter : MiniGameObject
    {
        private PhantomBlastGameManager gameManager;
        public Transform teleportToLocation;
        public Transform parentTrans;
        private bool hasCollided = false;
        private float enterVelocity = 0;
        public float teleportMinExitSpeed;
        public float teleportSpeed;
        public float startDelay;
        public float launchDelay;
        private float totalDistance;
        private float beginningTime;
        private Vector3 startPos;
        private Vector3 endPos;
        private bool destReached = false;
        private bool startTeleportMove;
        private Transform teleportTrans;
    }
}
