/*
 * Runs one round of the darts minigame: a play confirmation, a how-to-play screen on the first
 * play, then gameplay. During gameplay, letters and ammo balloons spawn on random timers until the
 * weapon is empty and no dart is in flight. Other objects report spawns, pickups, hits and phantom
 * attacks through the Report methods, which update counters and letter lists and raise the On
 * events that listeners react to. Stopping saves a higher high score and pays the round's tickets
 * through GiveGems. Retry runs stop, reset, initialize and start in that order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
	public class CarnivalDartsGameManager : MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>
	{
		#region Fields

		#region Inspector Variables
		[SerializeField] private CarnivalDartsUIManager _uiManager = null;
		[SerializeField] private CarnivalDartsWeapon _weapon = null;
		[SerializeField] private GameObjectPoolManager _objectPool = null;
		[SerializeField] private List<CarnivalDartsTargetGroup> _targetGroups = new List<CarnivalDartsTargetGroup>();
		[SerializeField] private CarnivalDartsLetterSign _letterSign = null;
		#endregion

		public System.Action OnGameplayStarted = null;
		public System.Action OnGameplayEnded = null;
		public System.Action OnGameplayReset = null;
		public System.Action<char> OnLetterCollected = null;
		public System.Action<int> OnAmmoCollected = null;
		public System.Action OnPhantomReachedPlayer = null;
		public System.Action<int, bool> OnPointsEarned = null;
		public float maxDartTravelDistance = 50.0f;

		private float _nextLetterTime = 0.0f;
		private float _nextAmmoTime = 0.0f;
		private int _attackingPhantomCount = 0;
		/// <summary>
		/// A letter moves from available to active when it spawns, then to collected when hit, or
		/// back to available if it despawns uncollected; InitializeGame rebuilds all three lists.
		/// </summary>
		private List<char> _availableLetters = new List<char>() { 'P', 'H', 'A', 'N', 'T', 'O', 'M' };
		private List<char> _activeLetters = new List<char>();
		private List<char> _collectedLetters = new List<char>();
		private int _activeProjectileCount = 0;
		private int _remainingAmmoBalloons;
		private int _score = 0;
		private int _highScore = 0;
		private int _ticketsEarnedAcrossPlays;
		private bool _gameplayStarted = false;
		private bool _firstPlay = true;
		private Coroutine _waitAndStopGameCoroutine = null;
		#endregion

		#region Properties
		public GameObjectPoolManager ObjectPool => _objectPool;
		public bool CanSpawnLetter => _nextLetterTime <= 0.0f;
		/// <summary>
		/// Ammo balloons appear only while the balloon budget is above zero, the ammo timer has run
		/// out, and at least one letter is still uncollected, either waiting or on screen.
		/// </summary>
		public bool CanSpawnAmmo => _remainingAmmoBalloons > 0 && _nextAmmoTime <= 0.0f && (_availableLetters.Count > 0 || _activeLetters.Count > 0);
		/// <summary>
		/// At most two phantoms attack at once, and only while gameplay runs.
		/// </summary>
		public bool PhantomCanAttack => _attackingPhantomCount < 2 && _gameplayStarted;
		public int Score => _score;
		public int TicketsEarnedAcrossPlays => _ticketsEarnedAcrossPlays;
		#endregion

		#region Public Methods

		#region MiniGameBase Implementation
		public override void MStart()
		{
			base.MStart();

			_highScore = MiniGameUserData.CarnivalDarts.GetHighScore();
			_firstPlay = true;
			InitializeGame();

			_uiManager.ShowPlayConfirmation();
		}

		public override void MUpdate()
		{
			base.MUpdate();

			if (_gameplayStarted)
			{
				// Timers count down only during gameplay; CanSpawnLetter and CanSpawnAmmo treat
				// zero or below as ready.
				if (_nextLetterTime > 0.0f)
				{
					_nextLetterTime -= Time.deltaTime;
				}

				if (_nextAmmoTime > 0.0f)
				{
					_nextAmmoTime -= Time.deltaTime;
				}

				// Ends the round once no dart is in flight and the weapon has no shots left or
				// loading; the null check keeps a second stop coroutine from starting during the
				// half-second wait.
				if (_waitAndStopGameCoroutine == null && _activeProjectileCount <= 0 && _weapon.CurrentAmmo <= 0 && !_weapon.IsLoadedOrLoading)
				{
					_waitAndStopGameCoroutine = GCR.instance.StartCoroutine(WaitAndStopGame());
				}
			}
		}

		protected override void HandleMinigamePaymentMessage(bool inSuccess)
		{
			base.HandleMinigamePaymentMessage(inSuccess);

			if (inSuccess)
			{
				ReportPlayConfirmationSuccess();
			}
			else
			{
				_uiManager.ShowNotEnoughGems();
			}
		}
		#endregion

		#region Game Hooks
		#region UI Hooks
		public int GetTicketsFromScore(int inScore)
		{
			// The cast truncates toward zero: with pointsPerTicket 500, a score of 1999 gives
			// 3.998, so 3 tickets.
			return (int)(inScore * (1.0f / data.pointsPerTicket));
		}

		public void ReportPlayConfirmationSuccess()
		{
			// The first confirmation shows how-to-play, and closing that starts gameplay; every
			// later confirmation goes straight to Retry.
			if (_firstPlay)
			{
				_firstPlay = false;
				_uiManager.ShowHowToPlay();
			}
			else
			{
				Retry();
			}
		}

		public void ReportHowToPlayClosed()
		{
			StartGameplay();
		}
		#endregion

		#region Projectile Hooks
		public void ReportProjectileFired()
		{
			_activeProjectileCount++;
		}

		public void ReportProjectileDestroyed()
		{
			_activeProjectileCount--;
		}
		#endregion

		#region Collectable Hooks
		public void ReportLetterSpawned(char inLetter)
		{
			_availableLetters.Remove(inLetter);
			_activeLetters.Add(inLetter);
			// Restarts the letter timer so the next letter waits a fresh random interval.
			_nextLetterTime = CalculateNextLetterTime();
		}

		public void ReportLetterCollected(char inLetter)
		{
			OnLetterCollected?.Invoke(inLetter);
			_collectedLetters.Add(inLetter);
			_activeLetters.Remove(inLetter);
		}

		public void ReportLetterDespawned(char inLetter)
		{
			// Only an on-screen, uncollected letter returns to the available list, so a repeated
			// or late despawn report changes nothing.
			if (_activeLetters.Contains(inLetter) && !_collectedLetters.Contains(inLetter))
			{
				_activeLetters.Remove(inLetter);
				_availableLetters.Add(inLetter);
			}
		}

		public void ReportAmmoSpawned()
		{
			// Spending a balloon from the budget here is undone by ReportAmmoDespawned when that
			// balloon reports despawning.
			_remainingAmmoBalloons--;
			_nextAmmoTime = CalculateNextAmmoTime();
		}

		[MGConsoleCommand("collectammo")]
		public void ReportAmmoCollected()
		{
			OnAmmoCollected?.Invoke(data.balloonAmmoAmount);
		}

		public void ReportAmmoExpended()
		{
		}

		public void ReportAmmoDespawned()
		{
			_remainingAmmoBalloons++;
		}
		#endregion

		#region Phantom Hooks
		public void ReportPhantomAttacking()
		{
			_attackingPhantomCount++;
		}

		public void ReportPhantomReachedPlayer()
		{
			OnPhantomReachedPlayer?.Invoke();
		}

		public void ReportAttackingPhantomDespawned()
		{
			_attackingPhantomCount--;
		}
		#endregion

		#region Misc. Hooks
		public void ReportPointsEarned(int inNumPoints)
		{
			_score += inNumPoints;
			// The high score follows the live score, so the event's flag is true whenever this
			// round matches or beats it: with a best of 3000, reaching 3000 reports true.
			_highScore = Mathf.Max(_highScore, _score);
			OnPointsEarned?.Invoke(_score, _highScore == _score);
		}

		public void ReportResultsClosed()
		{
			_uiManager.ShowPlayConfirmation();
		}
		#endregion
		#endregion

		#region Helpers
		public char GetAvailableLetter()
		{
			// Returns the character '0' when every letter is active or collected.
			return _availableLetters.Count > 0 ? _availableLetters[0] : '0';
		}

		public int GetLetterPointValue()
		{
			// Each collected letter raises the next one's value: 1000 with none collected, 3000
			// after two.
			return 1000 * (_collectedLetters.Count + 1);
		}
		#endregion

		#region Console Commands
		[MGConsoleCommand("Init")]
		private void InitializeGame()
		{
			// Rebuilds per-round state; the score is not cleared here but in ResetGame.
			_remainingAmmoBalloons = data.ammoBalloonCount;
			_availableLetters = new List<char>() { 'P', 'H', 'A', 'N', 'T', 'O', 'M' };
			_activeLetters = new List<char>();
			_collectedLetters = new List<char>();
			_nextLetterTime = CalculateNextLetterTime();
			_nextAmmoTime = CalculateNextAmmoTime();
			_attackingPhantomCount = 0;

			foreach (CarnivalDartsTargetGroup group in _targetGroups)
			{
				group.Initialize();
			}

			_weapon.Initialize();
			_uiManager.InitializeAmmoPanel(_weapon);
			_uiManager.InitializeScorePanel(_highScore);
			_letterSign.Initialize();

			MiniGameAudioBase.PlayMusic();
		}

		[MGConsoleCommand("Start")]
		private void StartGameplay()
		{
			_gameplayStarted = true;

			OnGameplayStarted?.Invoke();
		}

		[MGConsoleCommand("Stop")]
		private void StopGameplay()
		{
			_gameplayStarted = false;

			ProcessScore();

			OnGameplayEnded?.Invoke();
		}

		[MGConsoleCommand("Reset")]
		private void ResetGame()
		{
			OnGameplayReset?.Invoke();

			// The reset event fires while the old score is still set, then the round's tickets are
			// added to the running total before the score is zeroed.
			_ticketsEarnedAcrossPlays += GetTicketsFromScore(_score);
			_score = 0;
		}

		[MGConsoleCommand("Retry")]
		public void Retry()
		{
			// Stopping only a running round keeps an already-stopped round from being scored and
			// paid twice.
			if (_gameplayStarted)
			{
				StopGameplay();
			}

			ResetGame();
			InitializeGame();
			StartGameplay();
		}

		[MGConsoleCommand("collectletter")]
		private void TestCollectletter(char inLetter)
		{
			OnLetterCollected?.Invoke(inLetter);
			_collectedLetters.Add(inLetter);
			_activeLetters.Remove(inLetter);
			_availableLetters.Remove(inLetter);
		}

		[MGConsoleCommand("collectAllLetters")]
		private void TestCollectAllLetters()
		{
			TestCollectletter('P');
			TestCollectletter('H');
			TestCollectletter('A');
			TestCollectletter('N');
			TestCollectletter('T');
			TestCollectletter('O');
			TestCollectletter('M');
		}
		#endregion

		#region Private Methods
		private float CalculateNextLetterTime()
		{
			return Random.Range(data.minLetterSpawnTime, data.maxLetterSpawnTime);
		}

		private float CalculateNextAmmoTime()
		{
			return Random.Range(data.minAmmoSpawnTime, data.maxAmmoSpawnTime);
		}

		private IEnumerator<WaitForSeconds> WaitAndStopGame()
		{
			// After the wait the handle is cleared so MUpdate can schedule a stop again in a later
			// round.
			yield return new WaitForSeconds(0.5f);

			StopGameplay();
			_waitAndStopGameCoroutine = null;
		}

		private void ProcessScore()
		{
			// Compares against the saved best rather than the cached _highScore, so the save
			// happens only when this session beats it.
			int high = MiniGameUserData.CarnivalDarts.GetHighScore();

			if (_highScore > high)
			{
				MiniGameUserData.CarnivalDarts.SetHighScore(_highScore);
			}

			int gems = GetTicketsFromScore(_score);

			GiveGems(gems);
		}
		#endregion
	}
	#endregion
}
