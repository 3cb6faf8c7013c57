/*
 * Base for mini game objects: each one registers with MiniGameBase.baseInstance on Start and
 * unregisters on OnDestroy. Its virtual MAwake, MStart and MUpdate hooks record the awaked and
 * started flags in their base versions.
 */
using UnityEngine;

namespace MiniGames
{
	public class MiniGameObject : MonoBehaviour
	{
		private bool _started;
		public bool started { get { return _started; } }

		private bool _awaked;
		public bool awaked { get { return _awaked; } }
		
		public virtual void MAwake()
		{
			// Overrides must call the base method to keep awaked accurate.
			_awaked = true;
		}
		
		public virtual void MStart()
		{
			_started = true;
		}
		
		public virtual void MUpdate()
		{
		}
		
		void Start()
		{
			if (MiniGameBase.baseInstance != null)
			{
				MiniGameBase.baseInstance.AddObject(this);
			}
		}

		void OnDestroy()
		{
			if (MiniGameBase.baseInstance != null)
			{
				MiniGameBase.baseInstance.RemoveObject(this);
			}
		}
	}
}
