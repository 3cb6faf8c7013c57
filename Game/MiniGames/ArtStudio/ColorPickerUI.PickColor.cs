using UnityEngine;

namespace MiniGames.ArtStudio
{
	public partial class ColorPickerUI
	{
		/// <summary>
		/// The swatch pixel at (x, y); false outside the swatch or on a transparent pixel (the
		/// swatch's gaps are not colours).
		/// </summary>
		private bool PickColor(int x, int y, out Color32 outColor)
		{
			outColor = new Color32(0, 0, 0, 255);
			if (_colorSelectPixels == null || x < 0 || y < 0 || x >= _colorSelectWidth || y >= _colorSelectHeight)
				return false;
			Color32 pixel = _colorSelectPixels[y * _colorSelectWidth + x];
			if (pixel.a == 0)
				return false;
			outColor = new Color32(pixel.r, pixel.g, pixel.b, 255);
			return true;
		}
	}
}
