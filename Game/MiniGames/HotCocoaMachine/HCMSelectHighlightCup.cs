/*
 * Cup variant of the hover highlight: instead of toggling an object it sets an "_Outline" width on
 * every child renderer's material, and a press passes the cup's type and colour to the cup
 * selector.
 */
namespace MiniGames.HotCocoaMachine
{
	using UnityEngine;

	public class HCMSelectHighlightCup : HCMSelectHiglight
	{
		private Renderer[] _renderers;

		[Range(0f, 0.03f)]
		public float outlineWidth = 0.005f;

		private HCMCup _cup;
		public bool alwaysOn = false;

		// -----------------------------------------------------
		protected override void Start()
		{
			_game = HCMGameManager.instance;
			_renderers = GetComponentsInChildren<Renderer> ();
			_cup = GetComponent<HCMCup> ();

			// Fields are filled before base.Start because it calls Highlight, which needs the
			// renderers.
			base.Start ();
		}

		// -----------------------------------------------------
		protected override void Highlight(bool inOn)
		{
			_highlighted = inOn;

			if (_renderers == null) return;

			float outline = (inOn || alwaysOn) ? outlineWidth : 0f;

			for (int a = 0; a < _renderers.Length; ++a)
			{
				_renderers [a].material.SetFloat ("_Outline", outline);
			}
		}

		// ---------------------------------------------------
		public override void Selected ()
		{
			if (_cup != null)
			{
				_game.cupSelector.Selected (_cup.cupType, _cup.cupColorIndex);
			}
		}
	}
}
