using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.TouchPool
{
	public class TouchPoolGame : MiniGameBase<TouchPoolGame, TouchPoolData>
	{
        public CreatureManager creatureManager;
		public TouchPoolUI uiManager;
		public TouchPoolInput inputManager;

		public Camera gameCamera;

        [Space(8)]
        public Transform gemContainer;
        public GameObject gemCollectedPrefab;
        public GameObject[] gemPrefabs;
		
        [Space(8)]
        [SerializeField]
        [EnumList(typeof(CreatureType), 0.35f)]
		private int[] creatureCounts;
		[SerializeField]
        [EnumList(typeof(CreatureType), 0.35f)]
		private int[] creatureCaptures;		// bitmask indicating which creature for each type has been logged
		[SerializeField]
        [EnumList(typeof(CreatureType), 0.35f)]
		private bool[] creatureRewardRedeemed;	// which creature types have had their rewards redeemed
		
		private int _gemsEarned;
		private int _gemsAwarded;
		
		public int GemsEarned { get { return _gemsEarned; }}
		
		public bool AllCreaturesCaptured
		{
			get
			{
				// check each array value, if every one is full, all creatures have been captured
				bool fullyCaptured = true;
				// 0x1F covers bits 0 to 4, so a type counts as complete when creature IDs 0 to 4
				// are all logged.
				int fullMask = 0x1F;

				// Stops one short of the array length, so the last array entry is never checked.
				for(int i = 0; i < creatureCaptures.Length - 1; ++i)
				{
					fullyCaptured = fullyCaptured && ((creatureCaptures[i] & (fullMask)) == fullMask);
				}

				return fullyCaptured;
			}
		}
		
		public bool RewardWaiting
		{
			get
			{
				// check each array value, if one is full, but not redeemed the player has a reward waiting
				bool rewardWaiting = false;
				int fullMask = 0x1F;
				
				// Same mask and range as AllCreaturesCaptured, so one complete, unredeemed type is
				// enough to light the reward.
				for (int i = 0; i < creatureCaptures.Length - 1; ++i)
				{
					if ((creatureCaptures[i] & (fullMask)) == fullMask && !GetCreatureRewardRedeemed((CreatureType)i))
					{
						rewardWaiting = true;
					}
				}

				return rewardWaiting;
			}
		}

		public override void MStart()
		{
			base.MStart();

			if(uiManager)
			{
				uiManager.HideHud();
			}
		}
		
		protected override void StartGame()
		{
			base.StartGame();
			
			_gemsEarned = 0;
			_gemsAwarded = 0;

			// init user variables
			InitCreatureUserVars();

			if(uiManager)
			{
				uiManager.funfactUI.Initialize();

				uiManager.UpdateGemsEarned(_gemsEarned);
				uiManager.UpdateRewardIndicator();

				uiManager.ShowHowToPlay();
			}

            if (creatureManager)
            {
				creatureManager.StartCreatures();
            }

			if(inputManager)
			{
				inputManager.DoPerformanceCheck = true;
			}
		}
		
		public override void OnGamePaused()
		{
			base.OnGamePaused();

			if(inputManager)
			{
				inputManager.CancelAllTouches();
			}
		}
		
		public void OnCreatureCaptured(TouchInfo inTouch)
		{
			Creature curCreature = inTouch.hoverCreature;
			if(curCreature == null)
			{
				return;
			}

			CreatureType creatureType = curCreature.creatureType;

			if(creatureManager)
			{
				creatureManager.OnCreatureCaptured(curCreature);
			}

			curCreature.Captured();

			// spawn gems as a reward for capturing a creature

			bool isGoldenRay = (creatureType == CreatureType.Ray && curCreature.creatureID == 5);

			// "Golden Ray" gets special reward
			int gemsForCreature = UnityEngine.Random.Range(data.minGemsPerCreature, data.maxGemsPerCreature + 1);
			if(isGoldenRay)
			{
				gemsForCreature = data.goldenRayGemCount;
			}

			SpawnGems(inTouch.worldPos, gemsForCreature);

			TouchPoolAudio.PlayGemBurst(inTouch.worldPos);
			TouchPoolAudio.PlayLoggedStinger();
			
			// track the fact that this type was captured
			IncrementCreatureCount(creatureType);

			// if this creature had not been captured before, show the fact popup
			bool isNewCreature = !GetCreatureCaptured(creatureType, curCreature.creatureID);
			SetCreatureCaptured(creatureType, curCreature.creatureID);

			if(uiManager)
			{
				uiManager.ShowCreaturePointBurst(creatureType, GetCreatureCount(creatureType), inTouch.screenPos);
				uiManager.UpdateRewardIndicator();
			}

			// special "Golden Ray" case to restart the spawn timout and get a random prize
			if(isGoldenRay)
			{
				if (isNewCreature)
				{
					GiveRandomPrize(0); // give a special colored prize for the gold ray
				}

				// Unlike the other calls, creatureManager is not null-checked here.
				creatureManager.OnGoldenRayCaptured(data.goldenRaySpawnTimeout);
			}
			else if (isNewCreature)
			{
				StartCoroutine(ShowFactDelayed(creatureType, curCreature.creatureID));
			}
			
			// Send Achievement Message for captures
			int beastsCaptured = 0;
			foreach (int value in creatureCaptures)
			{
				// Clears the lowest set bit each pass, so the loop runs once per captured
				// creature; for example 0b10110 gives 3.
				for (int count = value; count != 0; count &= count - 1)
				{
					beastsCaptured++;
				}
			}
			SendAchievementUpdate(beastsCaptured, false);
		}
		
		public void OnGemCollected(FloatingGem inGem)
		{
			TouchPoolAudio.PlayGemCollected();
			
			if(gemCollectedPrefab)
			{
				GameObject effect = (GameObject)GameObject.Instantiate(gemCollectedPrefab);
				effect.transform.parent = gemContainer;

				// place the effect along the line from the camera to the gem
				Ray testRay = new Ray(gameCamera.transform.position, (inGem.transform.position - gameCamera.transform.position));
				// Puts the effect 9 units from the camera along the line toward the gem, whatever
				// the gem's depth.
				effect.transform.position = testRay.GetPoint(9.0f);
			}

            _gemsEarned += 1;

			// throttle gem awarding into batches of 100
			if(_gemsEarned - _gemsAwarded >= 100)
			{
				AwardEarnedGems();
			}

			if(uiManager)
			{
				uiManager.UpdateGemsEarned(_gemsEarned);
			}
		}

		public void AwardEarnedGems()
		{
			// Only the part not yet awarded is given, so repeated calls never grant the same gems
			// twice.
			int diff = _gemsEarned - _gemsAwarded;
			if(diff > 0)
			{
				GiveGems(diff);
				_gemsAwarded += diff;
			}
		}
		
		public Vector3 GetSpawnLocation()
		{
			Vector3 pos = Vector3.zero;
			if(creatureManager)
			{
				pos = creatureManager.GetRandomSpawnLocation();
			}
			return pos;
		}
		
		private void SpawnGems(Vector3 inPos, int inGemCount)
		{
			// A random starting prefab, then cycling through the list, mixes the gem types in each
			// burst.
			int startIndex = UnityEngine.Random.Range(0, gemPrefabs.Length);
			// Every burst starts at a fixed height of 1, whatever the touch point's height.
			inPos.y = 1.0f;
			
			for(int i = 0; i < inGemCount; ++i)
			{
				GameObject curGem = (GameObject)GameObject.Instantiate(gemPrefabs[(startIndex + i) % gemPrefabs.Length]);
				if(curGem)
				{
					curGem.transform.parent = gemContainer;
					curGem.transform.position = inPos;
					curGem.transform.forward = Vector3.up; // start the gems perpendicular to the water
					
					Rigidbody curGemRB = curGem.GetComponent<Rigidbody>();
					
					Vector3 forceDir = UnityEngine.Random.insideUnitSphere;
					// Halving the sideways part keeps the burst mostly upward.
					forceDir.x *= 0.5f;
					forceDir.z *= 0.5f;
					forceDir.y = UnityEngine.Random.Range(0.75f, 1.5f); // Make sure gem jumps some
					forceDir *= UnityEngine.Random.Range(3.0f, 4.5f); // Alter force magnitude
					curGemRB.AddForce(forceDir, ForceMode.Impulse);
					
					if (UnityEngine.Random.value > 0.25f)
					{
						// Not always apply a rotation
						curGemRB.AddTorque(UnityEngine.Random.onUnitSphere);
					}
				}
				
				// stack the gems a little so the force push doesn't push them into the gem spawned after them
				inPos.y += 0.05f;
			}
		}

		public int GetCreatureCount(CreatureType inCreatureType)
		{
			int type = EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType);
			return creatureCounts[type];
		}
		
		public void IncrementCreatureCount(CreatureType inCreatureType)
		{
			int type = EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType);
			creatureCounts[type]++;

			// Record creature count
			MiniGameUserData.TouchPool.IncrementCreatureCount(inCreatureType);
		}
		
		// initializes all creature vars
		private void InitCreatureUserVars()
		{
			// Reloads counts, capture masks and redeemed flags from saved user data each time a
			// game starts.
			for(int i = 0; i < creatureCounts.Length; ++i)
			{
				CreatureType curType = EnumListAttribute.EnumIndexToValue<CreatureType>(i, CreatureType.Count);
				creatureCounts[i] = MiniGameUserData.TouchPool.GetCreatureCount(curType);
				creatureCaptures[i] = MiniGameUserData.TouchPool.GetCreatureCapturesValue(curType);
				creatureRewardRedeemed[i] = MiniGameUserData.TouchPool.GetCreatureRewardRedeemed(curType);
			}
		}
		
		// get whether or not a particular creature has been captured
		public bool GetCreatureCaptured(CreatureType inCreatureType, int inCreatureID)
		{
			int type = EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType);
			// Shifting by the creature ID reads that creature's bit; IDs must stay between 0 and
			// 30 for an int mask.
			return (((creatureCaptures[type] >> inCreatureID) & 1) != 0);
		}
		
		// get the value in the array which indicates all the creatures captured
		public int GetAllCreaturesCapturedForType(CreatureType inCreatureType)
		{
			int type = EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType);
			return creatureCaptures[type];
		}
		
		// set a particular creature captured
		public void SetCreatureCaptured(CreatureType inCreatureType, int inCreatureID)
		{
			int type = EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType);
			// Sets the bit in memory and in saved user data, so the two stay in step.
			creatureCaptures[type] |= (1 << inCreatureID);
			
			// record capture in the user data
			MiniGameUserData.TouchPool.SetCreatureCaptured(inCreatureType, inCreatureID);
		}
		
		// returns whether or not the reward from capturing all thie creature type has been redeemed
		public bool GetCreatureRewardRedeemed(CreatureType inCreatureType)
		{
			int type = EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType);
			return creatureRewardRedeemed[type];
		}
		
		// mark the reward for a creature type as redeemed
		public void SetCreatureRewardRedeemed(CreatureType inCreatureType)
		{
			int type = EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType);
			creatureRewardRedeemed[type] = true;

			MiniGameUserData.TouchPool.SetCreatureRewardRedeemed(inCreatureType);
			
			if(uiManager)
			{
				uiManager.UpdateRewardIndicator();
			}
		}
		
		// utility
		
		private IEnumerator ShowFactDelayed(CreatureType inCreatureType, int inCreatureID)
		{
			// let the gems spawn for a second
			yield return new WaitForSeconds(1.0f);

			// wait until fact can be shown
			yield return new WaitWhile(() => IsPaused());

			// pop up a fact about the captured creature
			if(uiManager)
			{
				uiManager.ShowFactPopup(inCreatureType, inCreatureID);
			}
		}
	}
}
