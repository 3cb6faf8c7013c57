/*
 * A colour wheel button drawn with one texture, whose tint is the button's colour.
 */
using FENSANOR.NGUI;
using UnityEngine;

namespace FENSANOR.NGUI
{
	[AddComponentMenu( "FENSANOR/NGUI/Color Wheel Texture Button (NGUI)" )]
	public class UIColorWheelTextureButton : UIColorWheelButtonBase
	{
		public UITexture texture;

		public override Color Color
		{
			get { return texture.color; }
			set { texture.color = value; }
		}
	}
}
