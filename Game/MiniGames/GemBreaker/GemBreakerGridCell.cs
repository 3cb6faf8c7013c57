/*
 * One slot of the grid. It records its grid position and the gem it holds, both set by the grid.
 */
using UnityEngine;

namespace MiniGames.GemBreaker
{
	public class GemBreakerGridCell : MonoBehaviour
	{
		public float size = 1.0f;

		Collider2D _collider;

		/// <summary>
		/// Fetches the collider on first use, so it works even before Start runs.
		/// </summary>
		public Vector3 Center
		{
			get
			{
				if (_collider == null)
				{
					_collider = GetComponent<Collider2D>();
				}

				if (_collider)
				{
					return _collider.bounds.center;
				}

				return transform.position;
			}
		}

		public GridPos CellPos
		{
			get;
			set;
		}

		public GemBreakerGem Gem
		{
			get;
			set;
		}

		void Start()
		{
			_collider = GetComponent<Collider2D>();
		}
	}
}
