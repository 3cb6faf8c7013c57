/*
 * Base open/close state machine for mini-game UI panels, driven by DOTween animations found by ID.
 * On Awake it picks, for the open ID and the close ID, the tween with the longest duration plus
 * delay, and hooks that tween's step completion to finish the open or the close. Open and Close
 * set the IsOpening, IsOpen and IsClosing flags and raise the start events. They then either play
 * the tween group or, when there is no animation, finish at once. The completion handlers check
 * the flags, so an animation ending after the state has changed is ignored. Subclasses override
 * the OnOpen, OnOpenComplete, OnClose and OnCloseComplete hooks and call base to keep the events
 * firing.
 */
using DG.Tweening;
using DG.DeInspektor.Attributes;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.UI
{
    [DeComponentDescription("Basic MiniGame UI Group that can be opened and closed")]
    public class MGUIGroup : MonoBehaviour
    {
        [SerializeField, DeComment("Set Open & Close ID to 0 if there are no animations\nLeave CloseTween blank to use OpenTween Animation in reverse")] string _openTweenID;
        [SerializeField] string _closeTweenID;
        
        public MGUIGroupEvent OnOpenEvent;
        public MGUIGroupEvent OnOpenCompleteEvent;
        public MGUIGroupEvent OnCloseEvent;
        public MGUIGroupEvent OnCloseCompleteEvent;
        
        public string OpenTweenID { get { return _openTweenID; }}
        public string CloseTweenID { get { return _closeTweenID; }}

        public bool IsOpen { get; private set; }
        public bool IsOpening { get; private set; }
        public bool IsClosing { get; private set; }

        /// <summary>
        /// Only the longest tween in each group gets a completion hook, so the hook fires once the
        /// whole group has played.
        /// </summary>
        Tween _mLongestOpenTween;
        Tween _mLongestCloseTween;
        
        void Awake()
        {
            InitTweens();
        }
    
        /// <summary>
        /// Hides the object when it is enabled any way other than through Open. Open sets IsOpening
        /// before SetActive(true), which lets it pass this check.
        /// </summary>
        void OnEnable()
        {
            if (!IsOpening && !IsOpen)
                gameObject.SetActive(false);
        }

        // Private Functions
        
        void InitTweens()
        {
            // An empty close ID reuses the open ID, so both directions end up sharing one longest
            // tween.
            if (_closeTweenID == "") _closeTweenID = _openTweenID;
            
            var tweens = new List<Tween>();

            if (_openTweenID != "" && _openTweenID != "0")
            {
                tweens = DOTween.TweensById(_openTweenID);
                if (tweens != null)
                {
                    for (int i = 0; i < tweens.Count; ++i)
                    {
                        // For example, a tween of 0.5s with a 0.2s delay scores 0.7 and beats a
                        // tween of 0.6s with no delay.
                        if (_mLongestOpenTween == null || tweens[i].Duration() + tweens[i].Delay() > _mLongestOpenTween.Duration() + _mLongestOpenTween.Delay())
                            _mLongestOpenTween = tweens[i];
                    }
                }
            }

            // With matching IDs, the same tween serves both directions and receives both
            // completion callbacks below.
            if (_closeTweenID == _openTweenID) _mLongestCloseTween = _mLongestOpenTween;
            else if (_closeTweenID != "" && _closeTweenID != "0")
            {
                tweens = DOTween.TweensById(_closeTweenID);
                if (tweens != null)
                {
                    for (int i = 0; i < tweens.Count; ++i)
                    {
                        if (_mLongestCloseTween == null || tweens[i].Duration() + tweens[i].Delay() > _mLongestCloseTween.Duration() + _mLongestCloseTween.Delay())
                            _mLongestCloseTween = tweens[i];
                    }
                }
            }
            
            if (_mLongestOpenTween != null)
            {
                // When open and close share a tween, both callbacks fire at each step end; the
                // IsOpening and IsClosing checks decide which one acts.
                _mLongestOpenTween.AddOnStepComplete(OnOpenAnimComplete);
            }
            
            if (_mLongestCloseTween != null)
            {
                _mLongestCloseTween.AddOnStepComplete(OnCloseAnimComplete);
            }
        }

        [DeMethodButton]
        public virtual void Open()
        {
            IsOpening = true;
            IsClosing = false;
            gameObject.SetActive(true);
            
            // Pausing the close tween keeps an interrupted close from completing and hiding the
            // panel in the middle of opening.
            if (_mLongestCloseTween != null)
            {
                _mLongestCloseTween.Pause();
            }
            
            OnOpen();

            // A tween of zero duration counts as no animation, and the open completes in the same
            // call.
            if (_mLongestOpenTween != null && _mLongestOpenTween.Duration() > float.Epsilon)
            {
                UIUtils.PlayTweenGroup(_openTweenID, true, true);
            }
            else
            {
                OnOpenAnimComplete();
            }
        }
        
        protected virtual void OnOpen()
        {
            OnOpenEvent.Invoke(this);
        }

        void OnOpenAnimComplete()
        {
            if (IsOpening)
            {
                IsOpening = false;
                IsOpen = true;
                OnOpenComplete();
            }
        }

        protected virtual void OnOpenComplete()
        {
            OnOpenCompleteEvent.Invoke(this);
        }

        [DeMethodButton]
        public virtual void Close()
        {
            if (_mLongestOpenTween != null && _mLongestOpenTween.IsPlaying())
            {
                _mLongestOpenTween.Pause();
            }
            
            // Captured before the flags are cleared, so OnClose and its event fire only if the
            // panel had finished opening. Closing while the panel is still opening skips them.
            var cachedIsOpen = IsOpen;
            
            IsOpen = false;
            IsOpening = false;
            IsClosing = true;

            if (cachedIsOpen)
                OnClose();

            if (_mLongestCloseTween != null && _mLongestCloseTween.Duration() > float.Epsilon)
            {
                UIUtils.PlayTweenGroup(_closeTweenID, _openTweenID != _closeTweenID, _openTweenID != _closeTweenID);
            }
            else
            {
                OnCloseAnimComplete();
            }
        }
        
        protected virtual void OnClose()
        {
            OnCloseEvent.Invoke(this);
        }
    
        /// <summary>
        /// The IsClosing check makes this do nothing when the callback fires after a reopen, or at
        /// the end of an open step when both directions share one tween.
        /// </summary>
        void OnCloseAnimComplete()
        {
            if (IsClosing)
            {
                IsClosing = false;
                gameObject.SetActive(false);
                OnCloseComplete();
            }
        }
        
        protected virtual void OnCloseComplete()
        {
            OnCloseCompleteEvent.Invoke(this);
        }
    }
}
