using UnityEngine;

namespace MiniGames.Match3
{
	[RequireComponent(typeof(HealthBar))]
	public class PowerMeterSwitcher : MonoBehaviour
	{
		// Attach each of the power meter objects to this array.
		// Order the elements to match the ordering of the BoardTileType enum.
		// If any array element is left empty, it will simply be ignored.
		public GameObject[] powerMeters;
		
		HealthBar _healthBar;
		
		void Start()
		{
			_healthBar = GetComponent<HealthBar>();
		}
		
		/// <summary>
		/// Hides every meter first, so at most one stays active. The index is the enum's integer
		/// value, so out-of-range or empty slots leave all meters hidden and the health bar's
		/// references unchanged.
		/// </summary>
		public void SetPowerMeter(BoardTileType inTileType)
		{
			HideAllPowerMeters();
			
			if(_healthBar)
			{
				int index = (int)inTileType;
				
				if(index >= 0 && index < powerMeters.Length)
				{
					GameObject powerMeter = powerMeters[index];
					if(powerMeter != null)
					{
						powerMeter.SetActive(true);
						
						// Passing true includes inactive children, so the first progress bar and
						// tweener are found even under disabled objects.
						UIProgressBar[] uiProgressBars = powerMeter.GetComponentsInChildren<UIProgressBar>(true);
						if(uiProgressBars.Length > 0)
						{
							_healthBar.powerBar = uiProgressBars[0];
						}
		
						// Get the tweener as well
						UITweener[] uiTweeners = powerMeter.GetComponentsInChildren<UITweener>(true);
		                if(uiTweeners.Length > 0)
						{
							_healthBar.powerMeterTween = uiTweeners[0];
						}
					}
				}
			}
		}
		
		void HideAllPowerMeters()
		{
			for(int i = 0; i < powerMeters.Length; ++i)
			{
				if(powerMeters[i])
				{
					powerMeters[i].SetActive(false);
				}
			}
		}
	}
}
