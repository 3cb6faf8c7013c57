/*
 * Animates one phantom in its hole through a raise, wait, drop and lower cycle, or a raise, hit
 * and lower cycle when struck. activate chooses the visual and stay time by type and starts Raise;
 * Update counts the stay time down and starts Drop, which leads to Lower, while Hit cuts in during
 * the stay time. _hitPlaying makes the Raise and Lower loops stop early. Lower ends the cycle by
 * clearing canBeHit and deactivating the object. Coroutine progress stands still while the game
 * manager's state is gamePaused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.WhackAPhantom
{
    public class WhackAPhantom_Mole : MonoBehaviour
    {
        #region public variables
        public enum EPhantomType
        {
            Black,
            Red,
            Yellow,
            NONE
        }

        public bool canBeHit {get; set;}
        public WhackAPhantom_Hole hole { get; set;}
        public Transform mTrans {get; set;}

        public float raiseTime = 0.2f;
        public float lowerTime = 0.2f;
        public float showHitTime = 0.5f;
        public float showDropTime = 0.2f;
        public Vector3 raisedPosition = new Vector3(0, -1f, 0);
        public Vector3 loweredPosition = new Vector3(0, -4f, 0);

        public GameObject badPhantom;
        public GameObject goldenPhantom;
        public GameObject standardPhantom;
        public Animator badAnimator;
        public Animator goldenAnimator;
        public Animator standardAnimator;
        public EPhantomType phantomType { get; set;}

        #endregion
        #region private variables
        bool _hitPlaying;
        float _activeTimer;
        float _frameTime;

        GameObject _currentPhantom;
        Animator _currentAnimator;

        WhackAPhantom_GameManager _game;
        #endregion
        
        public void init()
        {
            mTrans = this.transform;
            badPhantom.SetActive(false);
            goldenPhantom.SetActive(false);
            standardPhantom.SetActive(false);
            _game = WhackAPhantom_GameManager.instance;
        }

        /// <summary>
        /// The stay time is the full visible time minus the drop animation: with showDropTime 0.2,
        /// Black and Red stay 1.3 s and Yellow 0.55 s before Drop starts.
        /// </summary>
        public void activate(EPhantomType inType)
        {
            phantomType = inType;
            this.gameObject.SetActive(true);
            canBeHit = true;
            _hitPlaying = false;
            if(phantomType == EPhantomType.Black)
            {
                _activeTimer = 1.5f - showDropTime;
                _currentPhantom = standardPhantom;
                _currentAnimator = standardAnimator;
            }
            else if(phantomType == EPhantomType.Red)
            {
                _activeTimer = 1.5f -showDropTime;
                _currentPhantom = badPhantom;
                _currentAnimator = badAnimator;
            }
            else if(phantomType == EPhantomType.Yellow)
            {
                _activeTimer = 0.75f - showDropTime;
                _currentPhantom = goldenPhantom;
                _currentAnimator = goldenAnimator;
            }
            _currentPhantom.SetActive(true);
            StartCoroutine(Raise());
        }

        /// <summary>
        /// An _activeTimer at or below zero means no countdown; Hit forces this by setting it to
        /// -1.
        /// </summary>
        void Update()
        {
            if(_activeTimer > 0)
            {
                _activeTimer -= Time.deltaTime;
                if(_activeTimer <= 0)
                {
                    StartCoroutine(Drop());
                }
            }
        }

        /// <summary>
        /// t advances by the frame time sampled when the coroutine started, divided by raiseTime.
        /// With raiseTime 0.2 and a 0.02 s first frame, the raise takes 10 frames. The final
        /// assignment snaps to the exact raised position.
        /// </summary>
        IEnumerator Raise()
        {
            _frameTime = Time.deltaTime;
            for (float t = 0f; t < 1f; t += pausableFrameTime() / raiseTime)
            {
                if(_hitPlaying)
                {
                    yield break;
                }
                mTrans.localPosition = Vector3.Lerp(loweredPosition, raisedPosition, t);
                yield return null;
            }
			mTrans.localPosition = raisedPosition;
        }

        /// <summary>
        /// Acts only while the stay countdown runs; once Drop has started, the caller still scores
        /// but the running drop and lower continue. Setting _hitPlaying stops a Raise still in
        /// progress, and it is cleared after showHitTime so the Lower started here is not cut
        /// short.
        /// </summary>
        public IEnumerator Hit()
        {
            if(_activeTimer > 0)
            {
                _hitPlaying = true;
                _activeTimer = -1;
                mTrans.localPosition = raisedPosition;
                _currentAnimator.SetTrigger("Hit");

                _frameTime = Time.deltaTime;
                for (float t = 0f; t < 1f; t += pausableFrameTime() / showHitTime)
                {
                    yield return null;
                }
                _hitPlaying = false;
                StartCoroutine(Lower
                ());
            }
            yield return null;
        }

        public void PauseAnim(bool inPause)
        {
            _currentAnimator.enabled = !inPause;
        }

        IEnumerator Drop()
        {
            _currentAnimator.SetTrigger("Drop");

            _frameTime = Time.deltaTime;
            for (float t = 0f; t < 1f; t += pausableFrameTime() / showDropTime)
            {
                if(_hitPlaying)
                {
                    yield break;
                }
                yield return null;
            }
            StartCoroutine(Lower());
        }

        /// <summary>
        /// Deactivating the object at the end also stops every coroutine on it and halts Update
        /// until the next activate.
        /// </summary>
        IEnumerator Lower()
        {
			_frameTime = Time.deltaTime;
            for (float t = 0f; t < 1f; t += pausableFrameTime() / lowerTime)
            {
                if(_hitPlaying)
                {
                    yield break;
                }
                mTrans.localPosition = Vector3.Lerp(raisedPosition, loweredPosition, t);
                yield return null;
            }
			mTrans.localPosition = loweredPosition;
            canBeHit = false;
            _currentPhantom.SetActive(false);
            phantomType = EPhantomType.NONE;
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns zero while the game is paused, which freezes each loop's t; otherwise it returns
        /// the frame time captured at coroutine start.
        /// </summary>
        float pausableFrameTime()
        {
            return _game.gameState == WhackAPhantom_GameManager.EgameState.gamePaused ? 0 : _frameTime;
        }
    }
}
