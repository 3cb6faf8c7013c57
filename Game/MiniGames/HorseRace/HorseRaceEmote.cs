/*
 * Shows one emote for three seconds: Activate enables the object and the chosen emote, and Update
 * counts down and hides both when time runs out.
 */
using UnityEngine;

namespace MiniGames.HorseRace
{
	public class HorseRaceEmote : MonoBehaviour
	{
		private GameObject activeEmote;
		private float _timer = 0;
		
		private void Start()
		{
		}
		
		private void Update()
		{
			if(_timer > 0)
			{
				_timer -= Time.deltaTime;
				if(_timer <= 0f)
				{
					gameObject.SetActive(false);
					activeEmote.SetActive(false);
					activeEmote = null;
				}
			}
		}
		
		public void Activate(int type)
		{
			gameObject.SetActive(true);
			UIUtils.PlayTweenGroup(this.gameObject, 6000);
			_timer  = 3;
			if(activeEmote)
				activeEmote.SetActive(false);
			// Offset by one: type 0 picks child index 1 of the first child.
			activeEmote = transform.GetChild(0).GetChild(type+1).gameObject;
			activeEmote.SetActive(true);
        }
        
        public void Reset()
        {
            // Zeroing the timer stops the countdown without hiding anything.
            _timer = 0;
        }
	}
}
