/*
 * Cycles a row of steam obstacles on and off, with staggered starts. Start stores each obstacle's
 * ForceTrigger and particle systems and gives obstacle i a start delay of i × delayTime. Every
 * obstacle except the first starts switched off. Update then runs a small state machine for each
 * obstacle: delay, then on, then off, then on again. Switching toggles the trigger's GameObject
 * and the emission of every child particle system, so the force and the visual effect always
 * change together.
 */
using UnityEngine;
using skCommon;
using System.Collections.Generic;

namespace MiniGames
{
	public class PhantomBlastSteamAlternator : MonoBehaviour
	{
		public float delayTime = 0.5f;
		public float playTime = 1f;
		public float offTime = 1f;
		public GameObject[] obstaclesFX;
		ForceTrigger[] _forceTriggers;
		List<ParticleSystem[]> _particleSystems;
		float[] _delayTimes;
		float[] _onTimes;
		float[] _offTimes;

		void Start()
		{
			_forceTriggers = new ForceTrigger[obstaclesFX.Length];
			_delayTimes = new float[obstaclesFX.Length];
			_onTimes = new float[obstaclesFX.Length];
			_offTimes = new float[obstaclesFX.Length];
			_particleSystems = new List<ParticleSystem[]>();

			float startDelay = 0;
			int totalFX = obstaclesFX.Length;
			for (int i = 0; i < totalFX; i++)
			{
				_forceTriggers[i] = obstaclesFX[i].GetComponentInChildren<ForceTrigger>();
				ParticleSystem[] particleSystems = obstaclesFX[i].GetComponentsInChildren<ParticleSystem>();
				_particleSystems.Add(particleSystems);
				// Example: delayTime 0.5 with three obstacles gives delays of 0, 0.5 and 1.0
				// seconds.
				_delayTimes[i] = startDelay;
				startDelay += delayTime;

				// Obstacle 0 has a delay of 0, so it skips the delay branch; giving it playTime
				// here starts it in its on phase.
				if (i > 0)
				{
					_forceTriggers[i].gameObject.SetActive(false);
					int totalPS = particleSystems.Length;
					for (int j = 0; j < totalPS; j++)
					{
						particleSystems[j].SetEmissionEnabled(false);
					}
				}
				else
				{
					_onTimes[0] = playTime;
				}
			}
		}

		void Update()
		{
			int totalFX = obstaclesFX.Length;
			for (int i = 0; i < totalFX; i++)
			{
				// The branch order sets the phase: a remaining delay comes first, then on-time,
				// and only when both are used up does the off countdown run.
				if (_delayTimes[i] > 0)
				{
					// Any time left below zero is dropped, so each phase restarts at its full
					// length.
					_delayTimes[i] -= Time.deltaTime;
					if (_delayTimes[i] <= 0)
					{
						_forceTriggers[i].gameObject.SetActive(true);
						ParticleSystem[] particleSystems = _particleSystems[i];
						int totalPS = particleSystems.Length;
						for (int j = 0; j < totalPS; j++)
						{
							particleSystems[j].SetEmissionEnabled(true);
						}
						_onTimes[i] = playTime;
					}
				}
				else if (_onTimes[i] > 0)
				{
					_onTimes[i] -= Time.deltaTime;
					if (_onTimes[i] <= 0)
					{
						_forceTriggers[i].gameObject.SetActive(false);
						ParticleSystem[] particleSystems = _particleSystems[i];
						int totalPS = particleSystems.Length;
						for (int j = 0; j < totalPS; j++)
						{
							particleSystems[j].SetEmissionEnabled(false);
						}
						_offTimes[i] = offTime;
					}
				}
				else
				{
					// When off-time runs out, the obstacle goes back on for playTime, which
					// repeats the on/off cycle.
					_offTimes[i] -= Time.deltaTime;
					if (_offTimes[i] <= 0)
					{
						_forceTriggers[i].gameObject.SetActive(true);
						ParticleSystem[] particleSystems = _particleSystems[i];
						int totalPS = particleSystems.Length;
						for (int j = 0; j < totalPS; j++)
						{
							particleSystems[j].SetEmissionEnabled(true);
						}
						_onTimes[i] = playTime;
					}
				}
			}
		}
	}
}
