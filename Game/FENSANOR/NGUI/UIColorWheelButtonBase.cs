/*
 * Base for colour wheel buttons: the wheel sets Index to the button's position in its colour list
 * and sets IsSecretColor on unlocked colours.
 */
using FENSANOR.NGUI;
using UnityEngine;

namespace FENSANOR.NGUI
{
	[ManagedBehaviourManager( "AJPWWindowManager" )]
	public abstract class UIColorWheelButtonBase : ManagedBehaviour
	{
		public UIRect Rect;

		public virtual Color Color { get; set; }
		public int Index { get; set; }
		public bool IsSecretColor { get; set; }
	}
}
