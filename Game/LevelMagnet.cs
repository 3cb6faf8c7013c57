using UnityEngine;

/// <summary>
/// A spot in a level that pulls the local player: touching (or dragging over) the object that
/// carries it walks the player's avatar to it.
/// </summary>
public class LevelMagnet : MonoBehaviour
{
	public void TouchStart(Touchable inTouchable)
	{
		Pull();
	}

	public void TouchHoverStart(Touchable inTouchable)
	{
		Pull();
	}

	private void Pull()
	{
		if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null)
		{
			Avatar_Local.instance.Mover.NavigateToPos(transform.position);
		}
	}
}
