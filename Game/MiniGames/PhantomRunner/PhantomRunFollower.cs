using UnityEngine;

namespace MiniGames.PhantomRunner
{
    /// <summary>
    /// Keeps a phantom at a horizontal offset from a camera anchor, easing the offset toward a
    /// target each frame and snapping its height to the highest ground below it.
    /// </summary>
    public class PhantomRunFollower : MonoBehaviour
    { 
        public GameObject cameraAnchor;
        public Vector3 localOffset;
        public float preRunOffsetX = -5.0f;
        public float runOffsetX    = -1.0f;
        public float endRunOffsetX = 1.0f;
        public float offsetChangeSpeed = 1.0f;

        private PhantomRunGameManager _game;
        private float _targetOffsetX = 0.0f;

        /// <summary>
        /// -100 acts as "no pending trigger"; offsets never start below it, so the crossing test in
        /// Update cannot fire until SetRunPosition sets a real threshold.
        /// </summary>
        private float _triggerSoundOffsetX = -100.0f;
  
        // Use this for initialization
        void Start()
        {
            _game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
            // Reparenting makes the offset relative to the anchor, so the phantom scrolls with the
            // camera and only the offset itself needs animating.
            this.transform.parent = cameraAnchor.transform;
            _targetOffsetX = localOffset.x;
            _triggerSoundOffsetX = -100.0f;
        }
        
        // Update is called once per frame
        void Update()
        {
            //Change offset X relative to parent
            float direction = 1.0f;

            // When already at the target, direction stays +1 and the Min clamp below holds the
            // offset in place.
            if (localOffset.x > _targetOffsetX)
            {
                direction = -1.0f;
            }

            float previousOffsetX = localOffset.x;
            // Moves at offsetChangeSpeed units per second; e.g. speed 1 from -5 toward -1 takes 4
            // seconds.
            float newOffsetX      = localOffset.x + (direction * Time.deltaTime * offsetChangeSpeed);

            if (direction > 0)
            {
                // Clamping stops overshoot, so the offset settles exactly on the target instead of
                // oscillating around it.
                newOffsetX = Mathf.Min(newOffsetX, _targetOffsetX);
            }
            else
            {
                newOffsetX = Mathf.Max(newOffsetX, _targetOffsetX);
            }

            localOffset.x = newOffsetX;

            //Check to start music/ transition
            if(previousOffsetX < _triggerSoundOffsetX && newOffsetX >= _triggerSoundOffsetX)
            {
                PhantomRunAudio.PlayFollowerStinger();

                PhantomRunAudio.PlayFollowerEnter();
                PhantomRunAudio.StartFollowerLoop(1.25f);

                // Re-arms to the unreachable value so a later pass over the same point stays
                // silent.
                _triggerSoundOffsetX = -100.0f;
            }
        }
        
        void LateUpdate()
        {
            // Before the player exists there is nothing to follow, so the position is left
            // untouched.
            if(_game.player == null)
            {
                return;
            }

            //raycast to find ground...
            Vector3 ground = this.transform.position;
            // The ray starts 10 units up so ground slightly above the phantom is still hit; with a
            // 50 unit cast it reaches 40 below.
            ground.y += 10.0f;
            Ray ray = new Ray(ground, -Vector3.up);

            float groundY = 0.0f;
            int miniGameMask = LayerMask.GetMask("MiniGame");
            RaycastHit[] hits= Physics.RaycastAll(ray, 50.0f, miniGameMask);
            for(int i = 0; i < hits.Length; i ++)
            {
                if(!hits[i].collider.isTrigger && hits[i].collider.gameObject.CompareTag("Ground"))
                {
                    // Highest non-trigger Ground surface wins; with no hit, or ground below zero,
                    // the height falls back to 0.
                    groundY = Mathf.Max(groundY, hits[i].point.y);
                }
            }
            
            //Set new position
            Vector3 newPos = this.transform.parent.position;
            newPos.y = groundY;

            this.transform.position = newPos + localOffset;
        }

        /// <summary>
        /// Sets the position before the run starts. I.E most distance from target.
        /// </summary>
        public void SetPreRunPosition()
        {
            _targetOffsetX  = preRunOffsetX;
            // Both target and current offset are set, so the phantom jumps there instantly rather
            // than easing back.
            localOffset.x   = preRunOffsetX;
        }

        /// <summary>
        /// Sets the position during the run. I.e the nearest distance from target.
        /// </summary>
        public void SetRunPosition()
        {
            _targetOffsetX = runOffsetX;

            //Trigger sound when the offset has passed the player distance from the target by 2
            _triggerSoundOffsetX = runOffsetX - 2.0f;
        }

        /// <summary>
        /// Sets the position the end run position. I.E the target has passed the player.
        /// </summary>
        public void SetEndRunPosition()
        {
            _targetOffsetX = endRunOffsetX;
            
            PhantomRunAudio.StopLoopingAudio();
        }

        public void OnTutorialPause()
        {
            PhantomRunAudio.StopLoopingAudio();
        }

        public void OnTutorialUnPause()
        {
            PhantomRunAudio.StartFollowerLoop(0.0f);
        }
    }
}
