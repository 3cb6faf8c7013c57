/*
 * A launched pill bug adds itself to the game manager's active set on wake and parents a clone of
 * its model under itself at 0.35 scale. Each update it spins by its horizontal velocity and kicks
 * itself if it stalls. It leaves the active set when the level stops playing or when it enters any
 * trigger. A collision with a PillBugsObject calls that object's Hit; other collisions pick a
 * plant or wall sound from the other object's name.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
	public class PillBug : MiniGameObject
	{		
		public GameObject model 							= null;
		
		private PillBugsGameManager gameManager 			= null;
		/// <summary>
		/// Counts down only while speed is under 1; moving or kicking resets it to _idleTime, so a
		/// bug must be slow for 0.5 s to get a kick.
		/// </summary>
		private float _idleTimer							= 0.0f;
		private Vector3 _scale 								= new Vector3(0.35f, 0.35f, 0.35f);
		private float _idleTime 							= 0.5f;
		private float _rotatorMultiplier					= 3f;
		
		public override void MAwake()
		{
			base.MAwake();
			
			gameManager = PillBugsGameManager.instance;
			gameManager.ActivePillBugs(PillBugsGameManager.EActivePillBugs.ADD, this);
			
			GameObject clone = SharedUtils.Instance(model) as GameObject;
			
			clone.transform.parent = gameObject.transform;
			clone.transform.localPosition = CoreSharedUtils.Zero;
			clone.transform.localRotation = CoreSharedUtils.Identity;
			clone.transform.localScale = _scale;
			
			transform.SetLayer(gameObject.layer);
		}
		
		public override void MUpdate() 
		{
			base.MUpdate();	
			
			// Rotation
			Vector3 velocityValue = GetComponent<Rigidbody2D>().velocity;
			
			// The spin is not scaled by deltaTime. For example, velocity.x = 2 turns the bug -6
			// degrees about z on every update.
			gameObject.transform.Rotate(Vector3.forward * -velocityValue.x * _rotatorMultiplier);
			
			if( GetComponent<Rigidbody2D>().velocity.magnitude < 1f )
			{
				_idleTimer -= Time.deltaTime;
				
				if(_idleTimer <= 0.0f)
				{
					// The result is (1,1,0) * 2 = (2,2,0), an impulse up and to the right.
					Vector3 force = Vector3.up;
					force += Vector3.right;
					force *= 2;
					
					gameObject.GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
					
					_idleTimer = _idleTime;
				}
			}
			else
			{
				_idleTimer = _idleTime;
			}
			
			// Checked on every update, so the manager is asked to remove this bug on each update
			// while the level is not playing.
			if(!gameManager.playLevel)
			{
				gameManager.ActivePillBugs(PillBugsGameManager.EActivePillBugs.SUBTRACT, this);
			}
		}
		
		private void OnCollisionEnter2D(Collision2D inCollision)
		{
			PillBugsObject pillBugObject = inCollision.gameObject.GetComponent<PillBugsObject>();
			
			if(pillBugObject != null)
			{
				pillBugObject.Hit(this);
			}
			else
			{
				// Lowercasing makes the match case-insensitive, so a name like "BigLeaf" counts as
				// a plant. Any other name counts as a wall.
				string objectName = inCollision.gameObject.name.ToLower();
				
				if(objectName.Contains("flower") || objectName.Contains("leaf"))
				{
					PillBugsAudio.PlayPlantsImp(transform.position );
				}
				else
				{
					PillBugsAudio.PlayWallImp(transform.position );
				}
			}
		}
		
		/// <summary>
		/// Any trigger counts as the bug leaving play; the collider is not inspected.
		/// </summary>
		private void OnTriggerEnter2D(Collider2D inCollider)
		{
			PillBugsAudio.PlayBallOut();
			gameManager.ActivePillBugs(PillBugsGameManager.EActivePillBugs.SUBTRACT, this);
		}
	}
}
