/*
 * Moves the LongShot camera after the player in LateUpdate, once the player has moved for the
 * frame. MStart registers the camera with LongShotGameManager, records its start position and
 * takes the player transform as its target. Each frame the camera snaps forward on x past a
 * threshold. Once the game has started, it then smooths x, y and, with zoom on, z toward targets
 * built from the player's height and vertical speed. The smoothing velocities are kept in a field
 * between frames.
 */
using UnityEngine;

namespace MiniGames.LongShot 
{
    public class LongShotCameraFollow : MiniGameObject
    {
        #region private variables
        LongShotGameManager gameManager;
        /// <summary>
        /// Holds SmoothDamp's running velocity for x, y and z separately between frames.
        /// </summary>
        Vector3 velocity;
        /// <summary>
        /// Roughly how long in seconds SmoothDamp takes to close the gap; smaller values follow
        /// more tightly.
        /// </summary>
        private const float SMOOTH_TIME = 0.085f;
        #endregion

        #region public variables
        public bool smoothFollow;
        public Transform target;
        public Vector3 camStartPos;
        public float xOffset;
        public float yOffset;
        public float camFollowThresholdX;
        public float camFollowThresholdY;
        public float yFollowOffset;
        public bool allowZoom;
        public float zoomOffset;
        public float zoomMax;
        /// <summary>
        /// Clamped player height that sets how far back the camera sits when zoom is allowed.
        /// </summary>
        float zoomLevel;
        #endregion

        // Use this for initialization
        public override void MStart()
        {
            base.MStart();
            
            gameManager = LongShotGameManager.instance;

            gameManager.gameCamera = this;
            camStartPos = this.transform.position;
            target = gameManager.playerTrans;
            // Seeds the SmoothDamp velocities; SmoothDamp updates them from the first frame on.
            velocity = new Vector3(0.5f, 0.5f, 0.5f);
        }

        public void ResetCamera()
        {
            this.transform.position = camStartPos;
        }

        // Update is called once per frame
        void LateUpdate ()
	    {
            // Does nothing until the MiniGameObject base has run MStart, because gameManager and
            // target are set there.
            if (!started)
            {
                return;
            }
	    
            if (target != null)
            {
                // A hard snap on x, applied before smoothing. It keeps the player xOffset units
                // ahead of the camera once the player passes camFollowThresholdX.
                if (target.position.x > camFollowThresholdX)
                {
                    this.transform.position = new Vector3(target.position.x - xOffset, this.transform.position.y, this.transform.position.z);
                }
            }

            if (gameManager.gameStart)
            {
                Vector3 targetPos = Vector3.zero;

                if (allowZoom)
                {
                    // The player's y is clamped to at most zoomMax, then to at least 1.75, then to
                    // at least the start distance. With camStartPos.z = -10 and zoomMax = 20, a
                    // player at y = 15 gives zoomLevel 15 and a z target of -15, pulling the
                    // camera back. A player at y = 3 is raised to 10, so the camera stays at z =
                    // -10.
                    zoomLevel = target.position.y;
                    if (zoomLevel >= zoomMax)
                    {
                        zoomLevel = zoomMax;
                    }
                    if (zoomLevel < 1.75f)
                    {
                        zoomLevel = 1.75f;
                    }
                    if (zoomLevel <= -camStartPos.z)
                    {
                        zoomLevel = -camStartPos.z;
                    }
                    zoomOffset = -camStartPos.z - zoomLevel;
                }
                else
                {
                    zoomOffset = 0;
                }

                // Assumes target is set and has a Rigidbody2D. Smooth follow turns on when the
                // player rises faster than 4 units a second. It stays on while the player is above
                // camFollowThresholdY, even after the player slows down.
                if (target.GetComponent<Rigidbody2D>().velocity.y > 4 || smoothFollow)
                {
                    if (target.position.y > camFollowThresholdY)
                    {
                        yOffset = yFollowOffset;
                        smoothFollow = true;
                    }
                    else
                    {
                        smoothFollow = false;
                    }
                }
                else
                {
                    yOffset = 0;
                    smoothFollow = false;
                }

                if (smoothFollow)
                {                    
                    targetPos.x = Mathf.SmoothDamp(this.transform.position.x, target.position.x - xOffset, ref velocity.x, SMOOTH_TIME);
                    targetPos.y = Mathf.SmoothDamp(this.transform.position.y, target.position.y + yOffset, ref velocity.y, SMOOTH_TIME);
                    if (allowZoom)
                    {
                        targetPos.z = Mathf.SmoothDamp(this.transform.position.z, -zoomLevel, ref velocity.z, SMOOTH_TIME);
                    }
                    else
                    {
                        targetPos.z = Mathf.SmoothDamp(this.transform.position.z, camStartPos.z, ref velocity.z, SMOOTH_TIME);
                    }
                }
                else
                {
                    targetPos.x = Mathf.SmoothDamp(this.transform.position.x, target.position.x - xOffset, ref velocity.x, SMOOTH_TIME);
                    // Without vertical follow, y goes back toward the start height plus yOffset.
                    targetPos.y = Mathf.SmoothDamp(this.transform.position.y, camStartPos.y + yOffset, ref velocity.y, SMOOTH_TIME);
                    if (allowZoom)
                    {
                        targetPos.z = Mathf.SmoothDamp(this.transform.position.z, -zoomLevel, ref velocity.z, SMOOTH_TIME);
                    }
                    else
                    {
                        targetPos.z = Mathf.SmoothDamp(this.transform.position.z, camStartPos.z, ref velocity.z, SMOOTH_TIME);
                    }
                }
                
                // Slerp clamps its t to 0..1. Once a second of play time has passed, t is at least
                // 1 and newPos equals targetPos.
                Vector3 newPos = Vector3.Slerp(this.transform.position, targetPos, Time.time);
                // If any part is NaN the position is left unchanged this frame, so an invalid
                // value never reaches the transform.
                if (!float.IsNaN(newPos.x) && !float.IsNaN(newPos.y) && !float.IsNaN(newPos.z))
                {
                    this.transform.position = newPos;
                }
            }
        }
    }
}
