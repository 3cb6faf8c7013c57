/*
 * Represents one gem as it is launched, sticks to the grid, and is then broken, popped, chained or
 * dropped. A new gem starts detached with mass 1 and both colliders off, and Launch turns the
 * colliders on. While detached, its collisions are passed to the game, and SetAttached(true) later
 * switches it to the grid collider and grows its radius. gemColor, _hitCount and
 * _forcedChangeColor decide which mesh and material show and how Break responds. Pop runs only
 * once: it sets _popping, waits, spawns an effect, raises onGemPopped and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.GemBreaker
{
	[SelectionBase]
	public class GemBreakerGem : MonoBehaviour
	{
		/// <summary>
		/// Caps the plain colors SetRandomColor can roll: with 3 here and seven colors entries,
		/// only values 0, 1 and 2 come out.
		/// </summary>
		public int allowedColors = 3;
		public GemColors gemColor;
		public PhysicsMaterial2D bouncyMaterial;
		public PhysicsMaterial2D stuckMaterial;
		public ColorInfo[] colors;
		public GameObject[] meshes;
		public GameObject readyToLaunchFX;
		public Renderer gemRenderer;
		public CircleCollider2D gemCollider;
		public CircleCollider2D wallCollider;
		public Rigidbody2D rb;
		public GameObject chainFX;
		public GameObject rockCrackedGfx;
		public ParticleSystem rockCrackFX;
		public ParticleSystem rockBreakFX;
		public ParticleSystem bombBurstFX;
		public ParticleSystem phantomBurstFX;

		/// <summary>
		/// Raised from WaitToPop with the gem's color and world position just before the object is
		/// destroyed; onGemDropped is raised from Drop.
		/// </summary>
		public static event System.Action<GemColors, Vector3> onGemPopped;
		public static event System.Action<GemColors, Vector3> onGemDropped;

		/// <summary>
		/// The setter writes both colliders so the wall and gem shapes stay the same size; the
		/// getter returns 0 when there is no gem collider.
		/// </summary>
		public float Radius
		{
			get
			{
				if (gemCollider)
				{
					return gemCollider.radius;
				}
				return 0;
			}
			set
			{
				if (gemCollider)
				{
					gemCollider.radius = value;
				}
				if (wallCollider)
				{
					wallCollider.radius = value;
				}
			}
		}

		public Vector2 Center
		{
			get
			{
				if (gemCollider)
				{
					return gemCollider.bounds.center;
				}
				return transform.position;
			}
		}

		public Vector2 Velocity
		{
			get
			{
				if (rb)
				{
					return rb.velocity;
				}
				return Vector3.zero;
			}
			set
			{
				if (rb)
				{
					rb.velocity = value;
				}
			}
		}

		public bool IsBreakable
		{
			get { return CanBreak; }
		}

		public bool IsPopping
		{
			get { return _popping; }
		}

		/// <summary>
		/// Every value ordered before Rainbow counts as a plain color; UpdateGemColor and the
		/// grid's GemColorList rely on the same ordering.
		/// </summary>
		public bool CanChain
		{
			get { return gemColor < GemColors.Rainbow; }
		}

		public bool CanBreak
		{
			get
			{
				return
					(gemColor == GemColors.Rainbow) ||
					(gemColor == GemColors.Rock) ||
					(gemColor == GemColors.Bomb);
			}
		}
		
		private GemBreakerGame _game = null;
		/// <summary>
		/// Only a detached gem reports collisions to the game; SetAttached is the only place this
		/// is written.
		/// </summary>
		private bool _attached = false;
		private bool _popping = false;
		private bool _poppedByBomb = false;
		/// <summary>
		/// Number of Break calls left before the gem reacts fully: SetColor sets 1, or 2 for Rock.
		/// </summary>
		private int _hitCount = 0;
		/// <summary>
		/// Empty means no forced color, so a Rainbow gem rolls a random available color when it
		/// changes.
		/// </summary>
		private GemColors _forcedChangeColor;

		private void Start()
		{
			_game = GemBreakerGame.instance;

			// Detached settings are applied only if nothing attached the gem before Start ran, so
			// a gem placed into a cell straight after Instantiate keeps its attached physics.
			if (!_attached)
			{
				SetAttached(false);
			}
		}

		void OnCollisionEnter2D(Collision2D collision)
		{
			if (!_attached)
			{
				// Falls back to the gem's own position when Unity supplies no contact points.
				Vector3 contactPoint = transform.position;
				if (collision.contacts.Length > 0)
				{
					contactPoint = collision.contacts[0].point;
				}

				// A collider on the gem's own layer is treated as another gem in the grid.
				if (collision.gameObject.layer == gameObject.layer)
				{
					if (_game)
					{
						_game.OnGemGridCollision(this, contactPoint, true);
					}

					GemBreakerAudio.PlayGemCollisionWithGem();
				}
				else if (collision.collider.gameObject.layer == LayerMask.NameToLayer("DenCollision"))
				{
					_game.OnGemGridBorderCollision(this, collision.collider.gameObject, contactPoint);

					GemBreakerAudio.PlayGemCollisionWithWall();
				}
			}
		}

		public void OnTriggerEnter2D(Collider2D collision)
		{
			if (collision.gameObject.CompareTag("Ground"))
			{
				Invoke("SelfDestruct", 1.5f);
			}
		}

		public void SelfDestruct()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// Attaching switches off the wall collider and keeps only the gem collider. Detaching
		/// resets mass 1, radius 0.4 and no drag, and turns both colliders off until Launch.
		/// </summary>
		public void SetAttached(bool inAttached)
		{
			_attached = inAttached;

			if (inAttached)
			{
				wallCollider.gameObject.SetActive(false);
				gemCollider.gameObject.SetActive(true);

				DOTween.To(
					() => Radius,
					x =>
					{
						Radius = x;
					},
					Mathf.Max(MiniGameBase<GemBreakerGame, GemBreakerData>.data.gemWallRadius + 0.05f, 0.45f), // overlap gem by .05 limit .45
					0.25f);

				// A rock keeps mass and drag of 1000 so it barely moves. Other gems start heavy
				// and are lightened by AttachedSettle.
				float attachedMass = 1000;
				float attachedDrag = 10;
				if (gemColor == GemColors.Rock)
				{
					attachedMass = 1000;
					attachedDrag = attachedMass;
				}
				else
				{
					StartCoroutine(AttachedSettle());
				}

				rb.mass = attachedMass;
				SetLinearDrag(attachedDrag);
			}
			else
			{
				rb.mass = 1;
				Radius = 0.4f;
				SetLinearDrag(0);

				wallCollider.gameObject.SetActive(false);
				gemCollider.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// After gemPopBaseDelay the gem drops to mass 1 with drag 10, so its spring joint can pull
		/// it into place.
		/// </summary>
		private IEnumerator AttachedSettle()
		{
			yield return new WaitForSeconds(MiniGameBase<GemBreakerGame, GemBreakerData>.data.gemPopBaseDelay);

			if (rb)
			{
				rb.mass = 1;
			}

			SetLinearDrag(10);
		}

		public void SetLinearDrag(float inDrag)
		{
			if (rb)
			{
				rb.drag = inDrag;
			}
		}

		public void Stop()
		{
			rb.velocity = Vector2.zero;
		}

		/// <summary>
		/// Resets the hit count. A rock needs two breaks and has its crack graphic hidden, and a
		/// Rainbow gem clears any forced change color.
		/// </summary>
		public void SetColor(GemColors inColor, bool updateMaterial = true)
		{
			gemColor = inColor;
			_hitCount = 1;

			if (inColor == GemColors.Rock)
			{
				_hitCount = 2;

				if (rockCrackedGfx)
				{
					rockCrackedGfx.SetActive(false);
				}
			}
			else if (inColor == GemColors.Rainbow)
			{
				_forcedChangeColor = GemColors.Empty;
			}

			if (updateMaterial)
			{
				UpdateGemColor();
			}
		}

		/// <summary>
		/// Picks uniformly from the colors the game reports as available. With none, it falls back
		/// to a plain color limited by allowedColors.
		/// </summary>
		public void SetRandomColorForLaunch(bool updateMaterial = true)
		{
			List<GemColors> availableColors = MiniGameBase<GemBreakerGame, GemBreakerData>.instance.GetAvailableColors();

			if (availableColors == null || availableColors.Count == 0)
			{
				SetRandomColor(true, updateMaterial);
			}
			else
			{
				int randomIdx = Random.Range(0, availableColors.Count);

				gemColor = availableColors[randomIdx];

				if (updateMaterial)
				{
					UpdateGemColor();
				}
			}
		}

		public void SetRandomColorForGrid(float inPhantomChance, float inObstacleChance)
		{
			SetRandomColor(false, true, inPhantomChance, inObstacleChance);
		}

		/// <summary>
		/// Phantom and obstacle use two separate draws. With a 0.1 phantom chance and a 0.05
		/// obstacle chance, a Rock appears about 0.9 × 0.05 = 4.5% of the time.
		/// </summary>
		void SetRandomColor(bool gemColorsOnly = true, bool updateMaterial = true, float inPhantomChance = 0, float inObstacleChance = 0)
		{
			bool doNonGemColors = false;
			if (!gemColorsOnly)
			{
				if (Random.value <= inPhantomChance)
				{
					gemColor = GemColors.Phantom;
					doNonGemColors = true;
				}
				else if (Random.value <= inObstacleChance)
				{
					gemColor = GemColors.Rock;
					doNonGemColors = true;
				}
			}

			if (!doNonGemColors)
			{
				gemColor = (GemColors)Random.Range(0, Mathf.Min(colors.Length, allowedColors));
			}

			if (updateMaterial)
			{
				UpdateGemColor();
			}
		}

		void UpdateGemColor()
		{
			for (int i = 0; i < meshes.Length; i++)
			{
				// Plain colors show mesh 0 and are tinted by material. Rainbow shows mesh 1 and
				// the next value mesh 2, because the index is (gemColor - Rainbow) + 1.
				bool enableMesh = (gemColor < GemColors.Rainbow) ? (i == 0) : (i == ((int)gemColor - (int)GemColors.Rainbow) + 1);
				meshes[i].SetActive(enableMesh);
			}

			if (gemColor < GemColors.Rainbow)
			{
				if (gemRenderer)
				{
					gemRenderer.sharedMaterial = colors[(int)gemColor].colorMat;
				}
			}
		}

		public void PrepareForLaunch()
		{
			if (readyToLaunchFX)
			{
				readyToLaunchFX.SetActive(true);
			}
		}

		/// <summary>
		/// Sets the velocity and then enables both colliders, so the gem can hit both walls and
		/// gems while in flight.
		/// </summary>
		public void Launch(Vector3 inVelocity)
		{
			Velocity = inVelocity;
			wallCollider.gameObject.SetActive(true);
			gemCollider.gameObject.SetActive(true);

			if (readyToLaunchFX)
			{
				readyToLaunchFX.SetActive(false);
			}
		}

		/// <summary>
		/// Removes the spring joint to the grid and lets gravity pull the gem down on the
		/// PlayerInteract layer. A Phantom notifies the game and pops after 0.5 s, and any other
		/// gem destroys itself after 2 s.
		/// </summary>
		public void Drop()
		{
			SpringJoint2D joint = GetComponent<SpringJoint2D>();
			Destroy(joint);

			rb.gravityScale = 2;
			SetLinearDrag(0);
			gemCollider.gameObject.SetActive(false);
			gameObject.SetLayerRecursively(LayerMask.NameToLayer("PlayerInteract"));
			transform.DOLocalMoveZ(2, 1).SetEase(Ease.OutQuad);

			if (onGemDropped != null)
			{
				onGemDropped(gemColor, transform.position);
			}

			if (gemColor == GemColors.Phantom)
			{
				_game.OnPhantomGemDropped();
				Pop(0.5f);
			}
			else
			{
				Invoke("SelfDestruct", 2);
			}
		}

		/// <summary>
		/// Repeated calls are ignored once _popping is set. A gem whose chain effect is active
		/// plays the power-up sound, and a rock plays the rock sound.
		/// </summary>
		public void Pop(float inDelay = 0)
		{
			if (_popping)
			{
				return;
			}

			_popping = true;

			if (chainFX != null && chainFX.activeSelf)
			{
				GemBreakerAudio.PlayPowerupDeath();
			}
			else if (gemColor == GemColors.Rock)
			{
				GemBreakerAudio.PlayRockBroke();
			}

			StartCoroutine(WaitToPop(inDelay));
		}

		/// <summary>
		/// A Phantom notifies the game here as well, and the flag makes WaitToPop use the bomb
		/// burst effect for any non-phantom color.
		/// </summary>
		public void BombPop(float inDelay = 0)
		{
			_poppedByBomb = true;

			if (gemColor == GemColors.Phantom)
			{
				_game.OnPhantomGemDropped();
			}

			Pop(inDelay);
		}

		/// <summary>
		/// Turns the gem into a kinematic body on the FadingObject layer and shows the chain
		/// effect, which later changes the sound Pop plays.
		/// </summary>
		public void Chain()
		{
			rb.gravityScale = 0;
			rb.bodyType = RigidbodyType2D.Kinematic;
			rb.useFullKinematicContacts = true;
			gameObject.SetLayerRecursively(LayerMask.NameToLayer("FadingObject"));

			if (chainFX)
			{
				chainFX.SetActive(true);
			}

			GemBreakerAudio.PlayChain();
		}

		/// <summary>
		/// Only Rainbow, Rock and Bomb react. For a rock, the first call takes the count from 2 to
		/// 1 and shows the crack, and the second call takes it to 0 and pops it. A Rainbow gem
		/// changes color instead of popping.
		/// </summary>
		public void Break(float popDelay)
		{
			if (CanBreak)
			{
				_hitCount--;
				if (_hitCount <= 0)
				{
					if (gemColor == GemColors.Rainbow)
					{
						ColorChange(GemColors.RandomColor, popDelay);
					}
					else
					{
						Pop(popDelay);
					}
				}
				else if (gemColor == GemColors.Rock)
				{
					StartCoroutine(WaitToCrack(popDelay));
				}
			}
		}

		public void ColorChange(GemColors inColor, float inDelay)
		{
			StartCoroutine(WaitToChangeColor(inColor, inDelay));
		}

		public void ForceChangeColor(GemColors inForcedColor)
		{
			_forcedChangeColor = inForcedColor;
		}

		/// <summary>
		/// gemColor changes at once, so game logic sees the new color immediately. The transition
		/// effect plays after the delay, and the meshes and material update 0.25 s later.
		/// </summary>
		IEnumerator WaitToChangeColor(GemColors inColor, float inWaitTime)
		{
			if (inColor == GemColors.RandomColor)
			{
				if (_forcedChangeColor != GemColors.Empty)
				{
					SetColor(_forcedChangeColor, false);
				}
				else
				{
					SetRandomColorForLaunch(false);
				}
			}
			else
			{
				SetColor(inColor, false);
			}

			yield return new WaitForSeconds(inWaitTime);

			ParticleSystem prefabFX = colors[6].colorFx;
			CreateGemEffect(prefabFX);

			yield return new WaitForSeconds(0.25f);

			UpdateGemColor();
		}

		IEnumerator WaitToCrack(float inWaitTime)
		{
			yield return new WaitForSeconds(inWaitTime);

			if (gemColor == GemColors.Rock)
			{
				if (rockCrackedGfx)
				{
					rockCrackedGfx.SetActive(true);
				}

				if (rockCrackFX)
				{
					ParticleSystem fx = Instantiate<ParticleSystem>(rockCrackFX);
					if (fx)
					{
						fx.gameObject.transform.position = transform.position;
					}
				}

				GemBreakerAudio.PlayRockCracked();
			}
		}

		/// <summary>
		/// Chooses an effect by color, with plain colors using their colors entry. The popped event
		/// fires before the bomb override and before the object is destroyed.
		/// </summary>
		IEnumerator WaitToPop(float inWaitTime)
		{
			if (inWaitTime > 0)
			{
				yield return new WaitForSeconds(inWaitTime);
			}

			ParticleSystem prefabFX = null;
			if (gemColor == GemColors.Rock)
			{
				prefabFX = rockBreakFX;
			}
			else if (gemColor == GemColors.Bomb)
			{
				prefabFX = bombBurstFX;
			}
			else if (gemColor == GemColors.Phantom)
			{
				prefabFX = phantomBurstFX;

				GemBreakerAudio.PlayPhantomDeath();
			}
			else
			{
				prefabFX = colors[(int)gemColor].colorFx;
			}

			if (onGemPopped != null)
			{
				onGemPopped(gemColor, transform.position);
			}

			// A bomb-triggered pop shows the bomb burst, except on a Phantom, which keeps its own
			// effect.
			if (_poppedByBomb && gemColor != GemColors.Phantom)
			{
				prefabFX = bombBurstFX;
			}

			CreateGemEffect(prefabFX);

			Destroy(gameObject);
		}

		void CreateGemEffect(ParticleSystem inPrefabFx)
		{
			if (inPrefabFx != null)
			{
				ParticleSystem fx = Instantiate<ParticleSystem>(inPrefabFx);
				if (fx)
				{
					fx.gameObject.transform.position = transform.position;
				}
			}
		}
	}
}
