// ------------------------------------------------------------------------
// ClawGameManager.cs
// ------------------------------------------------------------------------
using MiniGames;
using UnityEngine;

namespace MiniGames.ClawMachine
{
	public class ClawGameManager : MiniGameBase<ClawGameManager, ClawData>
	{
		// Private.
		private Transform _cachedCraneTransform;
		/// <summary>
		/// Horizontal crane speed. Each frame a held direction adds or subtracts moveSpeed, then
		/// the result is multiplied by 0.9. Holding right with moveSpeed 1 gives 0.9, then 1.71,
		/// and settles near 9.
		/// </summary>
		private float _velocityX;
		private float _velocityY;

		// Public.
		public string startPopupText, retryPopupText, resultsLoseText, resultsWinText;
		public float moveSpeed, boundsX, clawDropDistY, clawDropSpeed, clawDropDelay, clawHoldDelay;
		/// <summary>
		/// Target local x for a tap-to-move, set by SetClawPosition. setToMove stays true until
		/// MUpdate sees the crane reach or pass it, and setMoveLeft or setMoveRight picks the
		/// direction.
		/// </summary>
		public float moveToXPos;
		public bool setToMove;
		public bool setMoveLeft, setMoveRight;
		/// <summary>
		/// Held-direction flags read by MUpdate for manual steering; nothing in this class sets
		/// them.
		/// </summary>
		public bool moveLeft, moveRight;
		
		/// <summary>
		/// _winnerCheck limits the prize roll to once per drop, and _gameActive stops results from
		/// being shown again after they have finished.
		/// </summary>
		private bool _winnerCheck, _isWinner, _gameActive;
		
		public GameObject menuPopUp;
		public UILabel menuPopLabel;
		
		public GameObject groupButtonFX;
		public GameObject groupCraneStarted;
		
		public GameObject winnerPopUp;
		public UILabel prizeNameLabel;
		public string prizeName;
		public GameObject resultsObj;
		public UILabel resultsLabel;
		
		public GameObject winFX;
		
		public GameObject goTextObj;
		
		public UIButton dropButton;
		public UIButton leftButton;
		public UIButton rightButton;
		
		public BoxCollider touchArea;
		
		public Transform crane;
		public GameObject giftObj;
		
		/// <summary>
		/// Drop sequence state. _canDropClaw turns true clawDropDelay seconds after the claw has
		/// opened, _clawDropped latches when the claw reaches bottom, and _clawDelayCounter counts
		/// down clawHoldDelay seconds before lifting.
		/// </summary>
		private bool _canDropClaw, _clawDropping, _clawDropped;
		private float _clawStartPosY;
		private float _clawDelayCounter;
		public Transform craneClaw;
		
		public UITweener clawLeft;
		public UITweener clawRight;

		public override void MStart()
		{
			base.MStart();

			_cachedCraneTransform = crane.transform;

			// The claw's resting height, which it must rise back above before results are shown.
			_clawStartPosY = craneClaw.localPosition.y;
			_clawDelayCounter = clawHoldDelay;

			InitGame();
		}

		/// <summary>
		/// Switches MUpdate from steering to the drop sequence; steering input is ignored until
		/// ResetCrane clears the flag.
		/// </summary>
		public void DropCrane()
		{
			_clawDropping = true;
			groupCraneStarted.SetActive(true);
			groupButtonFX.SetActive(false);
		}

		public void AcceptPrize()
		{
			// Grants a Prize named "prize" with no icon, then returns to the start popup through
			// InitGame.
			Prize prize = new Prize {name = "prize", icon = null};
			GivePrize(prize);
			InitGame();
		}

		public void DenyPrize()
		{
			InitGame();
		}

		public void MenuYes()
		{
			Replay();
			menuPopUp.SetActive(false);
			StartMiniGame();
		}

		public void MenuNo()
		{
			ExitGame();
		}

		/// <summary>
		/// Puts the game in its pre-start state: start text in the menu popup, controls off, every
		/// result and effect object hidden, and crane flags cleared.
		/// </summary>
		private void InitGame()
		{
			menuPopLabel.text = startPopupText;
			_gameActive = false;
			ControlsEnabled(false);
			menuPopUp.SetActive(true);
			winnerPopUp.SetActive(false);
			resultsObj.SetActive(false);
			goTextObj.SetActive(false);
			winFX.SetActive(false);
			
			groupButtonFX.SetActive(false);
			groupCraneStarted.SetActive(false);
			
			ResetCrane();
		}

