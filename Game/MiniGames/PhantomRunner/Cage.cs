/*
 * Models a cage the player breaks open by repeated presses. Each press lowers its health, spawns a
 * pooled breaking effect and plays a break animation chosen from the remaining health. Reaching
 * zero opens the cage, gives the player one health and sends a bolt effect tweening from the cage
 * to the player. OnEnable restores health, returns leftover effects to the pool and puts the bolt
 * back in its start pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.PhantomRunner
{
    public class Cage : MonoBehaviour
    {
        public Animation    cageAnimation;
        
        public int startHealth;
        
        [Space(10)]
        public Animator boltAnimator;
        
		public TweenTransform boltMoverTween;
		public GameObject boltFX;
		public GameObject boltPopFX;
		
		public GameObject breakingFXPrefab;
        public float breakingFXDespawnTime = 2.0f;
		
		[Space(10)]
		
        public bool opened = false;

        private PhantomRunGameManager _game;
        private int _health;
		
		/// <summary>
		/// Holds breaking effects waiting to despawn, oldest first; it is created in Start, so
		/// OnEnable checks it for null.
		/// </summary>
		private Queue<GameObject> _activeFXList;
		
        private void OnEnable()
        {
            SetCageHealth(startHealth);

			if (_activeFXList != null)
			{
		        while(_activeFXList.Count > 0)
		        {
		            GameObject FX = _activeFXList.Dequeue();
		            if (FX)
		            {
		                _game.poolManager.Despawn(FX);
		            }
		        }
			}
			
			if (boltAnimator)
			{
				boltAnimator.SetTrigger("Idle");
			}
			if (boltFX)
			{
				boltFX.SetActive(true);
			}
			if (boltPopFX)
			{
				boltPopFX.SetActive(false);
			}
			if (boltMoverTween)
			{
				boltMoverTween.enabled = false;
				// Undoes the tween's movement so a reused cage starts with the bolt at its local
				// origin.
				boltMoverTween.transform.localPosition = Vector3.zero;
				boltMoverTween.transform.localScale = Vector3.one;
				boltMoverTween.transform.rotation = Quaternion.identity;
            }

			opened = false;
        }
		
		private void	Start()
		{
			_game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
			_activeFXList = new Queue<GameObject>();
		}

        public void OnCagePressed()
        {
            if (_health > 0)
            {
                SetCageHealth(_health -1);
                
                DoBreakingFX();
                PhantomRunAudio.PlayCageBreaking();

                // Example with startHealth 3: presses take health to 2, 1 and 0, playing Break_01,
                // then Break_02, then Break_03, at which point the cage opens and the player gains
                // one health.
                if (_health <= 0)
                {
                    _game.player.AddHealth(1);
                }
            }
        }
        
        public void SetCageHealth(int inHealth)
        {
            _health = inHealth;
            
            if (cageAnimation)
            {
                // The cage only opens through this branch, so it never opens when cageAnimation is
                // unassigned.
                if (_health <= 0)
                {
                    cageAnimation.Play("Break_03");
					OnOpened();
                }
                else if (_health == 1)
                {
                    cageAnimation.Play("Break_02");
                }
                else if (_health == 2)
                {
                    cageAnimation.Play("Break_01");
                }
                else
                {
                    cageAnimation.Play();
                }
            }
        }
        
        private void DoBreakingFX()
        {
            if (breakingFXPrefab)
            {
                GameObject breakingFX = _game.poolManager.Spawn(breakingFXPrefab, transform.position, Quaternion.identity);
                
                _activeFXList.Enqueue(breakingFX);
                
                // Every effect gets the same delay, so each EndBreakingFX call despawns the effect
                // that was spawned first.
                Invoke ("EndBreakingFX", breakingFXDespawnTime);
            }
        }
        
        private void EndBreakingFX()
        {
            GameObject breakingFX = _activeFXList.Dequeue();
            if (breakingFX)
            {
                _game.poolManager.Despawn(breakingFX);
            }
        }
        
		private void	OnOpened()
		{
			opened = true;

			if (boltAnimator)
			{
				boltAnimator.SetTrigger("Grow");               
			}
			if (boltMoverTween)
			{
                // The bolt tweens from its parent's transform to the player's transform; resetting
                // before playing restarts it from the parent.
                boltMoverTween.from = boltMoverTween.transform.parent;
                boltMoverTween.to = _game.player.transform;
				boltMoverTween.enabled = true;
				boltMoverTween.ResetToBeginning();
				boltMoverTween.PlayForward();
			}

			PhantomRunAudio.PlayLightningBoost();
		}
		
		public void	OnBoltTrackingFinished()
		{
			if (boltFX)
			{
				boltFX.SetActive(false);
			}
			if (boltPopFX)
			{
				boltPopFX.SetActive(true);
			}
		}
    }
}
