/*
 * Holds one tile's view and motion: the sprite and modifier overlay it shows, its highlight, its
 * fall into its board slot, its flight to a target, and its sounds and dimming. BoardPos grid
 * coordinates double as local-position targets, so row r rests at local y r and column c at local
 * x c. Callers run Fall or MoveTowards once per frame; each returns true while motion continues,
 * and both share _moveSpeed to carry speed between frames. Changes to TileType, TileModifier or
 * the highlight are redrawn through UpdateTileGfx.
 */
using System;
using UnityEngine;
using System.Collections;


namespace MiniGames.Match3
{
	[System.Serializable]
	public class BoardPos
	{
		public int col;
		public int row;

		public BoardPos()
		{
			col = row = 0;
		}

		public BoardPos(int inCol, int inRow)
		{
			col = inCol;
			row = inRow;
		}
	}

    [SelectionBase]
	public class BoardTile : MonoBehaviour
	{
		public SpriteRenderer tileSprite;

        [SerializeField]
        private BoardTileType _tileType;

        [SerializeField]
        private TileModifierType _tileModifier;

        [SerializeField] private Sprite[] tileSprites;
        [SerializeField] private Sprite[] tileSpriteHighlights;
        [SerializeField] private GameObject[] tileModifiers;

		[Space(8)]
		public GameObject explosionPrefab;

		private bool _highlighted;

		private BoardPos _boardPos;
		public BoardPos BoardPos
		{
			// The getter never returns null: a missing position is replaced by column 0, row 0.
			get
			{
				if(_boardPos == null)
				{
					_boardPos = new BoardPos();
				}
				return _boardPos;
			}
			set
			{
				if(_boardPos == null)
				{
					_boardPos = new BoardPos();
				}
				_boardPos = value;
			}
		}

		private Collider2D _collider;
		/// <summary>
		/// Uses the centre of the tile's 2D collider bounds. Chainer draws the chain line through
		/// this point.
		/// </summary>
		public Vector3 Center
		{
			get
			{
				if(_collider == null)
				{
					_collider = GetComponent<Collider2D>();
				}
				return _collider.bounds.center;
			}
		}

        public BoardTileType TileType
        {
            get { return _tileType; }
            set { _tileType = value; UpdateTileGfx(); }
        }

        public TileModifierType TileModifier
        {
            get { return _tileModifier; }
            // Resetting _hitCount here means a new modifier always needs its full number of hits.
            set { _tileModifier = value; _hitCount = 0; UpdateTileGfx(); }
        }

        public bool Highlighted
        {
            get { return _highlighted; }
        }

        public bool Moveable
        {
            // A tile can be chained only if it has no modifier and is not a Blocker.
            get { return TileModifier == TileModifierType.None && !(TileType == BoardTileType.Blocker); }
        }

		private float _moveSpeed;
		public float FallDelay { get; set; }

		private bool _isDim;

		private int _hitCount;
		private Animator _animator;

        private SpriteMaskable _maskable;
        public SpriteMaskable Maskable
        {
            get
            {
                if(_maskable == null)
                {
                    _maskable = tileSprite.gameObject.GetComponent<SpriteMaskable>();
                }

                return _maskable;
            }
        }

        private int _activeCounter;

		private void Start()
		{
			_highlighted = false;
			_moveSpeed = 0.0f;
			_animator = GetComponent<Animator>();
		}

		public void OnChained()
		{
			_highlighted = true;
			UpdateTileGfx();

			if(_animator)
			{
				_animator.SetTrigger("Chained");
			}

			PlaySelectedSFX();
		}

		public void UnChained()
		{
			_highlighted = false;
			UpdateTileGfx();

			if(_animator)
			{
				_animator.SetTrigger("Chained");
			}

			if(IsTileOnBoard())
			{
				PlayDeselectedSFX();
			}
			else
			{
				PlayDetachedSFX();
			}
		}

		private void PlaySelectedSFX()
		{
			switch (TileType) {
			case BoardTileType.PinkHeart:
				Match3Audio.PlayTileHeartSelected();
				break;

			case BoardTileType.Boomseed:
				Match3Audio.PlayTileBoomseedSelected();
				break;

			case BoardTileType.Link:
				Match3Audio.PlayTileLinkSelected();
				break;

			default:
				Match3Audio.PlayTileSelected();
				break;
			}
		}

		private void PlayDeselectedSFX()
		{
			switch (TileType) {
			case BoardTileType.PinkHeart:
				Match3Audio.PlayTileHeartDeselected();
				break;

			case BoardTileType.Boomseed:
				Match3Audio.PlayTileBoomseedDeselected();
				break;

			case BoardTileType.Link:
				Match3Audio.PlayTileLinkDeselected();
				break;

			default:
				Match3Audio.PlayTileDeselected();
				break;
			}
		}

		private void PlayDetachedSFX()
		{
			Match3Audio.PlayTileDetached();
		}

