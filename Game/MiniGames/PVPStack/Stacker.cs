using MiniGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using DG.DeInspektor.Attributes;

namespace MiniGames.PVPStack
{
	/// <summary>
	/// Responsible for the whole stacking gameplay
	/// </summary>
	public class Stacker : MonoBehaviour
	{

		//-----
		// Public
		// ------

		public Stacker.StackMode		stackMode;				// the way the stacker will move when stacking
		public bool						isOpponentStack;        // set this to true if it's an ai or opponent tower instead.

		public GameObject				frostingBag			= null;				// reference to the bag which holds the frosting. fires frosting tips down onto the cake
		public Animation				frostingBagAnim		= null;				// reference to the animation which gets played when frosting is applied
		public ParticleSystem			frostingBagFx		= null;				// reference to a particle effect for the showering frosting
		
		// layers stuff
		public CakeLayer				stackObjectPrefab		= null;				// this is the prefab we're stacking
		public float					stackObjectLength;							// this is the length (z-direction) we're stacking 
		public float					stackObjectHeight;							// the height per layer
		public float					xBounds;									// how far the layer travels from the center to either side
		public float					allowedOverhang;							// how much we can overhang between the previous layer before getting cut off

		public GameObject				bonusHeightPrefab = null;			// prefab for the score multiplier earned when beating the opponent to the top

		private int						_currentHeight	= 0;						// the current height of the stack
		private CakeLayer				_currentCakeLayer = null;					// this is the current layer being stacked
		private CakeLayer				_lastCakeLayer = null;						// this is the last stacked layer
		private float					_stackOffsetAccumulation = 0;				// accumulation of how much offset has pushed the stack out
		private bool					_dropPenalty = false;						// when a player drops, forbid dropping for a time
		private int						_comboScore = 0;							// track the combo score; every time we stack, add to it, whenever we negative stack, subtract from it


		private Queue<QueuedStack>		_queuedStackPositions = null;	// stores queued up stacking moves in case the opponent does it's move before it's this stacker's turn. only used when this is an opponent stacker

		private PVPStackGame			_game = null;								// quick access to game object


		private StackAxis				_stackAxis = StackAxis.AxisX;				// the stack axis currently in use

		private Vector3					_frostingBagOffset;							// stores the initial offset of the frosting bag from the cake layer

		public enum StackMode
		{
			SingleAxisX,
			SingleAxisZ,
			DualAxisXZ
		}

		public enum StackAxis
		{
			AxisX,
			AxisZ
		}

		private List<CakeLayer>			_allLayers		= null;						// stores all the layers (so we can clean up on the restart)
		private List<LayerMovementInfo> _layerMovements = null;						// stores the properties (color, movement speed) of each stack position
		private List<GameObject>		_bonusHeightIndicators = null;				// this is where the bonus height are shown as the flags


		/// <summary>
		/// access the layer movement info for the current layerheight.
		/// </summary>
		public LayerMovementInfo CurrentLayerMoveInfo
		{
			// Indexing by the current height throws once the height reaches TotalLayerCount, so
			// this must not be read after the last layer has stacked.
			get { return _layerMovements[_currentHeight]; }
		}

		/// <summary>
		/// how many layers are in the full stack?
		/// </summary>
		public int TotalLayerCount
		{
			get { return _layerMovements.Count; }
		}

		/// <summary>
		/// current layer count
		/// </summary>
		public int StackHeight
		{
			get { return _currentHeight; }
		}

		/// <summary>
		/// current world-space height of the stack
		/// </summary>
		public float StackWorldHeight
		{
			get { return transform.position.y + (_currentHeight * stackObjectHeight); }
		}

		/// <summary>
		/// camera should track as it rises - this caps off at 3 layers, so it doesn't go too high in free play mode
		/// </summary>
		public float StackCameraWorldHeight
		{
			get
			{
				float heightOffset = 0f;
				// The camera offset grows only over the first three layers, so from the third
				// layer on the camera follows the stack top with a fixed three-layer lag.
				if (_currentHeight < 3)
				{
					heightOffset -= _currentHeight * stackObjectHeight;
				}
				else
				{
					heightOffset -= 3 * stackObjectHeight;
				}

				return StackWorldHeight + stackObjectHeight + heightOffset;
			}
		}

