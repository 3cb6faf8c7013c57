/*
 * Runs the balloon through three stages by turning one component on at a time. All three start
 * disabled. Gameplay starting enables blowing up, the balloon being blown up switches to rope
 * cutting, and all ropes being cut switches to floating up. The manager's instance and the wired
 * components must exist when Start subscribes.
 */
using UnityEngine;

namespace MiniGames.PVPHotAirBalloon
{
	public class PVPHotAirBalloonBalloonController : MonoBehaviour
	{
		[SerializeField]
		private PVPHotAirBalloonBlowUp _blowUp;

		[SerializeField]
		private PVPHotAirBalloonCutRopes _cutRopes;

		[SerializeField]
		private PVPHotAirBalloonFloatUp _floatUp;

		private void Start()
		{
			_blowUp.enabled = false;
			_cutRopes.enabled = false;
			_floatUp.enabled = false;
			
			MiniGameBase<PVPHotAirBalloonGameManager, PVPHotAirBalloonData>.instance.OnGameplayStarted += OnGameplayStarted;
			_blowUp.OnBlownUp += OnBalloonBlownUp;
			_cutRopes.OnAllRopesCut += OnAllRopesCut;
		}

		private void OnGameplayStarted()
		{
			_blowUp.enabled = true;
			_cutRopes.enabled = false;
			_floatUp.enabled = false;
		}

		private void OnAllRopesCut()
		{
			_blowUp.enabled = false;
			_cutRopes.enabled = false;
			_floatUp.enabled = true;
		}

		private void OnBalloonBlownUp()
		{
			_blowUp.enabled = false;
			_cutRopes.enabled = true;
			_floatUp.enabled = false;
		}
	}
}