		/// <summary>
		/// Enables input and shows the go text; GoTextFinished later hides it and shows
		/// groupButtonFX.
		/// </summary>
		public void StartMiniGame()
		{
			_gameActive = true;
			ControlsEnabled(true);
			goTextObj.SetActive(true);
			groupCraneStarted.SetActive(false);
		}

		public override void Success()
		{
			base.Success();
			
			ControlsEnabled(false);
			prizeNameLabel.text = prizeName;
			winnerPopUp.SetActive(true);
		}

		public override void Failure()
		{
			base.Failure();
			
			// Shows the retry text in the same menu popup, so MenuYes can start another round
			// straight away.
			menuPopLabel.text = retryPopupText;
			menuPopUp.SetActive(true);
			
			ControlsEnabled(false);
			ResetCrane();
		}

		/// <summary>
		/// Turns the three buttons and the touch collider on or off together, so button and tap
		/// input are switched as one.
		/// </summary>
		private void ControlsEnabled(bool inEnabled)
		{
			dropButton.enabled = inEnabled;
			leftButton.enabled = inEnabled;
			rightButton.enabled = inEnabled;
			
			touchArea.enabled = inEnabled;
		}

		/// <summary>
		/// Clears all drop-sequence and tap-to-move flags so the next MUpdate is back in steering
		/// mode. Because _canDropClaw becomes false, OpenClawFinished will schedule a fresh drop
		/// delay.
		/// </summary>
		private void ResetCrane()
		{
			_canDropClaw = false;
			_clawDropping = false;
			_clawDropped = false;
			_winnerCheck = false;
			_clawDelayCounter = clawHoldDelay;

			setToMove = false;
			setMoveRight = false;
			setMoveLeft = false;
			
			giftObj.SetActive(false);
		}

		private void CheckForWinner()
		{
			if (!_winnerCheck)
			{
				_winnerCheck = true;
				// Integer Random.Range excludes 10, so the values 0 to 4 out of 0 to 9 win, a 50%
				// chance per drop.
				int randomNumber = Random.Range(0, 10);
				
				if (randomNumber < 5)
				{
					giftObj.SetActive(true);
					_isWinner = true;
				}
				else
				{
					_isWinner = false;
				}
			}
		}
		
		private void ShowResultsText()
		{
			ControlsEnabled(false);
			// Cancels tap-to-move so the crane stays still while the result is shown.
			setToMove = false;
			setMoveRight = false;
			setMoveLeft = false;

			if (_isWinner)
			{
				resultsLabel.text = resultsWinText;
				winFX.SetActive(true);
			}
			else
			{
				resultsLabel.text = resultsLoseText;
			}
			
			resultsObj.SetActive(true);
		}

		public void ShowResultsTextFinished()
		{
			// Clearing _gameActive first matters because MUpdate still sees the claw above its
			// start height. Without it, MUpdate would call ShowResultsText again every frame.
			_gameActive = false;
			resultsObj.SetActive(false);
			// Re-enables and rewinds the results tweener so it starts from the beginning the next
			// time resultsObj is shown.
			resultsObj.GetComponent<UITweener>().enabled = true;
			resultsObj.GetComponent<UITweener>().ResetToBeginning();
			winFX.SetActive(false);

			if (_isWinner)
			{
				GameOver(EWinCondition.SUCCESS);
			}
			else
			{
				GameOver(EWinCondition.FAILURE);
			}
		}

		public void GoTextFinished()
		{
			goTextObj.SetActive(false);
			goTextObj.GetComponent<UITweener>().enabled = true;
			goTextObj.GetComponent<UITweener>().ResetToBeginning();
			groupButtonFX.SetActive(true);
		}
		
		public void SetClawPosition(float inX)
		{
			// Example: with boundsX 5, an inX of 7 becomes 5, and a crane at x 2 then gets
			// setMoveRight.
			setToMove = true;
			setMoveLeft = false;
			setMoveRight = false;
			moveToXPos = inX;

			// The target is clamped to the crane bounds. Direction is chosen from the target
			// relative to the crane's current position, and a target equal to it sets neither
			// flag.
			if (moveToXPos > boundsX)
			{
				moveToXPos = boundsX;
			}
			else if (moveToXPos < -boundsX)
			{
				moveToXPos = -boundsX;
			}

			if (moveToXPos > _cachedCraneTransform.localPosition.x)
			{
				setMoveRight = true;
			}
			else if (moveToXPos < _cachedCraneTransform.localPosition.x)
			{
				setMoveLeft = true;
			}
		}
		