		/// <summary>
		/// we want to track the offset better, because we don't want to Mathf.abs it, as we need the final stack accuracy value to be a float so we get the right rounding
		/// </summary>
		public float LastStackOffset
		{
			get
			{
				return _stackAxis == StackAxis.AxisX ? _lastCakeLayer.transform.localPosition.x : _lastCakeLayer.transform.localPosition.z;
			}
		}

		/// <summary>
		/// returns the current "offset" accumulation value, which measures how accurate the player has been when ""overhanging""
		/// </summary>
		public float StackAccuracy
		{
			get
			{
				// With no layers the accuracy is 999, so an empty stack always counts as the least
				// accurate; otherwise it is the mean offset, e.g. offsets 0.2, 0.4, 0.0 give 0.2.
				if (_currentHeight <= 0)
				{
					return 999f;
				}
				else
				{
					return _stackOffsetAccumulation / (float)_currentHeight;
				}
			}
		}

		/// <summary>
		/// get the current combo score.
		/// </summary>
		public int StackComboScore
		{
			get { return _comboScore; }
		}

		private void Start()
		{
			_game = MiniGameBase<PVPStackGame, PVPStackData>.instance;
			_frostingBagOffset = frostingBag.transform.localPosition;
			
			InitStacker();
		}

		private void InitStacker()
		{
			_currentHeight = 0;
			_comboScore = 0;
			_currentCakeLayer = null;
			_lastCakeLayer = null;
			_allLayers = new List<CakeLayer>();
			_stackOffsetAccumulation = 0;

			_queuedStackPositions = new Queue<QueuedStack>();
		}

		private void Update()
		{
			if (isOpponentStack)
			{
				UpdateForOpponent();
			}
			else
			{
				UpdateForPlayer();
			}
		}

		/// <summary>
		/// update the state of this stack from the player input point of view
		/// </summary>
		private void UpdateForPlayer()
		{
			bool inputDown = false;

			// read input
			if (!_dropPenalty)
			{
				if (Input.GetMouseButtonDown(0) &&
					!UIUtils.InputOverUI)
				{
					inputDown = true;
				}
			}


			// stack
			if (inputDown && _currentCakeLayer != null)
			{
				// stop tweening coded to current cake layer
				_currentCakeLayer.transform.DOKill(false);

				// should it stack?
				bool canCurrentLayerStack = false;
				// The first layer has nothing beneath it, so it always stacks wherever it stops.
				if (_lastCakeLayer == null)
				{
					canCurrentLayerStack = true;
				}
				else if (!IsCurrentLayerOverhanging())
				{
					canCurrentLayerStack = true;
				}

				// handle hit or drop
				if (canCurrentLayerStack)
				{
					// check for combo streaks
					if (CheckForStackCombo())
					{
						AddComboScore();
					}
					else
					{
						ClearComboStreak();
					}

					DoFrostingFx();

					_allLayers.Add(_currentCakeLayer);
					
					Vector3 localPos = _currentCakeLayer.transform.localPosition;
					// Accuracy adds the absolute distance from the stacker centre on the active
					// axis, not from the layer below.
					_stackOffsetAccumulation += Mathf.Abs(_stackAxis == StackAxis.AxisX ? localPos.x : localPos.z);

					_lastCakeLayer = _currentCakeLayer;
					_currentCakeLayer = null;
					_currentHeight++;
                    
                    // The height is raised before the game is told, so the game's handler already
                    // sees the new StackHeight.
                    _game.OnPlayerStackedLayer();

					// start next game layer
					if (_currentHeight < TotalLayerCount)
					{
						StartNextLayer();
					}
				}
				else
				{
					SubtractComboScore();
					_game.OnPlayerDropped();

					// handle dropping
					StartCoroutine(DropLayer());
				}
			}
		}

		/// <summary>
		/// offset is small enough that this qualifies as a combo
		/// </summary>
		/// <returns></returns>
		private bool CheckForStackCombo()
		{
			// The combo test reads the offset from the stacker centre on the active axis.
			Vector3 localPos = _currentCakeLayer.transform.localPosition;
			float stackOffset = Mathf.Abs(_stackAxis == StackAxis.AxisX ? localPos.x : localPos.z);

			return stackOffset <= MiniGameBase<PVPStackGame, PVPStackData>.data.comboDistance;
		}

