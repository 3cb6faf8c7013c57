/*
 * Drives the player's pet in the mini-game. CreatePet picks and spawns the pet avatar, and its
 * PetCreateDone callback parents it under petNode and caches its animator and material; the other
 * methods check those before use. Update turns the pet toward its per-frame movement and feeds a
 * smoothed MoveSpeed to the pet animator. Enemy trigger contacts go through HitByEnemy, which
 * lowers Health, reports to PhrenzyGame and starts a cooldown during which the hit trigger volume
 * stays off until Update counts it down. Gesture, attack, startle and success calls only spawn
 * indicators or set animator triggers.
 */
#region USING_DIRECTIVES

using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

#endregion // USING_DIRECTIVES

namespace MiniGames.PhantomPhrenzy
{
	/************************************************************************************************************************/
	public class PhrenzyPlayer : MonoBehaviour
	{
		/************************************************************************************************************************/

		public Transform        petNode;
		public Transform        cameraNode;
		public GameObject       hitTriggerVolume;
		/// <summary>
		/// Turn rate in degrees per second; Update converts it to radians per frame, so at 360 and
		/// 60 fps the pet turns at most 6 degrees a frame.
		/// </summary>
		public float            rotationSpeed       = 360;
		public float            indicatorHeight     = 1.5f;

		/// <summary>
		/// Looked up through EnumListAttribute.EnumValueToIndex, so the entries must follow the
		/// order of GestureTypes.
		/// </summary>
		[EnumList( typeof( GestureTypes ), 0.35f )]
		public GameObject[]     gestureIndicatorPrefabs;

		[Header( "FX" )]
		public ParticleSystem   hitPointFx;
		public ParticleSystem   attackFx;

		/// <summary>
		/// Only its alpha drives the hurt pulses, as the first peak; PetCreateDone writes this
		/// color with alpha zero into _DirtyColor.
		/// </summary>
		public Color            hurtColor;
		/// <summary>
		/// Number of fade-up and fade-down pulses after a non-fatal hit; zero appends no tweens.
		/// </summary>
		public int              hurtColorPulseCount;
		/// <summary>
		/// Total seconds for all pulses together; each single fade lasts duration / count / 2.
		/// </summary>
		public float            hurtColorDuration;

		/************************************************************************************************************************/

		public int Health            { get; set; }

		/************************************************************************************************************************/

		Animator                _animator;
		ActorBase               _pet;
		Animator                _petAnimator;
		Vector3                 _lastPetPos;
		Quaternion              _lastPetDir;
		Material                _petMaterial;
		/// <summary>
		/// Gesture indicators still alive, oldest first; OnGestureComlpeted keeps at most three.
		/// </summary>
		Queue<GameObject>       _lastGestureFx;
		Vector3                 _targetForward;

		/// <summary>
		/// Seconds left in the hit cooldown; while positive the hit trigger volume stays off.
		/// </summary>
		float                   hitTimer;

		/************************************************************************************************************************/
		PhrenzyGame             _game;
		
		/************************************************************************************************************************/

		void Start()
		{
			// HitByEnemy calls _game without a null check, so PhrenzyGame.instance must exist by
			// this Start.
			_game = PhrenzyGame.instance;
		
			_animator = GetComponent<Animator>();

			_lastGestureFx = new Queue<GameObject>();
			
		}
		
		/************************************************************************************************************************/

		void Update()
		{
			if ( _pet != null ) {
				Vector3 petPos  = _pet.transform.position;
				Vector3 petMove = petPos - _lastPetPos;
                // Speed in units per second from this frame's displacement, capped at 2.5 next;
                // e.g. 0.05 units over 0.02 s gives exactly 2.5.
                float moveSpeed = ( petMove.magnitude / Time.deltaTime ) * 1;
                moveSpeed = Mathf.Min( moveSpeed, 2.5f );

				_targetForward = petMove;

				// The pet turns toward the way it moved this frame; the zero magnitude delta keeps
				// the forward vector's length unchanged.
				_pet.transform.forward = Vector3.RotateTowards( _pet.transform.forward, _targetForward, rotationSpeed * Time.deltaTime * Mathf.Deg2Rad, 0 );

				Quaternion rotation = _pet.transform.rotation;
				float rotationAngle = Quaternion.Angle ( rotation, _lastPetDir );
				float angularSpeed = rotationAngle / Time.deltaTime;
				// Turning alone also drives the walk blend: angular speed from 0 to 30 degrees per
				// second maps onto 0 to 0.35, e.g. 15 deg/s gives 0.175 and anything above 30
				// gives 0.35.
				float turnSpeed     = Mathf.Lerp( 0.0f, 0.35f, Mathf.Clamp01( ( angularSpeed / 30.0f ) ) ); 

				if ( _petAnimator ) {
					float targetSpeed   = Mathf.Max( moveSpeed, turnSpeed );
					float currSpeed     = _petAnimator.GetFloat( "MoveSpeed" );
					// Eases toward the larger of the two speeds at 4 per second, so rising from 0
					// to 2.5 takes about 0.625 s instead of snapping.
					float newSpeed      = Mathf.MoveTowards( currSpeed, targetSpeed, Time.deltaTime * 4 );
					_petAnimator.SetFloat( "MoveSpeed", newSpeed );
				}

				// Stored after use so the next frame measures movement and turning against this
				// one.
				_lastPetPos = petPos;
				_lastPetDir = rotation;
			}

			//hax
			if ( hitTimer > 0 ) {
				hitTimer -= Time.deltaTime;
				if ( hitTimer <= 0 ) {
					hitTriggerVolume.SetActive( true );
				}
			}
			
		}
		
