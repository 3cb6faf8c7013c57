/*
 * Lets the player tap a carrot to collect it: the first pointer-down hides the carrot and reports
 * the gain to the race's game manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiniGames.HorseRacePVP
{
    public class HorseRacePVPCarrotPickup : MonoBehaviour, IPointerDownHandler 
    {
        bool _isCollected = false;

        // Use this for initialization
        void Start () 
        {
        
        }
        
        // Update is called once per frame
        void Update () 
        {
        
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            if(!_isCollected)
            {
                // The flag is set before anything else, so a carrot is counted only once however
                // many presses reach it.
                _isCollected = true;
                gameObject.SetActive(false);
                // The game manager is reached through its static singleton, which must exist when
                // the carrot is tapped.
                MiniGameBase<HorseRacePVPGameManager, HorseRasePVPData>.instance.OnPlayerGainCarrot();
            }
        }
    }
}
