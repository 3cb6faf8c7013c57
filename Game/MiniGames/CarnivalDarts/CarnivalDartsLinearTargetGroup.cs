/*
 * Moves a row of evenly spaced target spawners sideways at a constant speed. Each spawner wraps to
 * the far side when it passes the edge, where its target is despawned and respawned. Initialize
 * computes the slot positions before the base setup, and Reset puts each spawner back on its slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
	public class CarnivalDartsLinearTargetGroup : CarnivalDartsTargetGroup
	{
		#region Fields
		[SerializeField] private CarnivalDartsTargetSpawner _spawnerPrefab = null;
		[SerializeField] private Transform _spawnerParent = null;
		[SerializeField] private float _xSpeed = -1.0f;
		[SerializeField] private int _numSpawners = 11;
		[SerializeField] private float _spacing = 4.5f;
		[SerializeField] private float yPos = 1.25f;
		[SerializeField] private float zPos = -0.85f;
		private List<float> _spawnerPositions = new List<float>();
		private float _xEdgePos;
		#endregion

		#region CarnivalDartsTargetGroup Implementation
		public override void Initialize()
		{
			CalcSpawnerPositions();

			base.Initialize();
		}

		protected override void Reset()
		{
			for (int i = 0; i < _spawners.Count; i++)
			{
				_spawners[i].transform.localPosition = new Vector3(_spawnerPositions[i], _spawners[i].transform.localPosition.y, _spawners[i].transform.localPosition.z);
			}

			base.Reset();
		}
		#endregion

		#region Private Methods
		private void CalcSpawnerPositions()
		{
			_spawnerPositions = new List<float>();
			// Centres the row on zero: with 11 spawners and spacing 4.5, the first slot is -(5.5 -
			// 0.5) * 4.5 = -22.5 and the last is +22.5.
			_spawnerPositions.Add((_numSpawners / 2.0f - 0.5f) * -_spacing);

			float xPos = _spawnerPositions[0];
			while (_spawnerPositions.Count < _numSpawners)
			{
				xPos += _spacing;
				_spawnerPositions.Add(xPos);
			}

			// The wrap edge lies half a gap beyond the trailing end in the direction of travel:
			// -24.75 for the default leftward speed.
			if (_xSpeed < 0.0f)
			{
				_xEdgePos = _spawnerPositions[0] - _spacing / 2.0f;
			}
			else
			{
				_xEdgePos = _spawnerPositions[_spawnerPositions.Count - 1] + _spacing / 2.0f;
			}
		}

		private void Update()
		{
			if (IsMoving)
			{
				foreach (CarnivalDartsTargetSpawner go in _spawners)
				{
					go.transform.localPosition += new Vector3(_xSpeed * Time.deltaTime, 0.0f, 0.0f);

					if (_xSpeed < 0.0f && go.transform.localPosition.x <= _xEdgePos || (_xSpeed > 0.0f && go.transform.localPosition.x >= _xEdgePos))
					{
						go.DespawnTarget();
						// Mirrors the spawner to the opposite edge (+24.75 in the default case),
						// keeping y and z, and gives it a fresh target there.
						go.transform.localPosition = new Vector3(_xEdgePos * -1.0f, go.transform.localPosition.y, go.transform.localPosition.z);
						go.SpawnTarget();
					}
				}
			}
		}
		#endregion
	}
}
