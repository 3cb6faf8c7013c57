/*
 * Panel that closes itself after a countdown, optionally mirrored by an MGUITimerGroup. Open sets
 * the remaining time, Update counts it down only once the panel is fully open, and reaching zero
 * calls Close. The linked timer is opened and closed together with this panel and reads the
 * remaining time each frame.
 */
using UnityEngine;

namespace MiniGames.UI
{
    [DG.DeInspektor.Attributes.DeComponentDescription("MiniGame UI Group that is displayed for a set duration, and then closes automatically.\nCan optionally be associated with a TimerGroup, to visualize the countdown")]
    public class MGUITimedGroup : MGUIGroup
    {
        [SerializeField] bool _linkToTimer;
        [DG.DeInspektor.Attributes.DeConditional("_linkToTimer", true)]
        [SerializeField] MGUITimerGroup _timerGroup = null;
        [SerializeField, DG.DeInspektor.Attributes.DeComment("This value is only used if a time is not provided via the Open method")] 
        float _timeToDisplay = 10.0f;
        
        /// <summary>
        /// Seconds left. The value only drops while IsOpen is true, so time spent on the open
        /// animation is not counted.
        /// </summary>
        float _displayTimer = -1.0f;

        /// <summary>
        /// The parameterless Open always uses the inspector default.
        /// </summary>
        public override void Open()
        {
            _displayTimer = _timeToDisplay;
            
            base.Open();
        }

        /// <summary>
        /// A negative value (no time given) uses the inspector default; 0 closes the group on the
        /// first Update after it is fully open.
        /// </summary>
        public void Open(float inTimeToDisplay)
        {
            _displayTimer = inTimeToDisplay < 0.0f ? _timeToDisplay : inTimeToDisplay;
            
            base.Open();
        }

        // Private Functions
    
        void Update()
        {
            // IsOpen turns false inside Close, so Close is reached only once per countdown.
            if (IsOpen && !IsOpening)
            {
                _displayTimer -= Time.deltaTime;

                if (_displayTimer <= 0.0f)
                {
                    Close();
                }
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            if (_linkToTimer && _timerGroup)
            {
                _timerGroup.Open(()=>
                {
                    // Rounded up, so 2.1 seconds left shows as 3, and 0 appears only once the
                    // countdown has run out.
                    int thisFrameTime = Mathf.CeilToInt(_displayTimer);
                    return thisFrameTime;
                });
            }
        }
        
        protected override void OnClose()
        {
            base.OnClose();
            if (_linkToTimer && _timerGroup)
            {
                _timerGroup.Close();
            }
        }
    }
}
