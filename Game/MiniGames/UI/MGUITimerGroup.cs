/*
 * Displays a whole-number countdown whose value comes from a getter supplied by the caller; the
 * time itself is never changed here. Open stores the getter and the optional callbacks and shows
 * the first value. While the group is open, Update polls the getter and acts only when the number
 * changes. A change to zero or below runs the zero callback and/or closes the group. Other changes
 * may call the tick callback and play a scale pulse.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.UI
{
    [DG.DeInspektor.Attributes.DeComponentDescription("MiniGame UI Group for displaying countdowns. This is only meant to VISUALIZE a countdown and does not actually control the value itself")]
    public class MGUITimerGroup : MGUIGroup
    {
        public delegate int TimeGetter();

        [SerializeField] bool _closeAfterTime;
        [SerializeField] UILabel _timeLabel;
        
        [SerializeField, DG.DeInspektor.Attributes.DeComment("set to -1 to always pulse")] 
        int _pulseAfterTime = -1;
        [SerializeField] Transform _pulseTweenTarget;
        
        /// <summary>
        /// Invoked in Open and polled in every Update while the group is open.
        /// </summary>
        TimeGetter _timeGetter;
        Action _tickAction;
        Action _timeAtZeroAction;
        
        /// <summary>
        /// The last value shown, used so that each change is handled once rather than every frame.
        /// </summary>
        int _lastFrameTime;
        int _thisFrameTime;

        public void Open(TimeGetter inTimeGetter, Action inTickAction = null, Action inTimeAtZeroAction = null)
        {
            _timeGetter = inTimeGetter;
            _tickAction = inTickAction;
            _timeAtZeroAction = inTimeAtZeroAction;
            
            _thisFrameTime = _timeGetter();
            _timeLabel.text = _thisFrameTime.ToString();
            _lastFrameTime = _thisFrameTime;
            
            Open();
        }
        
        void Update()
        {
            if(_timeGetter != null && IsOpen)
            {
                _thisFrameTime = _timeGetter();
                
                // Nothing happens without a change, so with a rounded-up getter the label and
                // pulse update once per whole second.
                if (_thisFrameTime != _lastFrameTime)
                {
                    _timeLabel.text = _thisFrameTime.ToString();
                    _lastFrameTime = _thisFrameTime;
                    
                    // If neither a zero callback nor closing is configured, reaching zero falls
                    // through and can still pulse.
                    if (_thisFrameTime <= 0)
                    {
                        if (_closeAfterTime || _timeAtZeroAction != null)
                        {
                            if (_timeAtZeroAction != null)
                            {
                                _timeAtZeroAction();
                            }
                            
                            if (_closeAfterTime)
                            {
                                Close();
                            }
                            
                            return; // do not pulse
                        }
                    }

                    // For example, with _pulseAfterTime at 4, changes to 3, 2 and 1 pulse while
                    // changes to 5 and 4 do not. A value of -1 pulses on every change.
                    if (_thisFrameTime < _pulseAfterTime || _pulseAfterTime == -1)
                    {
                        Pulse();
                    }
                }
            }
        }
        
        void Pulse()
        {
            if (_tickAction != null)
            {
                _tickAction();
            }
            
            if (_pulseTweenTarget != null)
            {
                var tweens = DOTween.TweensByTarget(_pulseTweenTarget);
                if (tweens != null)
                {
                    for (int i = 0; i < tweens.Count; i++) 
                    {
                        var tweenKey = tweens[i].id as string;
                        // Kills the other tweens on the target, such as a pulse still running, but
                        // keeps tweens whose id equals this group's open or close ID.
                        if (tweenKey == null || (tweenKey != CloseTweenID && tweenKey != OpenTweenID))
                        {
                            tweens[i].Kill();
                        }
                    }
                }

                // The scale is reset before the new pulse so that an interrupted pulse does not
                // leave the target enlarged. The pulse scales to 1.1 and back over two 0.125s yoyo
                // loops.
                _pulseTweenTarget.transform.localScale = Vector2.one;
                _pulseTweenTarget.DOScale(1.1f, 0.125f).SetLoops(2, DG.Tweening.LoopType.Yoyo).SetEase(DG.Tweening.Ease.OutQuad);
            }
        }
    }
}
