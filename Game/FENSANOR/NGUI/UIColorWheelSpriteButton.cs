/*
 * A colour wheel button drawn with sprites, whose colour is read from and written to sprite1 only.
 */
using UnityEngine;

namespace FENSANOR.NGUI
{
	[AddComponentMenu( "FENSANOR/NGUI/Color Wheel Sprite Button (NGUI)" )]
	public class UIColorWheelSpriteButton : UIColorWheelButtonBase
	{
		public UISprite  sprite1;
		public UISprite[] spriteOrder;

		public override Color Color 
		{
			get { return sprite1.color; }
			set 
			{ 
				sprite1.color = value; 
			}
		}

		/// <summary>
		/// Gives every sprite in spriteOrder the same depth, ring number × 10 + position; e.g. ring
		/// 2, index 3 gives 23.
		/// </summary>
		public void SetDepth( int inRingIndex, int inRingNumber )
		{
			for( int i = 0; i < spriteOrder.Length; i++ )
			{
				spriteOrder[ i ].depth = inRingNumber * 10 + inRingIndex;
			}
		}
	}
}