		/************************************************************************************************************************/

		void OnTriggerEnter( Collider other )
		{
			Enemy enemy = other.gameObject.GetComponent<Enemy>();
			if ( enemy ) {
				HitByEnemy( enemy );
			}
		}


		
		/************************************************************************************************************************/

		public void HitByEnemy( Enemy inEnemy )
		{
			// Switched off at once so further contacts don't register; it stays off until the
			// cooldown ends or Restart runs, and with Health already zero no cooldown is set.
			hitTriggerVolume.SetActive( false );
			PhrenzyAudio.PlayPuppyHit();

			Vector3 puppyToEnemyDir = ( inEnemy.transform.position - petNode.position ).normalized;
			// Impact point lies one unit from the pet toward the enemy, raised to 0.75 above the
			// pet.
			Vector3 impactPos       = petNode.position + puppyToEnemyDir;
			impactPos.y             = petNode.position.y + 0.75f;
			PlayHitPointFx( impactPos );

			if ( Health > 0 ) {

				Health--;

				// hit cooldown hax
				hitTimer = PhrenzyGame.data.playerHitCooldown;


				if ( _petAnimator ) {
					_petAnimator.SetTrigger( "Hit" );
				}

				// tell the game we were hit
				_game.OnPlayerHit();
					

				// Reaching zero plays the death trigger and ends the game instead of the hurt
				// pulse.
				if ( Health == 0 ) {

					// trigger death animation
					if ( _petAnimator ) {
						_petAnimator.SetTrigger( "Death" );	
					}

					// kill the player in game
					_game.OnPlayerDeath();

				} else if ( _petMaterial ) {

					// pulse to a hurt color
					int   count     = hurtColorPulseCount;
					float duration  = hurtColorDuration;
					// Each pulse is a fade up plus a fade down, so halving keeps the whole
					// sequence at duration; e.g. 3 pulses over 1.2 s gives 0.2 s tweens.
					float pulseInc  = (duration / count) * 0.5f;

					Sequence sequence = DOTween.Sequence();
					float fadeValue = hurtColor.a; //lerp

					for ( int i = 0; i < count; i++ ) {
						sequence.Append( _petMaterial.DOFade( fadeValue, "_DirtyColor", pulseInc ).SetEase(Ease.InSine) );
						sequence.Append( _petMaterial.DOFade( 0.0f,      "_DirtyColor", pulseInc ).SetEase(Ease.InSine) );
						// The next peak falls linearly toward zero and is then squared: with alpha
						// 1 and 3 pulses the peaks are 1, 0.444 and 0.111.
						fadeValue = Mathf.Lerp( hurtColor.a, 0.0f, ( i + 1 ) / (float)( count ) );
						fadeValue *= fadeValue;
					}

				}
			}
		}

		/************************************************************************************************************************/

		public void OnGestureComlpeted( GestureTypes inGesture )
		{
			// The oldest indicator is destroyed before adding, so no more than three exist at
			// once.
			if ( _lastGestureFx.Count >= 3 ) {
				GameObject toRemove = _lastGestureFx.Dequeue();
				GameObject.Destroy( toRemove );
			}

			int     iIndex = EnumListAttribute.EnumValueToIndex( inGesture );
			GameObject prefab = gestureIndicatorPrefabs[iIndex];

			GameObject gestureFx = GameObject.Instantiate( prefab );
			gestureFx.transform.parent          = petNode;
			gestureFx.transform.localPosition   = new Vector3( 0, indicatorHeight, 0 );

			_lastGestureFx.Enqueue( gestureFx );

			MiniGameLookAt lookAt = gestureFx.GetComponent<MiniGameLookAt>();
			// Indicators carrying a MiniGameLookAt are aimed at the camera node.
			if ( lookAt ) {
				lookAt.lookAtTarget = cameraNode;
			}
		}

		/************************************************************************************************************************/

		public void OnAttackSuccess()
		{
			if ( _petAnimator ) {
				PhrenzyAudio.PlayPuppyJump();

				int attackType = (int)_petAnimator.GetFloat( "AttackType" );

				// Adding 1 or 2 modulo 3 always picks a different one of three attack types: from
				// 2, adding 1 gives 0 and adding 2 gives 1.
				attackType = ( attackType + Random.Range(1,3) ) % 3;
				_petAnimator.SetFloat( "AttackType", attackType );
				_petAnimator.SetTrigger( "Attack" );
			}
		}

