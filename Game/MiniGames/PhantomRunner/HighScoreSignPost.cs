/*
 * Marks the player's best distance in the runner with a sign post that shows the score. PlacePost
 * sets the label and the post's x and z from the score, then raises a flag for Update. Update acts
 * on that flag once the player is within tile creation distance of that spot, casting a ray down
 * to rest the post on a platform. The fireworks stay hidden until OnHighScorePostReached turns
 * them on and plays their sounds.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class HighScoreSignPost : MonoBehaviour
    {
        public UILabel scoreText;
        public ParticleSystem fireworkBlue;
        public ParticleSystem fireworkRed;
        public ParticleSystem fireworkYellow;

        private PhantomRunGameManager _game;
        /// <summary>
        /// Set by PlacePost and cleared after a single height search in Update, whether or not a
        /// platform was found.
        /// </summary>
        private bool                  _findHeight;
        private int                   _highScore;

        // Use this for initialization
        private void Start ()
        {
            _game        = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
            _findHeight  = false;

            HideFireworks ();
        }

        // Update is called once per frame
        private void Update ()
        {
            if (_findHeight)
            {
                var dif = Mathf.Abs (_game.GetPlayerDistance () - _highScore);
			
                // Waits until the player's distance is within createTileDistance of the score on
                // either side, then searches once, on the first frame that passes this check.
                if (dif < _game.levelGenerator.createTileDistance)
                {
                    Vector3 pos = transform.position;
                    // PlacePost leaves y at 0, so the ray starts at y 20 and reaches down to y
                    // -30.
                    pos.y += 20f;

                    // Only colliders on the mini game layer
                    int mask = LayerMask.GetMask ("MiniGame");

                    // Get all hits below the post and set position below first platform hit
                    foreach (var h in Physics.RaycastAll (pos, -Vector3.up, 50f, mask))
                    {
                        // Don't reposition to trigger
                        if (h.collider.isTrigger)
                        {
                            continue;
                        }

                        var go = h.collider.gameObject;

                        // We always use rigidbody, if there is one
                        if (h.collider.attachedRigidbody)
                        {
                            go = h.collider.attachedRigidbody.gameObject;
                        }

                        // Reposition to platform
                        if (PhantomRunObject.GetType (go) == PhantomRunObject.PhantomRunObjectType.Platform)
                        {
                            Vector3 ppos = transform.position;
                            ppos.y = h.point.y - 0.15f;
                            transform.position = ppos;

                            break;
                        }
                    }

                    _findHeight = false;
                }
            }
        }

        public void PlacePost (int inHighScore)
        {
            _highScore     = inHighScore;
            scoreText.text = _highScore.ToString ();

            Vector3 pos = new Vector3();
            // The post stands 1 unit before the x that the game maps the score to, at a fixed z of
            // -3. Its y stays at 0 until Update finds a platform.
            pos.x = _game.GetPositionXFromDistance (_highScore) - 1f;
            pos.z = -3f;
            transform.position = pos;

            HideFireworks ();

            _findHeight = true;
        }

        public void OnHighScorePostReached ()
        {
            ShowFireworks ();
            PhantomRunAudio.PlayHighScoreReached ();
        }

        private void HideFireworks ()
        {
            if (fireworkBlue)
            {
                fireworkBlue.gameObject.SetActive (false);
            }
			
            if (fireworkRed)
            {
                fireworkRed.gameObject.SetActive (false);
            }
			
            if (fireworkYellow)
            {
                fireworkYellow.gameObject.SetActive (false);
            }
        }
		
        private void ShowFireworks ()
        {
            if (fireworkBlue)
            {
                fireworkBlue.gameObject.SetActive (true);
                // Each sound gets its firework's constant start delay, as set on that particle
                // system's main module.
                PhantomRunAudio.PlayFireworkBlue (fireworkBlue.main.startDelay.constant);
            }
			
            if (fireworkRed)
            {
                fireworkRed.gameObject.SetActive (true);
                PhantomRunAudio.PlayFireworkRed (fireworkRed.main.startDelay.constant);
            }
			
            if (fireworkYellow)
            {
                fireworkYellow.gameObject.SetActive (true);
                PhantomRunAudio.PlayFireworkYellow (fireworkYellow.main.startDelay.constant);
            }
        }
    }
}
