/*
 * Represents one grid cell: its pipe type, grid position, rotatable graphics and optional
 * decorations. UpdateTypeGfx shows the single graphic for the current type, and Update repeats
 * that whenever type changed since the last frame. The grid reads type and TileEulerAngles to
 * trace water and uses the decoration and interactivity methods while building and resetting
 * levels.
 */
using UnityEngine;

namespace MiniGames.Overflow
{
	[SelectionBase]
	public class OverflowTile : MonoBehaviour
	{
		public enum TileType
		{
			Empty		= 0,
			Straight	= 1,
			Turn		= 2,
			Cross		= 3,
			GoalSide	= 4,
			GoalMiddle	= 5,
		}
		public TileType type;

		#region GFX
		public GameObject tileGFXContainer;
		public GameObject tileEmptyGFX;
		public GameObject tileStraightGFX;
		public GameObject tileTurnGFX;
		public GameObject tileCrossGFX;
		public GameObject tileGoalSideGFX;
		public GameObject tileGoalMiddleGFX;
		#endregion

		// Position on grid
		public int row;
		public int col;

		public OverflowCrabBonus bonusDecoration;
		public GameObject[] otherDecorations;

		private bool _hasDecoration;

		private TileType _lastType;
		private TileAnimator _tileAnimator;

		#region Properties
		/// <summary>
		/// Rotates only the graphics container; the grid rounds its Y to 0, 90, 180 or 270 when
		/// tracing water.
		/// </summary>
		public Vector3 TileEulerAngles
		{
			get { return tileGFXContainer.transform.eulerAngles; }
			set { tileGFXContainer.transform.eulerAngles = value; }
		}

		public bool HasDecoration
		{
			get { return _hasDecoration; }
		}
		#endregion

		public bool IsMoving()
		{
			if (_tileAnimator)
			{
				return _tileAnimator.IsMoving();
			}

			return false;
		}

		// Use this for initialization
		void Start()
		{
			_hasDecoration = false;
			_tileAnimator = GetComponent<TileAnimator>();
			UpdateTypeGfx();
			_lastType = this.type;
		}

		// Update is called once per frame
		void Update()
		{
			// Catches type changes made without a call to UpdateTypeGfx.
			if (_lastType != type)
			{
				UpdateTypeGfx();
			}
			_lastType = type;
		}

		/// <summary>
		/// Hides all six graphics first so at most one stays active.
		/// </summary>
		public void UpdateTypeGfx()
		{
			tileEmptyGFX.SetActive(false);
			tileStraightGFX.SetActive(false);
			tileTurnGFX.SetActive(false);
			tileCrossGFX.SetActive(false);

			tileGoalSideGFX.SetActive(false); 
            tileGoalMiddleGFX.SetActive(false);

			switch (type)
			{
				case TileType.Empty:
				{
					tileEmptyGFX.SetActive(true);
				}
				break;
				case TileType.Straight:
				{
					tileStraightGFX.SetActive(true);
				}
				break;
				case TileType.Turn:
				{
					tileTurnGFX.SetActive(true);
				}
				break;
				case TileType.Cross:
				{
					tileCrossGFX.SetActive(true);
				}
				break;

				case TileType.GoalSide:
				{
					tileGoalSideGFX.SetActive(true);
				}
				break;
				case TileType.GoalMiddle:
				{
					tileGoalMiddleGFX.SetActive(true);
				}
				break;
			}
		}

		public void SetBonusDecoration()
		{
			HideDecorations();

			// Set type to empty to prevent the player
			// from creating water paths through the
			// tile with the crab decoration
			type = TileType.Empty;
			UpdateTypeGfx();

			if (bonusDecoration)
			{
				bonusDecoration.gameObject.SetActive(true);
			}

			// the bonus decoration always aligns south
			// to maintain water flow:
			Vector3 angles = this.TileEulerAngles;
			// Read back through eulerAngles this becomes 270.
			angles.y = -90.0f;
			this.TileEulerAngles = angles;

			_hasDecoration = true;
		}

		public void SetRandomDecoration()
		{
			// pick a random decoration to set active:
			int deco_idx = UnityEngine.Random.Range(0, otherDecorations.Length);
			for(int i = 0; i < otherDecorations.Length; i++)
			{
				otherDecorations[i].SetActive( i == deco_idx );

				// If this decoration is the bonus one, keep it from animating:
				if (bonusDecoration && otherDecorations[i] == bonusDecoration.gameObject)
				{
					bonusDecoration.enabled = false;
				}
			}

			_hasDecoration = true;
		}

		public void HideDecorations()
		{
			for (int i = 0; i < otherDecorations.Length; i++)
			{
				otherDecorations[i].SetActive(false);
			}

			if (bonusDecoration)
			{
				// Undoes the disabling done in SetRandomDecoration.
				bonusDecoration.enabled = true;
				bonusDecoration.gameObject.SetActive(false);
			}

			_hasDecoration = false;
		}

		public void SetInteractive(bool inIsActive)
		{
			// Without a Collider this does nothing.
			if (GetComponent<Collider>())
			{
				GetComponent<Collider>().enabled = inIsActive;
			}
		}
	}
}