		/************************************************************************************************************************/

		public void Restart()
		{
			// hax!
			hitTimer = 0;
			hitTriggerVolume.SetActive( true );
		
			if ( _petAnimator ) {
				_petAnimator.SetTrigger( "Reset" );	
			}

			// The player's own Animator gets Restart and loses any triggers still pending from the
			// last run, so they can't fire after the reset.
			if ( _animator ) {
				_animator.SetTrigger( "Restart" );
				_animator.ResetTrigger( "Death" );
				_animator.ResetTrigger( "Hit" );
				_animator.ResetTrigger( "Attack" );
				_animator.ResetTrigger( "Success" );
				_animator.ResetTrigger( "BossStartle" );
			}
	
		}

		/************************************************************************************************************************/

		public void CreatePet()
		{
			if ( _pet != null ) {
				Destroy( _pet.gameObject );
				_pet = null;
			}

			string petDefID = "36414";

			// search the users pets for a match on the phrentic petDefId
			PetInfo targetPet = UserInfo.Me.User.CurrentPetInfo;

			// The current pet is kept if it already matches petDefID; otherwise one matching pet
			// is chosen at random, and with none a default with that ID is built.
			if ( targetPet == null || targetPet.defID != petDefID ) {
				
				targetPet = null;
				List<PetInfo> allPets = UserInfo.Me.User.Pets;
				List<PetInfo> validPets = new List<PetInfo>();
				
				foreach( PetInfo pet in allPets ) {
					if ( pet.defID == petDefID ) {
						validPets.Add(pet);
					}
				}

				if ( validPets.Count > 0 ) {
					targetPet = validPets[Random.Range( 0, validPets.Count )];
				}

				if ( targetPet == null ) { //user didn't have the pet.....default pet time.....
					targetPet = PetInfo.CreateDefault( petDefID );
				}

			}

			// create selected pet
			if ( targetPet != null ) {
				// PetCreateDone reads _pet, which is only assigned once this call returns; until
				// then the avatar sits at (0, 0, -50).
				_pet = AvatarManager.CreateAvatarNow( "35659", targetPet, Vector3.zero, Quaternion.identity, PetCreateDone );
				_pet.transform.position = new Vector3( 0, 0, -50 );

			}
			
		}

		/************************************************************************************************************************/

		void PetCreateDone( ActorInfo inInfo )
		{
			_pet.transform.parent = petNode;
			_pet.transform.localPosition = Vector3.zero;
			_pet.transform.localScale = Vector3.one;

			// Flattened to the horizontal plane so the pet faces the camera without tilting.
			Vector3 dirTowardsCam = cameraNode.position - petNode.position;
			dirTowardsCam.y = 0;

			_pet.transform.forward = dirTowardsCam;
			_lastPetPos = base.transform.position;

			_petAnimator = _pet.GetComponentInChildren<Animator>();
			Renderer _petRenderer = _pet.GetComponentInChildren<Renderer>();

			if ( _petRenderer ) {
				// Renderer.material yields an instance for this renderer, so the hurt fades touch
				// only this pet.
				_petMaterial = _petRenderer.material;
			}

			// Starts _DirtyColor fully transparent so the HitByEnemy pulses fade in from nothing.
			if ( _petMaterial ) {
				Color col = hurtColor;
				col.a = 0;
				_petMaterial.EnableKeyword( "DIRTY_ON" );
				_petMaterial.SetColor( "_DirtyColor", col );
			}

			// setup towards direction for rotation
			_targetForward = _pet.transform.forward;

			// Actor_Pet and ActorMesh are disabled when present, leaving facing and placement to
			// this class.
			Actor_Pet petActor = _pet.GetComponent<Actor_Pet>();
			if ( petActor ) {
				petActor.enabled = false;
			}

			ActorMesh mesh = _pet.GetComponent<ActorMesh>();
			if ( mesh ) {
				mesh.enabled = false;
			}
		}

		/************************************************************************************************************************/

		public void PlayBossStartle()
		{
			if ( _petAnimator ) {
				_petAnimator.SetTrigger( "BossStartle" );	
			}
		}

		/************************************************************************************************************************/

		public void PlayEndSuccess()
		{
			if ( _petAnimator ) {
				_petAnimator.SetTrigger( "Success" );	
			}
		}

		/************************************************************************************************************************/

		void PlayHitPointFx( Vector3 inPosition )
		{
			// Moves the one shared particle system to the impact point and runs its burst as a
			// coroutine on this component.
			hitPointFx.transform.position = inPosition;
			StartCoroutine( hitPointFx.EmitBurstCycle() );
		}

		
		/************************************************************************************************************************/
	}

}// namespace PhantomPhrenzy