		/// <summary>
		/// Activations are counted, so overlapping requests stack. For example, two activations and
		/// then one deactivation leave the tile highlighted. The select sound plays only when the
		/// count goes from 0 to 1, and the deselect sound only when it goes from 1 to 0.
		/// </summary>
		public void SetPowerUpActive(bool inActive)
		{
			// Only Heart and Boomseed should have active states
			if(TileType != BoardTileType.PinkHeart && TileType != BoardTileType.Boomseed)
			{
				return;
			}

			if(TileModifier != TileModifierType.None)
			{
				return;
			}

			if(inActive)
			{
				if(_activeCounter == 0)
				{
					PlaySelectedSFX();
				}

				_activeCounter++;
			}
			else
			{
				if(_activeCounter == 1)
				{
					PlayDeselectedSFX();
				}

				_activeCounter = Mathf.Max(0, _activeCounter - 1);
			}

			if(_activeCounter > 0)
			{
				_highlighted = true;
			}
			else
			{
				_highlighted = false;
			}

			UpdateTileGfx();
		}

		public bool IsPowerUpType()
		{
			// Covers every enum value declared from PinkHeart through Boomseed, so it depends on
			// that declaration order.
			return (TileType >= BoardTileType.PinkHeart && TileType <= BoardTileType.Boomseed);
		}

		public bool IsSpecialType()
		{
			return (TileType >= BoardTileType.Score10 && TileType <= BoardTileType.Score50);
		}

		/// <summary>
		/// Predicts one frame of Fall without changing any state, applying the same extra
		/// acceleration step. Because y sits above its row and must shrink, a falling tile needs a
		/// negative acceleration.
		/// </summary>
		public bool WillReachFallHeight(float inFallAcceleration)
		{
			bool willReach = false;

			Vector3 targetPos = transform.localPosition;
			float targetHeight = BoardPos.row;

			if(FallDelay <= 0.0f && targetPos.y > targetHeight)
			{
				float speed = _moveSpeed + inFallAcceleration * Time.deltaTime;
				targetPos.y += speed * Time.deltaTime;
			}
			if(targetPos.y <= targetHeight)
			{
				willReach = true;
			}

			return willReach;
		}

		public bool Fall(float inFallAcceleration)
		{
			// While the delay runs, the tile counts as still falling even though it has not moved.
			if(FallDelay > 0.0f)
			{
				FallDelay -= Time.deltaTime;
				return true;
			}
			else
			{
				FallDelay = 0.0f;
			}

			Vector3 targetPos = transform.localPosition;
			float targetHeight = BoardPos.row;

			bool isFalling = true;

			if(targetPos.y > targetHeight)

			{
				_moveSpeed += inFallAcceleration * Time.deltaTime;

                targetPos.y += _moveSpeed * Time.deltaTime;

				// Make tile drift back towards board alignment
				float targetCol = BoardPos.col;
				// With the negative fall speed, both branches step x toward the column and clamp
				// at it, so the drift never overshoots.
				if(targetPos.x > targetCol)
				{
					targetPos.x = Mathf.Max(targetPos.x +  _moveSpeed * Time.deltaTime, targetCol);
				}
				else if(targetPos.x < targetCol)
				{
					targetPos.x = Mathf.Min(targetPos.x - _moveSpeed * Time.deltaTime, targetCol);
				}
			}
			// Landing snaps the tile exactly onto its slot and resets the speed, so the next fall
			// or move starts from rest.
			if(targetPos.y <= targetHeight)
			{
				targetPos.y = targetHeight;
				targetPos.x = BoardPos.col;
				isFalling = false;
				_moveSpeed = 0.0f;
			}

			// The sound fires only on the single frame the tile crosses y 7 from above.
			if(transform.localPosition.y >= 7 && targetPos.y < 7)
			{
				Match3Audio.PlayTileFallIntoView();
			}
			
			transform.localPosition = targetPos;

			return isFalling;
		}

		public bool MoveTowards(Vector3 inTarget, float inAcceleration, float scaleDownDistance, bool inDoSettledSFX = false)
		{
			bool moving = true;

			Vector3 dirVec = inTarget - transform.position;

			// The settled sound needs the tile to have been moving before this frame, so a tile
			// that arrives on its first frame stays silent.
			bool doTileSettledSFX = _moveSpeed > 0;

			_moveSpeed += inAcceleration * Time.deltaTime;

			Vector3 moveVec = dirVec.normalized * _moveSpeed * Time.deltaTime;

			float scale = 1.0f;
			if(scaleDownDistance > 0.0f)
			{
				if(dirVec.magnitude < scaleDownDistance)
				{
					// Inside scaleDownDistance the tile shrinks with its horizontal gap. For
					// example, a distance of 2.5 and an x gap of 1.25 give scale 0.5.
					scale = Mathf.Abs(dirVec.x) / scaleDownDistance;
				}
			}

			// If this frame's step would reach or pass the target, the tile snaps onto it instead
			// of overshooting.
			if(moveVec.magnitude >= dirVec.magnitude) 
			{
				transform.position = inTarget;
				moving = false;

				_moveSpeed = 0.0f;

				if(doTileSettledSFX && inDoSettledSFX)
				{
					Match3Audio.PlayTileSettled();
				}

				if(scaleDownDistance > 0.0f)
				{
					// A tile flown in with scaling ends at zero size; a tile flown without it is
					// restored to full size.
					transform.localScale = Vector3.zero;
				}
				else
				{
					transform.localScale = Vector3.one;
				}
			}
			else 
			{
				transform.position = transform.position + moveVec;

				transform.localScale = new Vector3(scale, scale, scale);
			}

			return moving;
		}

