/*
 * Holds an on/off state for a light shaft and plays the matching shaft sound when the state
 * actually changes. It also exposes an animator for other code to trigger.
 */
using UnityEngine;

namespace MiniGames.PhantomVortexGame
{
    public class PhantomKiller : MonoBehaviour
    {
        public enum EState
        {
            on,
            off
        }

        private EState _state = EState.on;

        public Animator animator = null;


        void Start()
        {
            // The field already starts on, so this assignment plays no sound; the on sound is
            // therefore played explicitly.
            state = EState.on;
            PhantomVortexAudio.PlayLightShaftOn();
        }

        public EState state
        {
            get { return _state; }
            set 
            {
                if(_state != value)
                {
                    if (value == EState.on)
                    {
                        PhantomVortexAudio.PlayLightShaftOn();
                    }
                    else
                    {
                        PhantomVortexAudio.PlayLightShaftOff();
                    }
                }

                _state = value; 
            }
        }

    }
}
