/*
 * Animates the launcher that the player rides before launch and turns its motion into launch
 * power. After AttachPlayer parents the player to the bucket and StartLauncher enables it, MUpdate
 * moves the launch point between randomly re-chosen bounds. It spins the bucket, ropes and gears
 * faster the lower the point's local y, and records the bucket angle as the launch angle. Launch
 * converts the current spin speed into power, releases the player, and stops the animation 1.5 s
 * later. ResetLauncher restores the starting pose for a new round.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.LongShot
{
	public class LongShotLauncher : MiniGameObject 
	{
		private LongShotGameManager gameManager;

		public Transform launchPoint;
		public Transform attachPoint;
		private float xPosMax;

		private bool startLauncher;
		public LongShotHelperArmadillo helper;

		public Transform bucketAttachPoint;
		public Transform bucketRopes;
		public Transform pullHandle;
		public Transform pullRope;
		public Transform topGear;
		public Transform bottomGear;
		public float minPosX;
		public float maxPosX;
		public float rotateXSpeed;
		public float baseRotateSpeed;
		public float maxRotateXSpeed;
		public float reelSpeed;
		public float launchBasePower;
		public float launchPowerMax;
		public float launchAngle;
		private bool reelOutward;

		private float startRotation;

		private float delayTimer;
		private bool delayTimerSet;

		public float ropeScaleMax;

		private Vector3 bucketStartPos;
		private Vector3 bucketRopeScale;
		private Vector3 pullHandleStart;

		public bool swingSFXPlayed = false;

		public override void MStart()
		{
			base.MStart();

			gameManager = MiniGameBase<LongShotGameManager, LongShotData>.instance;
			gameManager.launcher = this;

			baseRotateSpeed = gameManager.launcherBaseRotateSpeed;
			maxRotateXSpeed = gameManager.launcherMaxRotateSpeed;
			reelSpeed = gameManager.launcherReelSpeed;

			launchBasePower = gameManager.launcherLaunchPowerBase;
			launchPowerMax = gameManager.launcherLaunchPowerMax;

			// Both bounds come from the launch point's starting local y: the upper bound starts
			// there and the lower bound at half of it.
			xPosMax = launchPoint.localPosition.y;
			maxPosX = xPosMax;
			minPosX = xPosMax / 2f;

			ropeScaleMax = bucketRopes.localScale.y;
			bucketStartPos = launchPoint.localPosition;
			pullHandleStart = pullHandle.position;

			ResetLauncher();
		}

		public void ResetLauncher()
		{
			startLauncher = false;
			reelOutward = false;
			delayTimerSet = false;
			swingSFXPlayed = false;

			launchPoint.localPosition = bucketStartPos;
			bucketAttachPoint.eulerAngles = new Vector3(0f, 0f, startRotation);
			bucketRopes.eulerAngles = new Vector3(0f, 0f, startRotation);
			pullRope.localScale = Vector3.one;
			bucketRopes.localScale = Vector3.one;
			pullHandle.position = pullHandleStart;
			helper.SetIdle();
		}

		public void AttachPlayer()
		{
			gameManager.playerTrans.position = attachPoint.position;
			gameManager.playerTrans.parent = attachPoint;
		}

		public void StartLauncher()
		{
			startLauncher = true;
			LongShotAudio.PlayGearsLoop();
		}

		public void Launch()
		{
			// Power scales with spin. With a max power of 10, a base of 5, and spin at half of
			// maxRotateXSpeed, the launch power is 10.
			float rotateRatio = rotateXSpeed/maxRotateXSpeed;
			float launchPower = launchPowerMax * rotateRatio + launchBasePower;
			// Reparents the player to the game root so it leaves the spinning bucket before the
			// launch impulse.
			gameManager.playerTrans.parent = gameManager.gameParent;
			gameManager.player.LaunchWithAngle(launchAngle, launchPower);
			LongShotAudio.StopGearsLoop();
			LongShotAudio.PlayLaunch();

			StartCoroutine(StopLauncher());
		}

		private IEnumerator StopLauncher()
		{
			yield return new WaitForSeconds(1.5f);
			startLauncher = false;
			helper.SetIdle();
		}

		/// <summary>
		/// The first call at a bound starts a random 0.15 to 0.3 s pause, and later calls count it
		/// down. Once the pause runs out, the bound just reached is re-rolled for its next visit
		/// and the direction reverses. With xPosMax 4, the lower bound becomes 2.4 to 3 and the
		/// upper bound 3.6 to 4.
		/// </summary>
		private void PickNewDestination()
		{
			if (!delayTimerSet)
			{
				delayTimerSet = true;
				delayTimer = Random.Range(0.15f, 0.3f);
			}
			
			if (delayTimer <= 0f)
			{
				delayTimerSet = false;

				if (reelOutward)
				{
					minPosX = Random.Range(xPosMax * 0.6f, xPosMax * 0.75f);
					reelOutward = false;
				}
				else
				{
					maxPosX = Random.Range(xPosMax * 0.9f, xPosMax);
					reelOutward = true;
				}
			}
			else
			{
				delayTimer -= Time.deltaTime;
			}
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// Runs only between StartLauncher and the first press. Once the round starts, the
			// launcher holds still until StopLauncher idles the helper.
			if (startLauncher && !gameManager.gameStart)
			{
				float launcherPosY = launchPoint.localPosition.y;

				// Example: a local y of 3 with maxPosX 4 adds 0.25 of maxRotateXSpeed to the base
				// spin.
				float launcherNormilized = 1f - (launcherPosY / maxPosX);
				if (launcherNormilized < 0f)
				{
					launcherNormilized = 0f; // prevent it from ever being negative
				}
				rotateXSpeed = launcherNormilized * maxRotateXSpeed;


				float launcherRotate = rotateXSpeed + baseRotateSpeed;
				bucketAttachPoint.Rotate(0f, 0f, -launcherRotate * Time.deltaTime);
				bucketRopes.Rotate(0f, 0f, -launcherRotate * Time.deltaTime);
				topGear.Rotate(0f, 0f, -launcherRotate * 0.5f * Time.deltaTime);
				bottomGear.Rotate(0f, 0f, launcherRotate * 0.5f * Time.deltaTime);

				// eulerAngles.z lies in 0 to 360, and the swing sound window below relies on that
				// range.
				launchAngle = bucketRopes.eulerAngles.z;

				// Rope length follows the launch point as a fraction of the upper bound.
				float ropesNormalized = launchPoint.localPosition.y / maxPosX;
				bucketRopes.localScale = new Vector3(bucketRopes.localScale.x, ropesNormalized, bucketRopes.localScale.x);

				float ropeScale = -(pullHandleStart.x + pullHandle.localPosition.x - 0.2f);
				pullRope.localScale = new Vector3(ropeScale, pullRope.localScale.y, pullRope.localScale.z);

				//play swing SFX when the bottle bucket reaches top point in the rotation
				if (launchAngle<359 && launchAngle>330 && swingSFXPlayed == false)
				{
					swingSFXPlayed = true;
					LongShotAudio.PlaySwingShorter();
				}else if (launchAngle>0 && launchAngle<45 && swingSFXPlayed == true)
				{
					// The flag plays the swing sound once per turn and is rearmed only after the
					// angle passes into 0 to 45.
					swingSFXPlayed = false;
				}

				// The point moves only while it is short of the current bound. Otherwise
				// PickNewDestination counts down and then flips direction.
				if (!reelOutward)
				{
					if (launcherPosY < maxPosX)
					{
						launchPoint.localPosition = new Vector3(0f, launchPoint.localPosition.y + (reelSpeed * Time.deltaTime), 0f);
						// The pull handle moves opposite to the launch point by the same amount.
						pullHandle.localPosition = new Vector3(pullHandle.localPosition.x - (reelSpeed * Time.deltaTime), pullHandle.localPosition.y, pullHandle.localPosition.z);
						helper.SetReelForward();
					}
					else
					{
						PickNewDestination();
					}
				}
				else
				{
					if (launcherPosY > minPosX)
					{
						launchPoint.localPosition = new Vector3(0f, launchPoint.localPosition.y - (reelSpeed * Time.deltaTime), 0f);
						pullHandle.localPosition = new Vector3(pullHandle.localPosition.x + (reelSpeed * Time.deltaTime), pullHandle.localPosition.y, pullHandle.localPosition.z);
						helper.SetReelBackward();
					}
					else
					{
						PickNewDestination();
					}
				}
			}
		}
	}

	/// <summary>
	/// Spawn settings for one object kind. Ground sets look it up by name and pass its speeds to
	/// the spawned LongShotObject.
	/// </summary>
	[System.Serializable]
	public class LongShotObjectType
	{
		public string name;
		public GameObject gameObj;
		public Vector2 speedMin;
		public Vector2 speedMod;
		public Vector2 obstacleDecel;
	}
}