		private void Bounce()
		{
			if(_animator)
			{
				_animator.SetTrigger("Bounce");
			}
		}

		public void OnStoppedFalling()
		{
			Bounce();

			Match3Audio.PlayTileSettled();
		}

		public void ShowHint()
		{
			Bounce();

			Match3Audio.PlayTileHint();
		}

		public void Hit()
		{
			if(TileModifier != TileModifierType.None)
			{
				_hitCount += 1;
				// The modifier's integer value sets how many hits it absorbs. A value of 1 breaks
				// on the second hit; the setter then resets the count and redraws.
				if(_hitCount > (int)TileModifier)
				{
					TileModifier = TileModifierType.None;
					_hitCount = 0;
				}
			}
		}

		public void DoExplosionFX()
		{
			if(explosionPrefab != null)
			{
				var fx = GameObject.Instantiate(explosionPrefab);
				if(fx)
				{
					fx.transform.position = transform.position;
				}
			}
		}

		public static BoardTileType PickRandomStandardType()
		{
			// Random.Range with integers excludes its upper bound, so the +1 lets OrangeSun be
			// picked.
			return (BoardTileType)UnityEngine.Random.Range((int)BoardTileType.RedMushroom, (int)BoardTileType.OrangeSun + 1);
		}

		private void UpdateTileGfx()
		{
			if(_tileType != BoardTileType.Empty)
			{
				Sprite[] sprites = tileSprites;
				if(_highlighted)
				{
					sprites = tileSpriteHighlights;
				}

				// The sprite arrays are indexed by the tile type's integer value. Types outside an
				// array's range show no sprite.
				int tileTypeIndex = (int)_tileType;
				if(tileTypeIndex >= 0 && tileTypeIndex < sprites.Length)
				{
					tileSprite.sprite = sprites[tileTypeIndex];
				}
				else
				{
					tileSprite.sprite = null;
				}
			}
			else
			{
				tileSprite.sprite = null;
			}

			if(tileModifiers != null)
			{
				// All overlays are hidden first, so at most one modifier object is left visible.
				HideAllModifiers();

				if(_tileModifier != TileModifierType.None)
				{
					int modValue = (int)_tileModifier;
					if(modValue >= 0 && modValue < tileModifiers.Length)
					{
						tileModifiers[modValue].SetActive(true);
					}
					else
					{

					}
				}
			}
		}

		public void SetSortingOrder(int inOrder)
		{
			tileSprite.sortingOrder = inOrder;
		}

        public void SwitchToOffBoardTile()
        {
            if(Maskable != null)
            {
                Maskable.enabled = false;
            }
        }

        public void SwitchToOnBoardTile()
        {
            if(Maskable != null)
            {
                Maskable.enabled = true;
            }
        }

        public bool IsTileOnBoard()
        {
            // This reads the same mask flag that SwitchToOffBoardTile and SwitchToOnBoardTile set.
            if(Maskable != null && Maskable.enabled)
            {
                return true;
            }

            return false;
        }

		public void SetDim(bool inDim, float inStartAlpha, float inEndAlpha, float inDuration)
		{
			// Repeated calls with the same state do nothing. Undimming runs the fade from the end
			// alpha back to the start alpha.
			if(_isDim == inDim)
			{
				return;
			}
			_isDim = inDim;

			if(inDim)
			{
				StartCoroutine(DimOverTime(inStartAlpha, inEndAlpha, inDuration));
			}
			else
			{
				StartCoroutine(DimOverTime(inEndAlpha, inStartAlpha, inDuration));
			}
		}

		private IEnumerator DimOverTime(float inStartAlpha, float inEndAlpha, float inDuration)
		{
			float timer = 0.0f;

			// With a zero duration the loop is skipped and only the final alpha is applied.
			while(timer < inDuration)
			{
				float t = timer / inDuration;
				float alpha = Mathf.Lerp(inStartAlpha, inEndAlpha, t);
				Color tileColor = tileSprite.color;
				tileColor.a = alpha;
				tileSprite.color = tileColor;

				timer += Time.deltaTime;
				yield return null;
			}

			var tileFinalColor = tileSprite.color;
			tileFinalColor.a = inEndAlpha;
			tileSprite.color = tileFinalColor;
			yield break;
		}

        private void HideAllModifiers()
        {
            if(tileModifiers == null)
            {
                return;
            }

            for(int i = 0; i < tileModifiers.Length; ++i)
            {
                tileModifiers[i].SetActive(false);
            }
        }

	}
}
