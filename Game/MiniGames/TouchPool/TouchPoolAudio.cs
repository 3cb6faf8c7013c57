/*
 * A static front for the mini game's sounds. One instance registers itself in Start and clears
 * itself in OnDestroy, and each static call forwards to a serialized CoreAudioSource on it. Calls
 * made while no instance is registered do nothing, and so does any call whose source is
 * unassigned. The calls that take a position play at that world point, and the rest play without
 * one.
 */
using UnityEngine;

namespace MiniGames.TouchPool
{
	public class TouchPoolAudio : MonoBehaviour
	{
		/// <summary>
		/// Set in Start and cleared in OnDestroy. If several instances exist, the last one to start
		/// is used, and destroying any of them clears the reference.
		/// </summary>
		static TouchPoolAudio _instance;
		
		[SerializeField]
		private CoreAudioSource _gemBurst;
		[SerializeField]
		private CoreAudioSource _creatureRollover;
		[SerializeField]
		private CoreAudioSource _popUpEnter;
		[SerializeField]
		private CoreAudioSource _popUpExit;
		[SerializeField]
		private CoreAudioSource _popUpSuccess;
		/// <summary>
		/// This is the only source with a matching stop call, StopCircleTimeLp.
		/// </summary>
		[SerializeField]
		private CoreAudioSource _circleTimeLp;
		[SerializeField]
		private CoreAudioSource _loggedStinger;
		[SerializeField]
		private CoreAudioSource _menuOpen;
		[SerializeField]
		private CoreAudioSource _gemCollision;
		[SerializeField]
		private CoreAudioSource _gemCollected;
		[SerializeField]
		private CoreAudioSource _poof;
		[SerializeField]
		private CoreAudioSource _inMenuRollover;
		[SerializeField]
		private CoreAudioSource _exitBtnClicked;
		[SerializeField]
		private CoreAudioSource _water;
		[SerializeField]
		private CoreAudioSource _funFactBtnClicked;

		/// <summary>
		/// Every static wrapper first checks for a registered instance, so calling one before Start
		/// or after OnDestroy is a no-op.
		/// </summary>
		static public void PlayGemBurst(Vector3 inPosition)
		{
			if (_instance != null)
			{
				_instance.PlaySoundAtPosition(_instance._gemBurst, inPosition);
			}
		}

		static public void PlayCreatureRollover(Vector3 inPosition)
		{
			if (_instance != null)
			{
				_instance.PlaySoundAtPosition(_instance._creatureRollover, inPosition);
			}
		}
		
		static public void PlayPopUpEnter()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._popUpEnter);
			}
		}

		static public void PlayPopUpExit()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._popUpExit);
			}
		}

		static public void PlayPopUpSuccess()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._popUpSuccess);
			}
		}

		static public void PlayCircleTimeLp()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._circleTimeLp);
			}
		}
		
		static public void StopCircleTimeLp()
		{
			if (_instance != null)
			{
				_instance.StopSound(_instance._circleTimeLp);
			}
		}
		
		static public void PlayLoggedStinger()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._loggedStinger);
			}
		}

		static public void PlayMenuOpen()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._menuOpen);
			}
		}

		static public void PlayGemCollision(Vector3 inPosition)
		{
			if (_instance != null)
			{
				_instance.PlaySoundAtPosition(_instance._gemCollision, inPosition);
			}
		}
		
		static public void PlayPoof(Vector3 inPosition)
		{
			if (_instance != null)
			{
				_instance.PlaySoundAtPosition(_instance._poof, inPosition);
			}
		}

		static public void PlayInMenuRollover()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._inMenuRollover);
			}
		}

		static public void PlayExitGameButton()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._exitBtnClicked);
			}
		}
		
		static public void PlayGemCollected()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._gemCollected);
			}
		}
		
		static public void PlayWater()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._water);
			}
		}
		
		static public void PlayFunFactBtnClicked()
		{
			if (_instance != null)
			{
				_instance.PlaySound(_instance._funFactBtnClicked);
			}
		}

		/// <summary>
		/// Registration happens in Start, so a sound requested from another object's Awake, before
		/// this runs, is dropped.
		/// </summary>
		void Start()
		{
			_instance = this;
		}

		/// <summary>
		/// The null check lets a scene leave some sources unassigned, and a missing one is skipped
		/// silently.
		/// </summary>
		void PlaySound(CoreAudioSource inSource)
		{
			if (inSource != null)
			{
				inSource.Play();
			}
		}
		
		/// <summary>
		/// Plays the sound placed at the given world point instead of non-positionally.
		/// </summary>
		void PlaySoundAtPosition(CoreAudioSource inSource, Vector3 inPosition)
		{
			if (inSource != null)
			{
				inSource.PlayAtPosition(inPosition);
			}
		}
		
		void StopSound(CoreAudioSource inSource)
		{
			if (inSource != null)
			{
				inSource.Stop();
			}
		}
		
		/// <summary>
		/// Clearing the static reference makes later static calls do nothing instead of reaching a
		/// destroyed object.
		/// </summary>
		void OnDestroy()
		{
			_instance = null;
		}
    }
}
