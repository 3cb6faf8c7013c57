/*
 * Holds the scene references and timing values for one checkers piece: a standard and a king
 * model, each with an animator and clips, plus highlight and explosion objects and wait times for
 * jumps, gem spawns and turn changes. isKing and checkerType record the piece's rank and side.
 */
using UnityEngine;

namespace MiniGames.PVPCheckers
{
	public class CheckerPiece : MonoBehaviour
	{
		public enum CheckerType
		{
			LocalPlayer,
			NetworkPlayer,
			/// <summary>
			/// Player has the same underlying value as LocalPlayer, so the two names compare equal.
			/// </summary>
			Player = LocalPlayer,

		}

		public GameObject standard;
		public Animator standardAnim;
		public AnimationClip standardBreak;
		public AnimationClip standardJump;

		public GameObject king;
		public Animator kingAnim;
		public AnimationClip kingDie;
		public AnimationClip kingJump;
		public AnimationClip kingKing;
		public Rigidbody rb;

		public GameObject coinHighlight;
		public GameObject kingHighlight;
		public GameObject blueHighlight;

		public GameObject coinExplosion;
		public GameObject kingExplosion;

		[Tooltip("How long to wait after the break animation starts until spawing the coins / gem bags.")]
		public float gemWaitStandard;
		[Tooltip("How long to wait before moving from the start cell.")]
		public float startJumpWaitStandard = 0.07f;
		public float startJumpWaitKing = 0.5f;
		public float gemWaitKing = 2.25f;
		[Tooltip("How long to wait after the piece is jumped and turned off before potentially changing turns")]
		public float turnWaitStandard = 0.5f;
		public float turnWaitKing = 0.5f;

		public bool isKing { get; set; }

		public CheckerType checkerType;
	}
}
