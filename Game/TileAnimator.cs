/*
 * Animates a tile through a timed state machine on each click: it rises by its BoxCollider height,
 * turns 90 degrees about y, then lowers back. Update dispatches to one handler per state, and each
 * handler chains to the next when its timer runs out. Clicks during the rise or turn queue one
 * extra 90-degree turn, and a click while lowering reverses back into a rise. SetState plays the
 * matching lift, rotate or drop sound.
 */
using UnityEngine;
using MiniGames.Overflow;
using DG.Tweening;

public class TileAnimator : MonoBehaviour
{
	private enum TileAnimationState
	{
		None,
		Rise,
		Rotate,
		Lower,
	};

	public static float AnimationRiseTime = 0.125f;
	public static float AnimationRotateTime = 0.25f;

	public GameObject tileGFX;
	public AnimationCurve verticalMovementCurve;

	private TileAnimationState _state;
	private float _animTimer;
	private bool _queueRotation;

	private Vector3 _animLoweredPos;
	private Vector3 _animRaisedPos;
	private Vector3 _animStartDir;
	private Vector3 _animEndDir;

	BoxCollider _boxCollider;

	public bool IsMoving()
	{
		// Lower counts as not moving, so callers treat the tile as settled once it starts
		// descending.
		return (_state != TileAnimationState.None && _state != TileAnimationState.Lower);
	}

	void Start()
	{	
		// Silent initial state, so no sound plays on load.
		SetState(TileAnimationState.None, false);

		_animTimer = 0.0f;
		_queueRotation = false;

		_boxCollider = GetComponent<BoxCollider>();
	}
	
	void Update()
	{
		switch(_state)
		{
		case TileAnimationState.Rise:
			UpdateStateRise();
			break;
		case TileAnimationState.Rotate:
			UpdateStateRotate();
			break;
		case TileAnimationState.Lower:
			UpdateStateLower();
			break;
		}
	}
	
	void UpdateStateRise()
	{
		_animTimer -= Time.deltaTime;
		if(_animTimer <= 0.0f)
		{
			tileGFX.transform.position = _animRaisedPos;
			tileGFX.transform.eulerAngles = _animStartDir;
			SetState(TileAnimationState.Rotate);
			_animTimer = AnimationRotateTime;
		}
		else
		{
			// This is the elapsed fraction 0..1 of the rise, reshaped by verticalMovementCurve
			// before the height is interpolated.
			float percComplete = 1.0f - _animTimer / AnimationRiseTime;
			percComplete = verticalMovementCurve.Evaluate(percComplete);

			Vector3 animPos = _animLoweredPos + (_animRaisedPos - _animLoweredPos) * percComplete;
			tileGFX.transform.position = animPos;
			tileGFX.transform.eulerAngles = _animStartDir;
		}
	}

	void UpdateStateRotate()
	{
		_animTimer -= Time.deltaTime;
		if(_animTimer <= 0.0f)
		{
			tileGFX.transform.position = _animRaisedPos;
			tileGFX.transform.eulerAngles = _animEndDir;
			// _queueRotation is a bool, so any number of clicks during one rise or turn adds at
			// most one extra turn.
			if(_queueRotation)
			{
				SetState(TileAnimationState.Rotate);
				_animTimer = AnimationRotateTime;
				_animStartDir = _animEndDir;
				_animEndDir.y += 90.0f;
				_queueRotation = false;
			}
			else
			{
				SetState(TileAnimationState.Lower);
				_animTimer = AnimationRiseTime;
			}
		}
		else
		{
			float percComplete = 1.0f - _animTimer / AnimationRotateTime;
						
			// Euler angles are lerped component by component, so y moves linearly from its start
			// value to start+90.
			tileGFX.transform.eulerAngles = Vector3.Lerp(_animStartDir, _animEndDir, percComplete);
			tileGFX.transform.position = _animRaisedPos;
		}
	}
	
	void UpdateStateLower()
	{
		_animTimer -= Time.deltaTime;
		if(_animTimer <= 0.0f)
		{
			tileGFX.transform.position = _animLoweredPos;
			tileGFX.transform.eulerAngles = _animEndDir;
			SetState(TileAnimationState.None);
		}
		else
		{
			float percComplete = 1.0f - _animTimer / AnimationRiseTime;
			percComplete = verticalMovementCurve.Evaluate(percComplete);
			
			Vector3 animPos = _animRaisedPos + (_animLoweredPos - _animRaisedPos) * percComplete;
			tileGFX.transform.position = animPos;
			tileGFX.transform.eulerAngles = _animEndDir;
		}
	}

	void OnClick()
	{
		Rotate();
	}

	void Rotate()
	{
		if(_state == TileAnimationState.None)
		{
			// Start and end poses are captured only here, from the tile's current transform.
			_animLoweredPos = tileGFX.transform.position;
			_animRaisedPos = new Vector3(_animLoweredPos.x, _animLoweredPos.y + _boxCollider.size.y, _animLoweredPos.z);

			_animStartDir = tileGFX.transform.eulerAngles;
			_animEndDir = new Vector3(_animStartDir.x, _animStartDir.y + 90.0f, _animStartDir.z);

			SetState(TileAnimationState.Rise);
			_animTimer = AnimationRiseTime;
			_queueRotation = false;
		}
		else if(_state == TileAnimationState.Rise || _state == TileAnimationState.Rotate)
		{
			_queueRotation = true;
		}
		else if(_state == TileAnimationState.Lower)
		{
			SetState(TileAnimationState.Rise);
			// Mirrors the remaining lower time into elapsed rise time: with a rise time of 0.125
			// and 0.05 left to lower, the rise restarts with 0.075 left, i.e. 40% through.
			_animTimer = AnimationRiseTime - _animTimer;

			// The reversed rise keeps the finished orientation and targets a further 90 degrees.
			_animStartDir = _animEndDir;
			_animEndDir.y += 90.0f;
		}
	}

	void SetState(TileAnimationState inState, bool playAudio = true)
	{
		_state = inState;

		if(playAudio)
		{
            switch(_state)
            {
            case TileAnimationState.Rise:
                OverflowAudio.PlayTileLift();
                break;
            case TileAnimationState.Lower:
                OverflowAudio.PlayTileDrop();
                break;
            case TileAnimationState.Rotate:
                OverflowAudio.PlayTileRotate();
                break;
            }
		}
	}
}
