/*
 * Helpers that edit whole pixel arrays in place: a scanline flood fill and a centred blit with an
 * optional alpha mask and blending. The Texture2D overloads read every pixel with GetPixels32,
 * work on that array and write it back once with SetPixels32. Pixels are addressed row-major as x
 * + y * width. Colour matching ignores alpha, and each blended pixel comes out fully opaque.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class TextureExtensions
{
	/// <summary>
	/// SetPixels32 alone does not upload to the GPU; Apply is needed before the change shows.
	/// </summary>
	public static void FloodFillArea(this Texture2D aTex, int aX, int aY, Color aFillColor, float fillTolerance)
	{
		Color32[] pixels = aTex.GetPixels32();

		FloodFillArea(pixels, aX, aY, aFillColor, fillTolerance, aTex.width, aTex.height);

		aTex.SetPixels32(pixels);
	}

	public static void FloodFillArea(this Color32[] aTex, int aX, int aY, Color aFillColor, float fillTolerance, int texWidth, int texHeight)
	{
		Color32 newColor = (Color32)aFillColor;

		int W = texWidth;
		int H = texHeight;
		// The colour under the start point becomes the target, so the start must lie inside the
		// texture or this index throws.
		Color32 targetColor = aTex[aX + (aY * W)];

		Queue<int> nodes = new Queue<int>();

		// Each node packs x into the high 16 bits and y into the low 16, e.g. (3, 5) becomes 3 <<
		// 16 | 5 = 196613; the short casts below limit coordinates to 32767.
		nodes.Enqueue(aX << 16 | aY);
		int countDb = 1;

		while (nodes.Count > 0)
		{
			int current = nodes.Dequeue();

			int x = (short)(current >> 16);
			int y = (short)(current & 0xffff);
			countDb--;

			// Fills rightward along row y from x, queueing any matching pixel directly above or
			// below, so each filled row segment seeds the rows next to it.
			for (int x2 = x; x2 < W; x2++)
			{
				Color32 nodeColor = aTex[x2 + (y * W)];

				// Stops at a pixel outside tolerance of the target or already near the fill
				// colour; the second test stops refills, and it means nothing is filled when the
				// fill colour is within 24 of the target.
				if ( !CompareColor32(nodeColor, targetColor) || CompareColor32(nodeColor, newColor))
				{
					break;
				}

				aTex[x2 + (y * W)] = newColor;

				if (y + 1 < H)
				{
					nodeColor = aTex[x2 + (y * W) + W];

					if (CompareColor32(nodeColor, targetColor) && !CompareColor32(nodeColor, newColor))
					{
						nodes.Enqueue((x2 << 16 | (y + 1)));
						countDb++;
					}
				}

				if (y - 1 >= 0)
				{
					nodeColor = aTex[x2 + (y * W) - W];

					if (CompareColor32(nodeColor, targetColor) && !CompareColor32(nodeColor, newColor))
					{
						nodes.Enqueue((x2 << 16 | (y - 1)));
						countDb++;
					}
				}
			}

			// The leftward scan starts at x - 1 because the rightward scan already handled x.
			for (int x2 = x - 1; x2 >= 0; x2--)
			{
				Color32 nodeColor = aTex[x2 + (y * W)];

				if (!CompareColor32(nodeColor, targetColor) || CompareColor32(nodeColor, newColor))
				{
					break;
				}

				aTex[x2 + (y * W)] = newColor;

				if (y + 1 < H)
				{
					nodeColor = aTex[x2 + (y * W) + W];

					if (CompareColor32(nodeColor, targetColor) && !CompareColor32(nodeColor, newColor))
					{
						nodes.Enqueue(((x2 << 16) | (y + 1)));
						countDb++;
					}
				}

				if (y - 1 >= 0)
				{
					nodeColor = aTex[x2 + (y * W) - W];

					if (CompareColor32(nodeColor, targetColor) && !CompareColor32(nodeColor, newColor))
					{
						nodes.Enqueue((x2 << 16 | (y - 1)));
						countDb++;
					}
				}
			}
		}
	}

	private static bool CompareColor32(Color32 a, Color32 b)
	{
		// Per-channel difference under 24: (100,100,100) matches (123,90,100) but not
		// (124,100,100).
		return Mathf.Abs(a.r - b.r) < 24 && Mathf.Abs(a.g - b.g) < 24 && Mathf.Abs(a.b - b.b) < 24;
	}

	

	#region Blitting

	/// <summary>
	/// Copies a source window centred on (srcCX, srcCY) to a destination window centred on (cX,
	/// cY); on each axis the half-size is half the smaller texture size.
	/// </summary>
	public static void Blit(this Texture2D destTex, int cX, int cY, Texture2D sourceTex, int srcCX, int srcCY, Texture2D maskTex = null, bool doBlend = false)
	{
		Color32[] sourcePixels = sourceTex.GetPixels32();
		Color32[] destPixels = destTex.GetPixels32();

		int sourceWidth = sourceTex.width;
		int sourceHeight = sourceTex.height;

		int destWidth = destTex.width;
		int destHeight = destTex.height;
		
		//*** The Texture Blit
		int w2 = Math.Min(sourceWidth, destWidth) / 2;
		int startDestX = Math.Max(0, cX - w2);
		int endDestX = Math.Min(destWidth, cX + w2);
		int startSourceX = Math.Max(0, srcCX - w2);
		int endSourceX = Math.Min(sourceWidth, srcCX + w2);

		// When clipped at the left edge, the source start shifts so the right edges stay aligned.
		if (cX < w2)
		{
			// For a 100-wide source in a 200-wide destination with cX = 20 and srcCX = 50: w2 =
			// 50, destination columns 0..70, source 0..100, so diff = 70 moves the source start to
			// 30.
			int diff = endDestX - startDestX;
			startSourceX = endSourceX - diff;
		}

		int h2 = Math.Min(sourceHeight, destHeight) / 2;
		int startDestY = Math.Max(0, cY - h2);
		int endDestY = Math.Min(destHeight, cY + h2);
		int startSourceY = Math.Max(0, srcCY - h2);
		int endSourceY = Math.Min(sourceHeight, srcCY + h2);

		if (cY < h2)
		{
			int diff = endDestY - startDestY;
			startSourceY = endSourceY - diff;
		}

		// The mask applies only when its size equals the source's; its alpha replaces alpha in the
		// copied array, not in sourceTex.
		if (maskTex != null && maskTex.width == sourceWidth && maskTex.height == sourceHeight)
		{
			Color32[] maskPixels = maskTex.GetPixels32();
			
			for (int y = 0; y < sourceHeight; y++)
			{
				for (int x = 0; x < sourceWidth; x++)
				{
					int sPos = (x + (y * sourceWidth));
					sourcePixels[sPos].a = maskPixels[sPos].a;
				}
			}
		}

		if (doBlend)
		{
			// Destination and source indices advance together and stop when either range ends.
			for (int i = startDestY, sI = startSourceY; i < endDestY && sI < endSourceY; i++, sI++)
			{
				for (int j = startDestX, sJ = startSourceX; j < endDestX && sJ < endSourceX; j++, sJ++)
				{
					destPixels[j + (i * destWidth)] = BlendPixels(sourcePixels[sJ + (sI * sourceWidth)], destPixels[j + (i * destWidth)]);
				}
			}
		}
		else
		{
			for (int i = startDestY, sI = startSourceY; i < endDestY && sI < endSourceY; i++, sI++)
			{
				for (int j = startDestX, sJ = startSourceX; j < endDestX && sJ < endSourceX; j++, sJ++)
				{
					destPixels[j + (i * destWidth)] = sourcePixels[sJ + (sI * sourceWidth)];
				}
			}
		}

		

		destTex.SetPixels32(destPixels);
	}


	/// <summary>
	/// Same window and edge rules as the Texture2D form; here blendStrength scales each source
	/// alpha before mixing.
	/// </summary>
	public static void Blit(this Color32[] destPixels, int destWidth, int destHeight, int cX, int cY,
		Color32[] srcPixels, int srcWidth, int srcHeight, int srcCX, int srcCY, Color32[] maskPixels = null, bool doBlend = false, float blendStrength = 1f)
	{
		//*** The Texture Blit
		int w2 = Math.Min(srcWidth, destWidth) / 2;
		int startDestX = Math.Max(0, cX - w2);
		int endDestX = Math.Min(destWidth, cX + w2);
		int startSourceX = Math.Max(0, srcCX - w2);
		int endSourceX = Math.Min(srcWidth, srcCX + w2);


		if (cX < w2)
		{
			int diff = endDestX - startDestX;
			startSourceX = endSourceX - diff;
		}

		int h2 = Math.Min(srcHeight, destHeight) / 2;
		int startDestY = Math.Max(0, cY - h2);
		int endDestY = Math.Min(destHeight, cY + h2);
		int startSourceY = Math.Max(0, srcCY - h2);
		int endSourceY = Math.Min(srcHeight, srcCY + h2);


		if (cY < h2)
		{
			int diff = endDestY - startDestY;
			startSourceY = endSourceY - diff;
		}

		// The mask is read at source positions, so it needs the source's dimensions.
		bool hasMask = !ReferenceEquals(maskPixels, null);

		if (doBlend)
		{
			for (int i = startDestY, sI = startSourceY; i < endDestY && sI < endSourceY; i++, sI++)
			{
				int destIndexOffset = i * destWidth;
				int srcIndexOffset = sI * srcWidth;

				for (int j = startDestX, sJ = startSourceX; j < endDestX && sJ < endSourceX; j++, sJ++)
				{
					Color32 destColor = destPixels[j + destIndexOffset];
					Color32 srcColor = srcPixels[sJ + srcIndexOffset];
					if (hasMask)
					{
						srcColor.a = maskPixels[sJ + srcIndexOffset].a;
					}

					// Alpha 128 with blendStrength 0.5 gives newWeight about 0.251 and oldWeight
					// 0.749; each channel is rounded to the nearest integer.
					float newWeight = (float)srcColor.a / 255;
					newWeight *= blendStrength;

					float oldWeight = 1f - newWeight;

					destColor.r = (byte)Mathf.RoundToInt(srcColor.r * newWeight + destColor.r * oldWeight);
					destColor.g = (byte)Mathf.RoundToInt(srcColor.g * newWeight + destColor.g * oldWeight);
					destColor.b = (byte)Mathf.RoundToInt(srcColor.b * newWeight + destColor.b * oldWeight);

					destColor.a = 255;

					destPixels[j + destIndexOffset] = destColor;
					// The blended colour is also written back into srcPixels, so the call changes
					// the source array too.
					srcPixels[sJ + srcIndexOffset] = destColor;
				}
			}
		}
		else
		{
			for (int i = startDestY, sI = startSourceY; i < endDestY && sI < endSourceY; i++, sI++)
			{
				for (int j = startDestX, sJ = startSourceX; j < endDestX && sJ < endSourceX; j++, sJ++)
				{
					destPixels[j + (i * destWidth)] = srcPixels[sJ + (sI * srcWidth)];
				}
			}
		}
	}

	/// <summary>
	/// Unlike the array form, each channel is truncated rather than rounded, e.g. 127.6 becomes
	/// 127.
	/// </summary>
	private static Color32 BlendPixels(Color32 source, Color32 dest)
	{
		Color32 blended = dest;
		float newWeight = (float)source.a / 255;
		float oldWeight = 1f - newWeight;

		float red = source.r * newWeight + dest.r * oldWeight;
		float green = source.g * newWeight + dest.g * oldWeight;
		float blue = source.b * newWeight + dest.b * oldWeight;

		blended.r = (byte)red;
		blended.g = (byte)green;
		blended.b = (byte)blue;
		blended.a = 255;

		return blended;
	}

	#endregion

	public struct Point
	{
		public short x;
		public short y;

		public Point(short aX, short aY)
		{
			x = aX;
			y = aY;
		}

		/// <summary>
		/// The int constructor narrows by cast, so values outside the short range wrap.
		/// </summary>
		public Point(int aX, int aY) : this((short)aX, (short)aY)
		{
		}
	}
}