		private void CloseClaw()
		{
			// Closing plays both claw tweens in reverse; OpenClaw plays them forward.
			clawLeft.PlayReverse();
			clawRight.PlayReverse();
		}
		
		private void OpenClaw()
		{
			clawLeft.PlayForward();
			clawRight.PlayForward();
		}
		
		public void OpenClawFinished()
		{
			// Schedules the delay only while dropping is not yet allowed; once _canDropClaw is
			// true, later calls do nothing.
			if (!_canDropClaw)
			{
				StartCoroutine(DropClawOnDelay(clawDropDelay));
			}
		}

		private System.Collections.IEnumerator DropClawOnDelay(float delayTime)
		{
			yield return new WaitForSeconds(delayTime);
			
			_canDropClaw = true;
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// Steering mode: manual velocity and tap-to-move targets move the crane, then its x is
			// clamped to ±boundsX.
			if (!_clawDropping)
			{
				if (moveLeft)
				{
					_velocityX -= moveSpeed;
				}
				else if (moveRight)
				{
					_velocityX += moveSpeed;
				}
				
				_velocityX *= 0.9f;
			
				// A tap target takes over from free movement. The stored velocity keeps growing
				// toward the target, and the crane stops as soon as it reaches or passes
				// moveToXPos.
				if (setToMove)
				{
					if (setMoveRight)
					{
						if (_cachedCraneTransform.localPosition.x >= moveToXPos)
						{
							setToMove = false;
							setMoveRight = false;
						}
						else
						{
							_velocityX += moveSpeed;
							_cachedCraneTransform.Translate(_velocityX * Time.deltaTime, 0, 0);
						}
					}
					else if (setMoveLeft)
					{
						if (_cachedCraneTransform.localPosition.x <= moveToXPos)
						{
							setToMove = false;
							setMoveLeft = false;
						}
						else
						{
							_velocityX -= moveSpeed;
							_cachedCraneTransform.Translate(_velocityX * Time.deltaTime, 0, 0);
						}
					}
				}
				else
				{
					_cachedCraneTransform.Translate(_velocityX * Time.deltaTime, 0, 0);
				}
			
				if (_cachedCraneTransform.localPosition.x <= -boundsX)
				{
					_cachedCraneTransform.localPosition = new Vector3(-boundsX, _cachedCraneTransform.localPosition.y, _cachedCraneTransform.localPosition.z);
				}
				else if (_cachedCraneTransform.localPosition.x >= boundsX)
				{
					_cachedCraneTransform.localPosition = new Vector3(boundsX, _cachedCraneTransform.localPosition.y, _cachedCraneTransform.localPosition.z);
				}
			}
			else
			{
				// Called every frame of the drop. The claw only descends once _canDropClaw is set,
				// after the open finishes and clawDropDelay has elapsed.
				OpenClaw();
				
				if (_canDropClaw)
				{
					// clawDropDistY is a local y, not a length. With start y 0, clawDropDistY -3
					// and clawDropSpeed 2, the claw descends for about 1.5 s.
					if (craneClaw.localPosition.y >= clawDropDistY && !_clawDropped)
					{
						craneClaw.Translate(0, -clawDropSpeed * Time.deltaTime, 0);
					}
					else
					{
						// Latching _clawDropped keeps the claw from descending again once it rises
						// back above clawDropDistY.
						_clawDropped = true;
						CloseClaw();
						
						if (_clawDelayCounter <= 0)
						{
							// Called every frame while lifting; _winnerCheck limits it to one
							// roll.
							CheckForWinner();
							
							if (craneClaw.localPosition.y <= _clawStartPosY)
							{
								craneClaw.Translate(0, clawDropSpeed * Time.deltaTime, 0);
							}
							else
							{
								// Once above its start height the claw stays there, and results
								// show only while _gameActive holds.
								if (_gameActive)
								{
									ShowResultsText();
								}
							}
						}
						else
						{
							_clawDelayCounter -= Time.deltaTime;
						}
					}
				}
			}
		}
	}
}
