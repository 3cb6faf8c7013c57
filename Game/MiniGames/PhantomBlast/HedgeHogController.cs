/*
 * Shows either the normal or the curled-up hedgehog graphics, chosen each frame from the Animator
 * float HedgeHogInBall; values of 0.5 or more select the ball graphics.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class HedgeHogController : MonoBehaviour
    {
        public GameObject regularHedgeHogGfx;
        public GameObject inBallHedgeHogGfx;

        Animator _animator;

        // Use this for initialization
        void Start()
        {
            _animator = GetComponent<Animator>();

            // Starts curled up until the first Update reads the Animator.
            SetHedgeHogInBall(true);
        }
        
        // Update is called once per frame
        void Update()
        {
            float HedgeHogInBall = _animator.GetFloat("HedgeHogInBall");
            
            SetHedgeHogInBall(HedgeHogInBall >= 0.5f);
        }

        void SetHedgeHogInBall(bool inBall)
        {
            regularHedgeHogGfx.SetActive(!inBall);
            inBallHedgeHogGfx.SetActive(inBall);
        }
    }
}
