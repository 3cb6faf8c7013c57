/*
 * Base for hoverable, pressable choice buttons fed by UI event messages: hover and drag-over
 * toggle a highlight, and a release on the same object calls Selected, which subclasses override
 * to report their choice.
 */
namespace MiniGames.HotCocoaMachine
{
	using UnityEngine;

	public class HCMSelectHiglight : MonoBehaviour
	{
		public GameObject highlight;

		protected HCMGameManager _game;
		protected bool _highlighted = false;

		// -----------------------------------------------------
		public bool IsHighlighted { get { return _highlighted; } }

		// -----------------------------------------------------
		protected virtual void Start ()
		{
			_game = HCMGameManager.instance;
			Highlight (false);
		} // End Start().

		// -----------------------------------------------------
		private void OnHover(bool inIsOver)
		{
			Highlight (inIsOver);
		}

		// -----------------------------------------------------
		private void OnDragOver(GameObject inDraggedObject)
		{
			// Highlights only when the object passed in is this one; any other object clears it.
			if(inDraggedObject == this.gameObject)
				Highlight(true);
			else
				Highlight(false);
		} // End OnDragOver().

		// -----------------------------------------------------
		private void OnDragOut(GameObject inDraggedObject)
		{
			Highlight(false);
		} // End OnDragOut().

		// -----------------------------------------------------
		protected virtual void Highlight (bool inOn)
		{
			_highlighted = inOn;

			if (highlight)
			{
				highlight.SetActive (inOn);
			}
		} // End Highlight()

		// -----------------------------------------------------
		private void OnPress(bool inIsDown)
		{
			bool isPaused = false;

			if (_game != null)
			{
				isPaused = _game.IsPaused ();
			}

			// Selection fires only on release, only while the game is not paused, and only if the
			// touch's current object is still this one, so sliding off before release selects
			// nothing.
			if(!isPaused && inIsDown == false && UICamera.currentTouch.current == this.gameObject)
				Selected();
		} // End OnPress().

		// -----------------------------------------------------
		public virtual void Selected()
		{
		} // End Selected().
	}
}
