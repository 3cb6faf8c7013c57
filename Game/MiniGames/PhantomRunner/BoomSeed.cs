/*
 * Runs a pooled boom seed from landing to detonation. A collision while the seed isn't held starts
 * a fuse that Update counts down to Explode. Entering the trigger of a boulder, wall or proto
 * detonates it at once and notifies that object. Explode spawns a pooled explosion, hides the seed
 * through Restart(false) and schedules EndActiveExplosion, which returns both the explosion and
 * the seed to the pool. OnEnable undoes the hiding when the seed is spawned again.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.PhantomRunner
{
	public class BoomSeed : MonoBehaviour
	{
		public GameObject		explosionPrefab;
		public Animation boomseedAnim;
        public AnimationClip boomseedExplosion;

		private GameObject	_activeExplosion;
		private Rigidbody _rigidbody;
		public float	detonateOnContactTime = 1.0f;
		public float	despawnExplosionTime = 2.0f;
		/// <summary>
		/// Fuse state: above zero while counting down, zero when idle, and set to -1 by Explode.
		/// </summary>
		private float			_explodeTimer = 0;
		private Renderer[]		renderers;
		private Collider[]		colliders;
		
		private PhantomRunGameManager	_game;
		
		private void OnEnable()
		{
			// reset explode timer
			_explodeTimer = 0.0f;
			
			// find renderers and enable them		
			renderers = GetComponentsInChildren<Renderer>();
			// Renderers and colliders are collected again on each enable, so Restart(false) hides
			// exactly these and the next spawn shows them again.
			colliders = GetComponentsInChildren<Collider>();
			for(int r = 0; r < renderers.Length; r++)
			{
				renderers[r].enabled = true;
			}
			for(int c = 0; c < colliders.Length; c++)
			{
				colliders[c].enabled = true;
			}
            if (boomseedAnim)
            {
                boomseedAnim.Play();
            }
		}
		
		private void Start()
		{
			_game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
			_rigidbody = GetComponent<Rigidbody>();
			if (_rigidbody)
			{
				_rigidbody.maxAngularVelocity = 15.0f;
			}
		}
		
		void	Restart(bool despawn)
		{
			if (_rigidbody)
			{
				_rigidbody.isKinematic = true; //isKinematic = true; "stops" the rigidbody from moving.
			}
			if (despawn)
			{
				_game.poolManager.Despawn(gameObject);
			}
			else
			{
				// find renderers and disable them
				for(int r = 0; r < renderers.Length; r++)
				{
					renderers[r].enabled = false;
				}
				for(int c = 0; c < colliders.Length; c++)
				{
					colliders[c].enabled = false;
				}
			}
		}
		
		private void Update()
		{
			// Leaving the vertical range of -25 to 100 returns the seed to the pool directly, with
			// no explosion.
			if (transform.position.y < -25.0f ||
			    transform.position.y > 100.0f)
			{
				Restart(true);
			}
			if (_explodeTimer > 0.0f)
			{
				_explodeTimer -= Time.deltaTime;
				if (_explodeTimer <= 0.0f)
				{
					Explode();
				}
			}
		}

        private void OnCollisionEnter(Collision collision)
        {
            // The held seed never arms, and a fuse that is already running isn't restarted; the
            // drop sound still plays on every collision.
            if (this.gameObject != _game.input.PickedUpObject && _explodeTimer <= 0.0f)
            {
                _explodeTimer = detonateOnContactTime;
                if (boomseedAnim)
                {
					boomseedAnim.Play(boomseedExplosion.name);
                }
				StartCoroutine(PlayStretchSFX());
            }
			PhantomRunAudio.PlayBoomseedDropped(transform.position);
        }
        
        IEnumerator PlayStretchSFX()
        {
			// With the default fuse of 1.0 seconds, the stretch sound starts about 0.05 seconds
			// before detonation, and it is skipped once the seed has exploded and the timer is -1.
			yield return new WaitForSeconds(0.95f);
			
			if (_explodeTimer > 0)
			{
				PhantomRunAudio.PlayBoomseedStretch();
			}
        }
		
		private void OnTriggerEnter(Collider otherCollider)
		{
			// Restart makes the rigidbody kinematic, so once a seed has exploded its triggers are
			// ignored.
			if (_rigidbody != null && _rigidbody.isKinematic)
			{
				return;
			}
			
			if (otherCollider.attachedRigidbody != null)
			{
				GameObject otherObject = otherCollider.attachedRigidbody.gameObject;

				PhantomRunObject.PhantomRunObjectType type = PhantomRunObject.GetType(otherObject);
				if (type == PhantomRunObject.PhantomRunObjectType.Boulder)
				{
					Explode();
					Boulder boulder = otherObject.GetComponent<Boulder>();
					if (boulder)
					{
						boulder.Explode();
					}
				}
				else if (type == PhantomRunObject.PhantomRunObjectType.Wall)
				{
					Explode();
					PhantomWall wall = otherObject.GetComponent<PhantomWall>();
					if (wall)
					{
						wall.OnWallPressed();
					}
				}
				else if (type == PhantomRunObject.PhantomRunObjectType.Proto)
				{
					Explode();
					Proto proto = otherObject.GetComponent<Proto>();
					if (proto)
					{
						proto.flung = true;	//We need our proto to be sent flying!
						proto.OnHit();
					}
				}
			}
			
		}
		
		public void	Explode()
		{
			
			if (explosionPrefab)
			{
				_activeExplosion = _game.poolManager.Spawn(explosionPrefab, transform.position, Quaternion.identity);
				// The delayed EndActiveExplosion despawns both this explosion and the seed.
				Invoke("EndActiveExplosion", despawnExplosionTime);
			}
			PhantomRunAudio.StopBoomseedStretch();
			PhantomRunAudio.PlayBoomseedExplode(transform.position);

			
			//handles destroying a specific hinge joint that may be tying the objec to another
			HingeJoint hinge = gameObject.GetComponent<HingeJoint>();
			if (hinge)
			{
				GameObject.Destroy(hinge);
			}
			
			_explodeTimer = -1.0f;
			
			Restart(false);
		}
		
		public void EndActiveExplosion()
		{
			_game.poolManager.Despawn(_activeExplosion);
			_game.poolManager.Despawn(gameObject);
		}
	}
}
