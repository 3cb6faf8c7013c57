/*
 * Moves one spawned balloon upward with a sideways sine sway while the round is active. It is
 * popped when clicked, when the game reports its ID as network-popped, when the round ends or when
 * a boundary trigger asks. Setup must be called after spawning; until then Update returns at once.
 * PopBalloon lets the game manager accept or refuse a local pop, then chooses sounds and burst
 * effects by who popped it and, for yellow or purple, by whether the colour matches the player's,
 * and finally destroys the object.
 */
using UnityEngine;

namespace MiniGames.PopN
{
    public class BalloonMover : MonoBehaviour
    {
        /// <summary>
        /// Sway direction, captured from transform.right at Setup.
        /// </summary>
        Vector3 _axis;
        Rigidbody _rb;

        public GameObject balloonBurstFX;
        public GameObject balloonBurstFXNegative;
        public GameObject balloonBurstWrongFX;

        GameObject[] _currentSelection;

        public BalloonType balloonType;
        BalloonManager.BalloonInfo _balloonInfo;
        PopNGameManager game;

        float _timingOffset;
        int _balloonID;

        /// <summary>
        /// Example: balloonTimingOffset 2 and inRandomValue 0.5 give a phase of 2 × 0.5 × π/2 ≈
        /// 1.57 rad. Balloons with different random values are therefore out of step.
        /// </summary>
        public void Setup(BalloonManager.BalloonInfo inInfo, int inID, float inRandomValue)
        {
            _balloonInfo = inInfo;
            _balloonID = inID;
            _axis = transform.right;
            _timingOffset = _balloonInfo.balloonTimingOffset * inRandomValue * (Mathf.PI / 2.0f);

            // A Rigidbody is added if the prefab lacks one. Gravity is turned off and Z is frozen
            // so the balloon moves only through MovePosition in its plane.
            _rb = gameObject.GetComponent<Rigidbody>();
            if (_rb == null)
				_rb = gameObject.AddComponent<Rigidbody>();
            _rb.useGravity = false;
            _rb.constraints = RigidbodyConstraints.FreezePositionZ;

			game = PopNGameManager.instance;
        }

        void Update()
        {
			if (_balloonInfo == null)
				return;

            if (game.IsRoundActive() == true)
            {
                if (game.NetworkPopped(_balloonID) == false)
                {
	                // Both defaults are 4, so the speed is fixed unless the balance chart supplies
	                // different bounds. These are looked up again every frame.
	                float minSpeed = 4.0f;
	                float maxSpeed = 4.0f;

	                //Overwrite by MiniGameBalanceChart if exist
	                MiniGameBalanceDef def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28774", true);
	                if (def != null)
	                {
		                maxSpeed = def.Float;
	                }
	                def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28776", true);
	                if (def != null)
	                {
		                minSpeed = def.Float;
	                }
	                
									// Rise this frame is deltaTime × speed, e.g. 0.02 s at 4
									// units/s is 0.08 units.
									Vector3 destination = gameObject.transform.position + transform.up * (Time.deltaTime * Random.Range(minSpeed, maxSpeed));
	                // The sine offset lies within ±balloonMagnitude. It is scaled by deltaTime
	                // below, so it acts as a sideways speed.
	                Vector3 offset = _axis * (Mathf.Sin(Time.time * _balloonInfo.balloonFrequency + _timingOffset) * _balloonInfo.balloonMagnitude);
	                destination += offset * Time.deltaTime;
	                _rb.MovePosition(destination);
                }
                else
                {
                    PopBalloon(PoppedType.NetworkedPlayer);
                }
            }
            else
            {
                // Once the round is no longer active, every remaining balloon removes itself on
                // its next frame.
                PopBalloon(PoppedType.RemoveIt);           
            }
        }

        void OnMouseDown()
        {
            PopBalloon(PoppedType.LocalPlayer);    
        }

        /// <summary>
        /// Called by EnterScreenBoundary. Only negative balloons start the mine loop.
        /// </summary>
        public void EnterScreen()
        {
			PopNAudio.PlayBalloonEnter();
			if (balloonType == BalloonType.Negative)
			{
				PopNAudio.PlayMineLoop();
			}
		}

		public void ExitScreen()
		{

			PopNAudio.StopMineLoop();
		}

        /// <summary>
        /// Only a local pop sends the real ID and needs OnBalloonPopped to return true. Other pop
        /// types pass -1 and always proceed. NetworkedPlayer shows bursts with no wrong-colour
        /// check. RemoveIt only stops the mine loop and destroys the balloon.
        /// </summary>
        public void PopBalloon(PoppedType poppedType)
        {
            //request to pop the balloon
            if (game.OnBalloonPopped(balloonType, poppedType, (poppedType == PoppedType.LocalPlayer) ? _balloonID : -1) || poppedType != PoppedType.LocalPlayer)
            {
                //show the correct balloon fx if we were the one who popped it
                if (poppedType == PoppedType.LocalPlayer)
                {
                    PopNAudio.PlayBalloonPop();
                    if (balloonType == BalloonType.Yellow)
                    {
                        // A balloon of the player's own colour gets the normal burst, while the
                        // other colour gets the wrong sound and effect.
                        if (game.GetMyBalloonType() == balloonType)
                        {
                           Instantiate(balloonBurstFX, transform.position, transform.rotation);
                        }
                        else
                        {
                            PopNAudio.PlayWrongBalloon();
                            Instantiate(balloonBurstWrongFX, transform.position, transform.rotation);
                        }			                    
                    }
                    else if (balloonType == BalloonType.Purple)
                    {
                        if (game.GetMyBalloonType() == balloonType)
                        {
                            Instantiate(balloonBurstFX, transform.position, transform.rotation);
                        }
                        else
                        {
                            PopNAudio.PlayWrongBalloon();
                            Instantiate(balloonBurstWrongFX, transform.position, transform.rotation);
                        }
                    }
                    else if (balloonType == BalloonType.Negative)
                    {
	                    PopNAudio.PlayPointLost();
                        Instantiate(balloonBurstFXNegative, transform.position, transform.rotation);
                    }
                    else if (balloonType == BalloonType.Positive)
                    {
                        Instantiate(balloonBurstFX, transform.position, transform.rotation);
                    }
                }
				else if (poppedType == PoppedType.NetworkedPlayer)
				{
					PopNAudio.PlayBalloonPop();
					if (balloonType == BalloonType.Yellow)
					{
						Instantiate(balloonBurstFX, transform.position, transform.rotation);
					}
					else if (balloonType == BalloonType.Purple)
					{
						Instantiate(balloonBurstFX, transform.position, transform.rotation);
					}
					else if (balloonType == BalloonType.Negative)
					{
						Instantiate(balloonBurstFXNegative, transform.position, transform.rotation);
					}
	                else if (balloonType == BalloonType.Positive)
	                {
		                Instantiate(balloonBurstFX, transform.position, transform.rotation);
	                }
				}
				// Runs for every accepted pop of any type, since one mine loop source serves all
				// negative balloons.
				PopNAudio.StopMineLoop();
                Destroy(gameObject);
            }
		}
	}

}
