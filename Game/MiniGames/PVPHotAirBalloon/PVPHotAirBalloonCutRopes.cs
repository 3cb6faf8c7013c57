/*
 * Tracks a list of ropes and raises OnAllRopesCut when the count of cuts equals the list size. A
 * local instance polls each rope's CheckForCut every frame and reports the list index of the cut
 * rope to the game manager. A remote instance cuts ropes by the index received from the opponent,
 * so the same index must name the same rope in both players' lists.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.PVPHotAirBalloon
{
	public class PVPHotAirBalloonCutRopes : MonoBehaviour 
	{
		public System.Action OnAllRopesCut;

		[SerializeField] List<PVPHotAirBalloonRope> _ropes = new List<PVPHotAirBalloonRope>();
		int _cutRopeCount;

		[SerializeField] bool _isLocal = true;

		void OnEnable()
		{
			_cutRopeCount = 0;

			if ( !_isLocal )
			{
				PVPHotAirBalloonGameManager.instance.OnOpponentRopeCut += CutRopeFromServer;
			}
		}

		void OnDisable()
		{
			if ( !_isLocal )
			{
				PVPHotAirBalloonGameManager.instance.OnOpponentRopeCut -= CutRopeFromServer;
			}
		}

		void Update()
		{
			if ( _isLocal )
			{
				foreach ( PVPHotAirBalloonRope rope in _ropes )
				{
					if ( rope != null && rope.CheckForCut() )
					{
						CutRope( rope );
						// Stops after the first cut, so at most one rope is cut per frame.
						break;
					}
				}
			}
		}

		void CutRopeFromServer( int inRopeIndex )
		{
			if ( inRopeIndex < 0 || inRopeIndex >= _ropes.Count )
				return;

			PVPHotAirBalloonRope rope = _ropes[inRopeIndex];
			// A rope already deactivated by an earlier cut is skipped, so a repeated index is not
			// counted twice.
			if ( rope == null || !rope.gameObject.activeSelf )
				return;

			CutRope( rope );
		}

		void CutRope( PVPHotAirBalloonRope inRope )
		{
			if ( _isLocal )
			{
				PVPHotAirBalloonGameManager.instance.ReportPlayerCutRope( _ropes.IndexOf( inRope ) );
			}

			inRope.Cut();
			_cutRopeCount++;

			if ( _cutRopeCount == _ropes.Count && OnAllRopesCut != null )
				OnAllRopesCut();
		}
	}
}
