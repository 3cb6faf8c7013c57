/*
 * Treats the world origin as the corner of four floor quadrants and reports which quadrant the
 * local avatar stands in. OnChoiceChanged is raised only when that quadrant changes. The index is
 * -1 until the first reading.
 */
using System;
using UnityEngine;

namespace MiniGames.MadLibs
{
	public class MadLibsChoiceDetector : ManagedBehaviour 
	{
		private int _currentChoiceIndex = -1;

		public int CurrentChoiceIndex
		{
			get { return _currentChoiceIndex; }
		}

		public Action<int> OnChoiceChanged;

		public override void MUpdate()
		{
			base.MUpdate();

			if(Avatar_Local.instance == null)
			{
				return;
			}

			// x ≤ 0 and z ≥ 0 give index 0; x > 0 and z ≥ 0 give 1; x ≤ 0 and z < 0 give 2;
			// anything else gives 3. For example, an avatar at (0, 0, -1) gives 2.
			Vector3 avatarPosition = Avatar_Local.instance.transform.position;

			// if statements are left-biased for breaking ties, which are expected to happen when the user is right on a boundary
			if(avatarPosition.x <= 0.0f && avatarPosition.z >= 0.0f)
			{
				SetChoiceIndex(0);
			}
			else if(avatarPosition.x > 0.0f && avatarPosition.z >= 0.0f)
			{
				SetChoiceIndex(1);
			}
			else if(avatarPosition.x <= 0.0f && avatarPosition.z < 0.0f)
			{
				SetChoiceIndex(2);
			}
			else 
			{
				SetChoiceIndex(3);
			}
		}

		private void SetChoiceIndex(int inIndex)
		{
			if(inIndex != _currentChoiceIndex)
			{
				_currentChoiceIndex = inIndex;
				if(OnChoiceChanged != null)
				{
					OnChoiceChanged(_currentChoiceIndex);
				}
			}
		}
	}
}
