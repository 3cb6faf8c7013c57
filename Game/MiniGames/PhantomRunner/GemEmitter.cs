/*
 * Emits a set number of gems one at a time after a delay, each flying to the HUD gem icon. Start
 * leaves it idle unless emitOnStart is set. StartEmitter arms a run that Update plays out, showing
 * one flashup with the total count when the delay ends.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
	//emitter, can be controlled from outside
	public class GemEmitter : MonoBehaviour
	{
		[Header("Emitter Values")]
		public GameObject gemPrefab;
		public int emitCount;
		public float emitTime;
		public float startDelay;
		public bool emitOnStart;
		
		[Header("Gem Values")]
		public float gemAnimTime;
		public AnimationCurve gemAnimCurve;
		
		[Space(10)]
		
		public bool showGemFlashup = true;
		public int overrideFontSize = -1;

		float _emitTimer;
		float _delayTimer;
		int _gemsEmitted;
		
		PhantomRunGameManager _game;
		GameObjectPoolManager _poolManager;
		
		Transform     _uiGemCount;
		bool        _doGemFlashup = false;
		
		private void OnEnable()
		{
			_doGemFlashup = showGemFlashup;
		}
		
		private void Start()
		{
			_game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
			_poolManager = _game.poolManager;
			
			_uiGemCount = _game.uiManager.hudGemIcon.transform;
            
			// Counting the run as already finished keeps Update from emitting before StartEmitter
			// is called.
			_gemsEmitted = emitCount;
			if (emitOnStart)
			{
				StartEmitter();
			}
		}
		
		private void Update()
		{
			if (_gemsEmitted < emitCount)
			{
				if (_delayTimer > 0.0f)
				{
					_delayTimer -= Time.deltaTime;
				}
				else
				{
					if (_doGemFlashup)
					{
						_game.uiManager.ShowGemFlashup(emitCount, transform.position, overrideFontSize);
						_doGemFlashup = false;
					}

					_emitTimer += Time.deltaTime;
					if (_emitTimer >= emitTime)
					{
						// Subtracting keeps any remainder toward the next gem, but at most one gem
						// leaves per frame.
						_emitTimer -= emitTime;
					
						EmitGem();
						_gemsEmitted++;
					}
				}
			}
		}
		
		void EmitGem()
		{
			//spawn a gem from the pool, at my position
			GameObject gemObj = _poolManager.Spawn("Gem", transform.position, Quaternion.identity);
			if (gemObj)
			{
				Gem gem = gemObj.GetComponent<Gem>();
				if (gem)
				{
					gem.AnimateToUI(_uiGemCount, gemAnimTime, gemAnimCurve);
				}
			}
		}
		
		public void StartEmitter(int inCount, float inRate, float inDelay, bool inShowFlashup)
		{
			emitCount = inCount;
			emitTime = inRate;
			startDelay = inDelay;	
			// The flashup flag set here is reset from showGemFlashup on the next enable.
			_doGemFlashup = inShowFlashup;

			StartEmitter();
		}
		
		public void StartEmitter()
		{
			// Starting the timer full makes the first gem leave on the first frame after the
			// delay.
			_emitTimer = emitTime;
			_delayTimer = startDelay;
			_gemsEmitted = 0;
		}
	}
}
