/*
 * Smears canvas pixels along a drag. BeginStroke finds the parent ArtCanvas, starts a smudge there
 * and picks up the pixels under the start point into _brushPixels. MoveStroke then walks toward
 * each new position in fixed steps and puts that buffer down at every step, with a strength that
 * fades along the stroke. SetSmudgeSize allocates the buffer and mask that both stroke calls pass
 * to the canvas, and it sets the step length that MoveStroke uses.
 */
using UnityEngine;

namespace MiniGames.ArtStudio
{
	public class ArtStrokeSmudge : ArtStroke
	{
		private ArtCanvas _canvas;

		private Color32[] _brushPixels;

		private int _brushSize;

		private Color32[] _brushSmudgeMaskPixels;

		private float _smudgeStrength = 1f;

		private ArtBrushSmudge _brush => base.brush as ArtBrushSmudge;

		public override void BeginStroke(Vector3 inPosition, int inFingerId, Color inStrokeColor, float inStrokeScale, ArtBrush inBrushStroke)
		{
			_fingerId = inFingerId;
			_color = inStrokeColor;
			_canvas = GetComponentInParent<ArtCanvas>();
			if ((bool)_canvas)
			{
				_canvas.SmudgeInit();
				_canvas.SmudgePickUp(inPosition, _brushPixels, _brushSize, _brushSize);
				_lastDrawPos = inPosition;
				_smudgeStrength = _brush.smudgeStrength;
			}
		}

		public override void MoveStroke(Vector3 inPosition)
		{
			if (!_canvas)
			{
				return;
			}
			float remainingDistance = Vector3.Distance(inPosition, _lastDrawPos);
			float minDrawDistance = _brush.minDrawDistance;
			// Distance left over that is shorter than one step is not drawn. Because _lastDrawPos
			// stays at the last step, that distance carries into the next call.
			while (remainingDistance >= minDrawDistance)
			{
				remainingDistance -= minDrawDistance;
				bool isLastStep = false;
				// Only the final step of this move plays the sound and gets isLastStep true, so one
				// sound per call however far the finger jumped.
				if (remainingDistance < minDrawDistance)
				{
					PaintingGameAudio.PlaySmudgeApplied();
					isLastStep = true;
				}
				// Each step lowers the strength by the step length, down to a floor of 0.5. With
				// steps of 0.004, a brush strength of 1 reaches the floor after 125 steps.
				_smudgeStrength = Mathf.Max(0.5f, _smudgeStrength - minDrawDistance);
				Vector3 stepPosition = Vector3.MoveTowards(_lastDrawPos, inPosition, minDrawDistance);
				_canvas.SmudgePutDown(stepPosition, _brushPixels, _brushSize, _brushSize, _brushSmudgeMaskPixels, isLastStep, _smudgeStrength);
				_lastDrawPos = stepPosition;
			}
		}

		public override void PreCacheBrushes(int inCacheSize)
		{
		}

		public void SetSmudgeSize(BrushSize inSize, int inCanvasHeight)
		{
			_brushSize = _brush.GetBrushSize(inSize);
			// The buffer and mask are reloaded only when the pixel count changes.
			if (_brushPixels == null || _brushPixels.Length != _brushSize * _brushSize)
			{
				_brushPixels = new Color32[_brushSize * _brushSize];
				_brushSmudgeMaskPixels = _brush.GetSmudgeMask(inSize).GetPixels32();
			}
			// Any size not listed below keeps a step of one pixel.
			int stepPixels = 1;
			switch (inSize)
			{
			case BrushSize.Size1:
			case BrushSize.Size2:
			case BrushSize.Size3:
			case BrushSize.Size4:
				stepPixels = 1;
				break;
			case BrushSize.Size5:
			case BrushSize.Size6:
				stepPixels = 2;
				break;
			case BrushSize.Size7:
			case BrushSize.Size8:
				stepPixels = 3;
				break;
			}
			// The step length is stepPixels rows expressed as a fraction of the canvas height. For
			// example, Size5 on a 500-pixel-high canvas gives 2/500 = 0.004. Max is set equal to
			// min, so every step is exactly this long.
			_brush.minDrawDistance = (float)stepPixels * (1f / (float)inCanvasHeight);
			_brush.maxDrawDistance = _brush.minDrawDistance;
		}
	}
}
