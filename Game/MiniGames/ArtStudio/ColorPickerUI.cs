/*
 * Lets the player pick a color by touching a palette texture. Start caches that texture's pixels.
 * Press and drag move the thumb to the touch and map its local position to a texel. When PickColor
 * accepts that texel, the color is stored, the preview and colorable UI are tinted and
 * onColorPicked is raised. A rejected pick returns the thumb to the last accepted position.
 * SetColor and the favorite buttons set a color directly.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.ArtStudio
{
	[Serializable]
	public class ColorPickedEvent : UnityEvent<Color>
	{
	}
	public partial class ColorPickerUI : MonoBehaviour
	{
		public ColorPickedEvent onColorPicked;

		public UnityEvent onInvalidInitialPick;

		public GameObject colorThumb;

		public UITexture colorSelection;

		public UITexture pickedColorSprite;

		public PaintingUI_Colorable _colorableUI;

		private Color _pickedColor = Color.black;

		private Vector3 _pickedColorPos;

		private Color32[] _colorSelectPixels;

		private int _colorSelectWidth;

		private int _colorSelectHeight;

		public Vector3 CurrentColorPickerPos => colorThumb.transform.position;

		public Color CurrentColor => _pickedColor;

		private void Start()
		{
			// The initial black is set without raising onColorPicked.
			SetCurrentColor(Color.black);
			colorThumb.transform.position = colorSelection.transform.position;
			_pickedColorPos = colorSelection.transform.position;
			Texture2D texture2D = colorSelection.mainTexture as Texture2D;
			_colorSelectHeight = texture2D.height;
			_colorSelectWidth = texture2D.width;
			_colorSelectPixels = texture2D.GetPixels32();
		}

		public void SetColor(Color inColor, Vector3 inPos)
		{
			SetCurrentColor(inColor);
			_pickedColorPos = inPos;
			colorThumb.transform.position = inPos;
			TriggerColorPickedEvent();
		}

		private void OnPress(bool isDown)
		{
			if (UICamera.currentTouch != null)
			{
				if (isDown)
				{
					// Only a rejected pick on the first press raises onInvalidInitialPick; a drag
					// that leaves the palette just snaps back.
					if (!UpdateThumbPosition(UICamera.currentTouch.pos) && onInvalidInitialPick != null)
					{
						onInvalidInitialPick.Invoke();
					}
				}
				else
				{
					PaintingGameAudio.PlayColorSelect();
				}
			}
		}

		private void OnDragStart()
		{
			if (UICamera.currentTouch != null)
			{
				UpdateThumbPosition(UICamera.currentTouch.pos);
			}
		}

		private void OnDrag(Vector2 inDelta)
		{
			if (UICamera.currentTouch != null)
			{
				UpdateThumbPosition(UICamera.currentTouch.pos);
			}
		}

		private bool UpdateThumbPosition(Vector2 touchPos)
		{
			if (UICamera.currentCamera != null)
			{
				colorThumb.transform.position = UICamera.currentCamera.ScreenToWorldPoint(touchPos);
			}
			// Local x from 0 to the widget width maps across the texel columns. A 200-wide widget
			// over a 256-wide texture turns local x 100 into column 128.
			float t = Mathf.InverseLerp(0f, colorSelection.width, colorThumb.transform.localPosition.x);
			int x = (int)Mathf.Lerp(0f, _colorSelectWidth, t);
			// Local y runs from minus the widget height up to 0, so the bottom edge gives row 0
			// and the top edge gives the texture height.
			float t2 = Mathf.InverseLerp(0f - (float)colorSelection.height, 0f, colorThumb.transform.localPosition.y);
			int y = (int)Mathf.Lerp(0f, _colorSelectHeight, t2);
			Color32 inColor;
			bool isPicked = PickColor(x, y, out inColor);
			if (isPicked)
			{
				SetCurrentColor(inColor);
				_pickedColorPos = colorThumb.transform.position;
				TriggerColorPickedEvent();
			}
			else
			{
				// The thumb returns to the last accepted spot, so the preview and thumb stay in
				// step.
				colorThumb.transform.position = _pickedColorPos;
			}
			return isPicked;
		}

		private void SetCurrentColor(Color32 inColor)
		{
			_pickedColor = inColor;
			pickedColorSprite.color = _pickedColor;
			if (_colorableUI != null)
			{
				_colorableUI.SetColor(_pickedColor);
			}
		}

		public void BtnClicked_DefaultColor(UITexture inButtonImg)
		{
			if ((bool)inButtonImg)
			{
				PaintingGameAudio.PlayColorFavoriteSelect();
				// Favorite swatches place the thumb at the world origin.
				SetColor(inButtonImg.color, Vector3.zero);
			}
		}

		private void TriggerColorPickedEvent()
		{
			if (onColorPicked != null)
			{
				onColorPicked.Invoke(CurrentColor);
			}
		}
	}
}
