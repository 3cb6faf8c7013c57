using UnityEngine;

namespace MiniGames.PhantomRunner
{
	/// <summary>
	/// Opens once per enable when a single continuous drag turns more than minCircledDegrees around
	/// the chest, then emits the gem reward.
	/// </summary>
	public class TreasureChest : MonoBehaviour
	{
		private PhantomRunGameManager _game;
		private Camera _gameCamera;
		private Vector3 _prevLocalPos;
		[SerializeField]
		private float _totalAngle;
		private bool _wasCircling;

		public bool opened;

		[Header("Gem Rewards")]
		public GemEmitter gemEmitter;
		public int gemReward;
		public float gemEmitRate;
		public float gemEmitDelay;
		public bool gemShowFlashup = true;

		[Header("Circle Interaction")]
		public float minCircledDegrees					= 300.0f;
		public float detectDistance							= 5.0f;

		public Animator chestAnimator;

		private void OnEnable()
		{
			// Resetting here lets a re-enabled chest be circled and opened again.
			_prevLocalPos			= Vector3.zero;
			_totalAngle				= 0.0f;
			opened						= false;
		}

		private void Start()
		{
			_game																		= PhantomRunGameManager.instance;

			if(_game && _game.gameCamera)
			{
				_gameCamera														= _game.gameCamera.GetComponent<Camera>();
			}
			// A balance definition, when found, overrides the inspector gemReward; otherwise the
			// inspector value stays.
			MiniGameBalanceDef gemRewardDef 				= MiniGameBalanceChartData.GetDefWithDefID("20418", true);
			if (gemRewardDef != null)
			{
				gemReward		 															= gemRewardDef.Int;
			}
		}
		
		private void Update()
		{
			if (opened)
				return;
			
			if (!_game.input.enabled || _game.IsPaused())
				return;
			
			var touchPos					= Vector3.zero;
			var isTouching 				= false;
			if (Input.GetMouseButton(0))
			{
				var n																	= Vector3.forward;
				var p																	= new Plane(n, transform.position);
				var r																	= _gameCamera.ScreenPointToRay(Input.mousePosition);
				float enter;
				if (p.Raycast(r, out enter))
				{
					touchPos														= r.GetPoint(enter);
				}

				if (Vector3.Distance(touchPos, transform.position) <= detectDistance)
				{
					isTouching													= true;
				}

			}
			if (isTouching)
			{
				var localPosToChest	= transform.InverseTransformPoint(touchPos);

				if (!_wasCircling)
				{
					// Seeds the previous point on the first touching frame so the first step adds
					// zero rather than an angle from a stale position.
					_prevLocalPos												= localPosToChest;
				}

				// Each frame adds a signed step within -180 to 180 degrees around the chest's
				// local forward axis.
				var angle							= AngleSigned(_prevLocalPos.normalized, localPosToChest.normalized, Vector3.forward);
				_totalAngle						+= angle;
				_prevLocalPos					= localPosToChest;
				
				_wasCircling					= true;
			}
			else
			{
				// Lifting the finger or leaving detectDistance discards the progress, so the
				// circle must be one unbroken drag.
				_totalAngle						= 0;
				_wasCircling					= false;
			}
			// Abs lets either direction count; with the default 300, about five-sixths of a loop
			// opens the chest.
			if (Mathf.Abs(_totalAngle) > minCircledDegrees)
			{
				OnCircled();
				_totalAngle						= 0;
				_wasCircling					= false;
			}
		}


		private void OnCircled()
		{
			if (chestAnimator)
			{
				chestAnimator.SetTrigger("Open");
			}
			opened									= true;
			PhantomRunAudio.PlayTreasureChestOpen();
			EmitGems();
		}

		private float AngleSigned(Vector3 inVector1, Vector3 inVector2, Vector3 inNormal)
		{
			// 'vector angle' gives the unsigned angle between the vectors.
			var vectorAngle				= Vector3.Angle(inVector1, inVector2);

			// Vector3.Cross gives a vector at right angles to the original vectors,
			// pointing either along the normal or against it. Its dot product with the
			// normal is greater than zero if in the same direction as normal,
			// less than zero if in the opposite direction.
			// Its sign therefore turns "vector angle" into a signed equivalent of Vector3.Angle

			var sign							= Mathf.Sign(Vector3.Dot(Vector3.Cross(inVector1, inVector2), inNormal));
			return vectorAngle * sign;
		}

		private void EmitGems()
		{
			if (gemEmitter)
			{
				gemEmitter.StartEmitter(gemReward, gemEmitRate, gemEmitDelay, gemShowFlashup);
				PhantomRunAudio.PlayTreasureChestGems(gemEmitDelay);
			}
		}
	}
}
