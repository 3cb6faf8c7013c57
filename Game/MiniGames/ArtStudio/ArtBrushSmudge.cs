using UnityEngine;

namespace MiniGames.ArtStudio
{
	/// <summary>
	/// The smudge brush: per BrushSize, the square it smudges (in canvas pixels) and the mask
	/// that weights each pixel of that square.
	/// </summary>
	public class ArtBrushSmudge : ArtBrush
	{
		public float smudgeStrength = 1f;
		/// <summary>Square side in pixels, one per BrushSize in enum order.</summary>
		[EnumList(typeof(BrushSize), 0.35f)]
		public int[] brushSizes = new int[] { 4, 6, 8, 12, 16, 24, 32, 48 };
		/// <summary>Mask per BrushSize; a missing one is made as a full square.</summary>
		[EnumList(typeof(BrushSize), 0.35f)]
		public Texture2D[] smudgeMasks = new Texture2D[0];

		public int GetBrushSize(BrushSize inSize)
		{
			int index = Mathf.Clamp(EnumListAttribute.EnumValueToIndex(inSize), 0, brushSizes.Length - 1);
			return brushSizes[index];
		}

		public Texture2D GetSmudgeMask(BrushSize inSize)
		{
			int index = EnumListAttribute.EnumValueToIndex(inSize);
			if (index >= 0 && index < smudgeMasks.Length && smudgeMasks[index] != null)
				return smudgeMasks[index];

			int size = GetBrushSize(inSize);
			Texture2D mask = new Texture2D(size, size);
			Color32[] pixels = new Color32[size * size];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = new Color32(255, 255, 255, 255);
			mask.SetPixels32(pixels);
			return mask;
		}
	}
}