		/// <summary>
		/// add combo score and send event to hype HUD to say "great stack"
		/// </summary>
		private void AddComboScore()
		{
			_comboScore++;	

			if (isOpponentStack)
			{
				_game.OnOpponentComboScoreChange(1);
			}
			else
			{
				_game.OnPlayerComboScoreChange(1);
			}
		} 
		/// <summary>
		/// subtract combo score and send event to hype HUD to say "bad stack"
		/// </summary>
		private void SubtractComboScore()
		{
			_comboScore--;

			if (isOpponentStack)
			{
				_game.OnOpponentComboScoreChange(-1);
			}
			else
			{
				_game.OnPlayerComboScoreChange(-1);
			}
		}		

		/// <summary>
		/// send a neutral event to tell hype listeners that the combo streak has been broken
		/// </summary>
		private void ClearComboStreak()
		{
			// still need to inform listeners about updating, so artificially zero out
			if (isOpponentStack)
			{
				_game.OnOpponentComboScoreChange(0);
			}
			else
			{
				_game.OnPlayerComboScoreChange(0);
			}
		}

		/// <summary>
		/// determine whether the current cake layer is hanging over the edge (meaning it will fall if we drop it at its current position)
		/// </summary>
		/// <returns>whether or not the current layer is hanging to far over the edge</returns>
		private bool IsCurrentLayerOverhanging()
		{
			bool result = true;

			// get difference between last layer and current layer
			float hangover;
			if (_stackAxis == Stacker.StackAxis.AxisX)
			{
				hangover = Mathf.Abs(_lastCakeLayer.transform.localPosition.x - _currentCakeLayer.transform.localPosition.x);
			}
			else // AxisZ
			{
				hangover = Mathf.Abs(_lastCakeLayer.transform.localPosition.z - _currentCakeLayer.transform.localPosition.z);
			}

			// check if overhang is still smaller than the allowed overhang	
			float totalOverhangAllowed = stackObjectLength * CurrentLayerMoveInfo.layerSize * allowedOverhang;		
			// The allowed overhang scales with layer size, e.g. length 2, size 0.5,
			// allowedOverhang 0.4 give 0.4; a hangover exactly equal to the limit still counts as
			// stacked.
			if (hangover <= totalOverhangAllowed)
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// update the stack node when it's the opponent's turn (e.g. just process queued moves)
		/// </summary>
		private void UpdateForOpponent()
		{
			if (!_dropPenalty)
			{
				// Queued moves wait for a moving layer (none while a new one is in its spawn delay).
				if (_queuedStackPositions.Count > 0 && _currentCakeLayer != null)
				{
					QueuedStack queuedStack = _queuedStackPositions.Peek();
					Vector3 currentPos = _currentCakeLayer.transform.localPosition;
					float currentOffset = _stackAxis == StackAxis.AxisX ? currentPos.x : currentPos.z;

					// match on the active axis only - they don't stack in diagonal directions

					// stack
					if (queuedStack.stackType == QueuedStackType.Stack)
					{
						// A queued stack waits until the local layer passes within 0.1 of the
						// recorded offset on the active axis, so replayed moves land at the time
						// the layer actually reaches that spot.
						if (Mathf.Abs(queuedStack.stackPos - currentOffset) < 0.1f)
						{
							// The height passed to ForceStack is never read.
							ForceStack(0, queuedStack.stackPos);
							_queuedStackPositions.Dequeue();
						}
					}
					else if (queuedStack.stackType == QueuedStackType.Drop)
					{
						// drop only if it's currently overhanging
						bool shouldCurrentLayerDrop = IsCurrentLayerOverhanging();
						if (shouldCurrentLayerDrop)
						{
							_currentCakeLayer.transform.DOKill(false);

							// do dropping
							SubtractComboScore();
							StartCoroutine(DropLayer());
							_queuedStackPositions.Dequeue();
						}

					}
				}
			}
		}

		/// <summary>
		/// if the player or oppoonent messes up and drops a slice
		/// </summary>
		/// <returns></returns>
		IEnumerator DropLayer()
		{
			// The penalty blocks input and queued moves for 2 seconds in all: 0.5 before the
			// falling layer is destroyed and 1.5 after.
			_dropPenalty = true;


			// store a reference to the falling layer

			CakeLayer fallingLayer = _currentCakeLayer;
			_currentCakeLayer = null;

			// unparent the broken pieces from the stacker


			GameObject fallingPieces = fallingLayer.brokenCakeLayer;
				  // The broken pieces are detached before the layer is destroyed so they survive
				  // it and can fade out; they are destroyed a second after the next layer starts.
				  fallingPieces.transform.parent = null;

			// scale up scale of pieces so they match the layer's cake
			Vector3 localScale = fallingPieces.transform.localScale;
			// Iterating a Transform covers only its direct children, so the self check never
			// matches; each child takes the parent's scale, and the parent is then reset to one so
			// the overall size stays the same.
			foreach (Transform fallingPiece in fallingPieces.transform)
			{
				if (fallingPiece != fallingPieces.transform)
				{
					fallingPiece.localScale = localScale;
				}
			}
			fallingPieces.transform.localScale = Vector3.one;			

			// Dropping needs a layer beneath; for the first layer _lastCakeLayer is still null at
			// this point.
			fallingLayer.DropCakeLayer(_lastCakeLayer.transform);

			// tell the game where the drop happened (for score fx in hype)
			if (!isOpponentStack)
			{
				_game.OnPlayerStackFall(fallingLayer.transform.position);
			}
			else
			{
				_game.OnOpponentStackFall(fallingLayer.transform.position);
			}

			// wait briefly before removing the falling layer
			yield return new WaitForSeconds(0.5f);

			Destroy(fallingLayer.gameObject);

			yield return new WaitForSeconds(1.5f);

			_dropPenalty = false;
			// If StopStack ran during the penalty, no new layer is started, but the pieces are
			// still cleaned up.
			if (this.enabled)
			{
				StartNextLayer();
			}

			// wait for the cake pieces to fade away
			yield return new WaitForSeconds(1f);

			Destroy(fallingPieces);
		}


		/// <summary>
		/// start a match. call this once the game object is enabled so we can then start chopping layers
		/// </summary>
		public void BeginStack(List<LayerMovementInfo> inMovements)
		{
			// base the gameplay on the total movepatters
			_layerMovements	= inMovements;

			// start next game layer
			this.enabled = true;
			StartNextLayer();

			// fire up frosting bag for first drop
			if (frostingBag)
			{
				frostingBag.transform.localPosition = _frostingBagOffset;
				frostingBag.SetActive(true);
			}
		}

		/// <summary>
		/// stop a match halfway through (because the player closed the game). call this once the game object is disabled - this stops us from progressing stacking
		/// </summary>
		public void StopStack()
		{
			// StopStack destroys only the moving layer; stacked layers remain until ClearStack.
			if (_currentCakeLayer)
			{
				Destroy(_currentCakeLayer.gameObject);
				_currentCakeLayer = null;
			}

			// turn off the frosting bag after a short delay
			StartCoroutine(DisableFrostingDelayed());

			// stop stacker progression
			this.enabled = false;
		}

		private IEnumerator DisableFrostingDelayed()
		{
			yield return new WaitForSeconds(1f);

			if (frostingBag)
			{
				frostingBag.SetActive(false);
			}
		}


		/// <summary>
		/// use this wrapper to do the next layer, so it can be a coroutine with a small delay, particularly on the first drop yo make sure the frosting bag has moved into view first
		/// </summary>
		public void StartNextLayer()
		{
			StartCoroutine(DoNextLayer());
		}

		IEnumerator DoNextLayer()
		{
			// The short delay gives the frosting bag time to move into view before the first layer
			// appears; the enabled check after it stops a layer from spawning once StopStack has
			// run.
			yield return new WaitForSeconds(0.15f);

			if (!this.enabled)
			{
				yield break;
			}
			// Direction only matters in the single-axis modes; dual-axis mode picks its start side
			// from the chosen axis, so spawnSide is ignored there.
			bool spawnOnLeft = CurrentLayerMoveInfo.spawnSide == Direction.Left;

			// decide how to move layer
			float layerStartX = xBounds, layerEndX = -xBounds;
			if (stackMode == StackMode.SingleAxisX)
			{
				_stackAxis = StackAxis.AxisX;
				layerStartX = spawnOnLeft ? -xBounds : xBounds;
			}
			else if (stackMode == StackMode.SingleAxisZ)
			{
				_stackAxis = StackAxis.AxisZ;
				layerStartX = spawnOnLeft ? -xBounds : xBounds;
			}
			else if (stackMode == StackMode.DualAxisXZ)
			{
				// randomise the axis they're moving in; adapt the reference point
				_stackAxis = UnityEngine.Random.value > 0.5f ? StackAxis.AxisX : StackAxis.AxisZ;
				// In dual-axis mode X layers always start at -xBounds and Z layers at +xBounds,
				// whatever spawnSide says.
				layerStartX = (_stackAxis == StackAxis.AxisX) ? -xBounds : xBounds;
			}
			
			layerEndX = -layerStartX;

			// create a new layer 
			CakeLayer stackedLayer = CakeLayer.Instantiate(stackObjectPrefab, transform);
			stackedLayer.SetupCakeLayer(CurrentLayerMoveInfo.layerType, CurrentLayerMoveInfo.cakeColor, CurrentLayerMoveInfo.frostingColor);

			GameObject stackObj = stackedLayer.gameObject;
			if (_stackAxis == StackAxis.AxisX)
			{
				stackObj.transform.localPosition = new Vector3(layerStartX, _currentHeight * stackObjectHeight, 0);
			}
			else if (_stackAxis == StackAxis.AxisZ)
			{
				stackObj.transform.localPosition = new Vector3(0, _currentHeight * stackObjectHeight, layerStartX);
			}


			// move the layer to the opposite side
			float layerSpeed = CurrentLayerMoveInfo.layerSpeed;
			if (_stackAxis == StackAxis.AxisX)
			{
				// Tween duration is one full crossing, e.g. xBounds 3 and layerSpeed 4 give 6 / 4
				// = 1.5 seconds per pass; a layerSpeed of zero gives an infinite duration.
				stackObj.transform.DOLocalMoveX(layerEndX, xBounds * 2 / layerSpeed).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
			}
			else if (_stackAxis == StackAxis.AxisZ)
			{
				stackObj.transform.DOLocalMoveZ(layerEndX, xBounds * 2 / layerSpeed).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
			}


			// set proper scale for layer
			float layerSize = CurrentLayerMoveInfo.layerSize;
			// Layer size scales X and Z while Y stays 1, so stackObjectHeight per layer holds for
			// every size.
			stackObj.transform.localScale = new Vector3(layerSize, 1, layerSize);

			_currentCakeLayer = stackedLayer;
		}

		/// <summary>
		/// clear up all layers ready for the next game
		/// </summary>
		public void ClearStack()
		{
			// remove cake layers
			foreach (CakeLayer layer in _allLayers)
			{
				Destroy(layer.gameObject);
			}
			// The layer list is set to null and then rebuilt by InitStacker, so _allLayers is
			// never left null once ClearStack returns.
			_allLayers = null;

			// remove current layer
			if (_currentCakeLayer != null)
			{
				Destroy(_currentCakeLayer.gameObject);
			}
			_currentCakeLayer = null;

			// clear movements
			_layerMovements = null;

			// clear queues
			_queuedStackPositions.Clear();

			// reinit game
			InitStacker();
		}


		/// <summary>
		/// move all the layers to stack up. debug function called from inspector to display the accuracy visually
		/// </summary>
		[DeMethodButton]
		private void RestackToShowAccuracy()
		{
			float accumulation = 0;
			for (int l = 0; l < _allLayers.Count; l++)
			{
				Vector3 pos = _allLayers[l].transform.localPosition;
				accumulation += Mathf.Abs(pos.x);
				pos.x = accumulation;

				_allLayers[l].transform.localPosition = pos;
			}
		}

		/// <summary>
		/// forces a stack when the current layer is in a certain position. this is the opponent forcing a move, so it will keep its relative position to the opponent
		/// </summary>
		/// <param name="inHeight">the player's height measurement</param>
		/// <param name="inOffset">the player's offset measurement</param>
		public void ForceStack(int inHeight, float inOffset)
		{
			// stop tweening coded to current cake layer
			_currentCakeLayer.transform.DOKill(false);

			// force the layer to land and manually stack it, even if there's overhang
			Vector3 currentLayerPos = _currentCakeLayer.transform.localPosition;
			// The opponent's recorded offset is replayed on the active axis.
			if (_stackAxis == StackAxis.AxisX)
			{
				currentLayerPos.x = inOffset;
			}
			else
			{
				currentLayerPos.z = inOffset;
			}
			_currentCakeLayer.transform.localPosition = currentLayerPos;

			// check for combo streaks
			if (CheckForStackCombo())
			{
				AddComboScore();
			}
			else
			{
				ClearComboStreak();
			}

			DoFrostingFx();

			// full copy of other logic

			_allLayers.Add(_currentCakeLayer);

			Vector3 localPos = _currentCakeLayer.transform.localPosition;
			_stackOffsetAccumulation += Mathf.Abs(_stackAxis == StackAxis.AxisX ? localPos.x : localPos.z);

			_lastCakeLayer = _currentCakeLayer;
			_currentCakeLayer = null;
			_currentHeight++;

			_game.OnOpponentStackedLayer();

			// start next game layer
			if (_currentHeight < TotalLayerCount)
			{
				StartNextLayer();
			}
		}

		/// <summary>
		/// queue a qued up stacker position. used when the opponent does a move before it's my turn
		/// </summary>
		/// <param name="inPos">the stacking position of the slice (how far along the stacker's active axis)</param>
		public void QueueStackPosition(float inPos)
		{
			QueuedStack queuedStack = new QueuedStack(QueuedStackType.Stack, inPos);
			_queuedStackPositions.Enqueue(queuedStack);
		}

		/// <summary>
		/// indicate that the player has dropped in the queue
		/// </summary>
		public void QueueDropped()
		{
			QueuedStack queuedStack = new QueuedStack(QueuedStackType.Drop, 0);
			_queuedStackPositions.Enqueue(queuedStack);
		}

		public enum QueuedStackType
		{
			Stack,
			Drop
		}

		public class QueuedStack
		{
			public QueuedStackType stackType;
			public float stackPos;
			public QueuedStack(QueuedStackType inType, float inPos)
			{
				this.stackType = inType;
				this.stackPos = inPos;
			}
		}


		/// <summary>
		/// get the current frosting color, for us when telling this stacker's hype HUD to spawn in more holograph icons (to match the cake color)
		/// </summary>
		/// <returns>the color of the frosting</returns>
		public Color GetCurrentFrostingColor()
		{
			return CurrentLayerMoveInfo.frostingColor;
		}

		/// <summary>
		/// get the current cake color
		/// </summary>
		/// <returns>the color of the cake</returns>
		public Color GetCurrentCakeColor()
		{
			return CurrentLayerMoveInfo.cakeColor;
		}

		/// <summary>
		/// spawn the frosting and play the frosting sound
		/// </summary>
		private void DoFrostingFx()
		{
			// make top visible
			_currentCakeLayer.ShowFrosting();

			// play frosting bag animation and shower
			if (frostingBag)
			{
				Sequence mySequence = DOTween.Sequence();

				// The bag first drops to one layer above the landed layer, then after a 0.15
				// second pause moves to one layer above the new stack top.
				Vector3 frostingBagStart = _currentCakeLayer.transform.position + _frostingBagOffset;
						frostingBagStart.y += stackObjectHeight;

				Vector3 frostingBagEnd = transform.position + _frostingBagOffset;
						// StackHeight is read before _currentHeight is incremented, so
						// (StackHeight + 1) is the height of the landed layer's top.
						frostingBagEnd.y += (StackHeight + 1) * stackObjectHeight;

				mySequence.Append(frostingBag.transform.DOMove(frostingBagStart, 0.1f).SetEase(Ease.OutQuad))
						  .AppendInterval(0.15f)
						  .Append(frostingBag.transform.DOMove(frostingBagEnd, 0.25f).SetEase(Ease.OutQuad));

				if (frostingBagAnim)
				{
					frostingBagAnim.Play();
				}



				// For particles, gather all particle systems under this selected bag and replace color
				ParticleSystem[] pcSystems = frostingBagFx.gameObject.GetComponentsInChildren<ParticleSystem>(true);
				for (int i=0;i<pcSystems.Length;i++)
				{
					// change system color
					var pcSystem = pcSystems[i];
					var colorMain = pcSystem.main;
					// Every particle system under the effect is recoloured to the current layer's
					// frosting colour before it emits, so the shower matches the cake.
					colorMain.startColor = CurrentLayerMoveInfo.frostingColor;

					// emit any burst-type particles
					CoreParticleSystemExtensions.EmitBursts(pcSystem, this);
				}
			}
			
			// audio: frosting bag
			PVPStackAudio.PlayFrostingBag();
		}
	}
}
