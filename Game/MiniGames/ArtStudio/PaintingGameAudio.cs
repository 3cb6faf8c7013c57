/*
 * Plays the painting game's sounds through static calls on the MiniGameAudio singleton, passing
 * the inspector-set sources to CoreAudioManager. Most calls do nothing when no instance exists.
 * StartPainting records the brush type on the instance and starts the sound for that tool.
 * StopPainting stops the looping tool sounds and plays the release sound for fill and eye dropper.
 * PlayBrushClonedSound reads the same recorded type to repeat the stamp sound. Smudge strokes call
 * PlaySmudgeApplied once per move, gated by playSmudgeUseRepeatedly.
 */
using UnityEngine;

namespace MiniGames.ArtStudio
{
	public class PaintingGameAudio : MiniGameAudio<PaintingGameAudio>
	{
		[Header("Tool Box")]
		public CoreAudioSource toolsOpen;

		public CoreAudioSource toolsClose;

		public CoreAudioSource toolSelect;

		public CoreAudioSource pencilSelect;

		public CoreAudioSource bucketSelect;

		public CoreAudioSource spraySelect;

		public CoreAudioSource colorPickerOpen;

		public CoreAudioSource colorPickerClose;

		public CoreAudioSource colorSelect;

		public CoreAudioSource colorFavoriteSelect;

		/// <summary>
		/// The LP sources are the ones StartPainting starts and StopPainting stops.
		/// </summary>
		[Header("Tool Use")]
		public CoreAudioSource paintLP;

		public CoreAudioSource pencilLP;

		public CoreAudioSource sprayLP;

		public CoreAudioSource lineStretchLP;

		public CoreAudioSource paintPour;

		public CoreAudioSource stampPlaced;

		/// <summary>
		/// Played at stroke start and, when playSmudgeUseRepeatedly is on, after each smudge move.
		/// On release it is stopped only if it is set to loop.
		/// </summary>
		public CoreAudioSource smudgeUse;

		[Header("Other UI")]
		public CoreAudioSource buttonExit;

		public CoreAudioSource buttonSave;

		public CoreAudioSource buttonOverwrite;

		public CoreAudioSource saveComplete;

		public CoreAudioSource buttonRecycle;

		public CoreAudioSource buttonReset;

		public CoreAudioSource buttonSplotch;

		public CoreAudioSource buttonUndo;

		public CoreAudioSource buttonRedo;

		public CoreAudioSource brushSizeSelect;

		public CoreAudioSource imageLoad;

		public CoreAudioSource logoSelect;

		public CoreAudioSource logoSendFail;

		public CoreAudioSource logoSent;

		/// <summary>
		/// When false, PlaySmudgeApplied does nothing, and the smudge sound plays only at stroke
		/// start through StartPainting.
		/// </summary>
		public bool playSmudgeUseRepeatedly = true;

		/// <summary>
		/// Set by StartPainting and read by PlayBrushClonedSound and StopPainting. It therefore
		/// keeps the last tool until the next stroke starts.
		/// </summary>
		private BrushType _currentBrushType;

		public static void PlayButtonExit()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.buttonExit);
			}
		}

		public static void PlayImageLoad()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.imageLoad);
			}
		}

		public static void PlayButtonSave()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.buttonSave);
			}
		}

		public static void PlayButtonOverwrite()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.buttonOverwrite);
			}
		}

		public static void PlaySaveComplete()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.saveComplete);
			}
		}

		public static void PlayButtonRecycle()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.buttonRecycle);
			}
		}

		public static void PlayButtonReset()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.buttonReset);
			}
		}

		public static void PlayButtonSplotch()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.buttonSplotch);
			}
		}

		/// <summary>
		/// Called from StopPainting when the recorded tool is Fill, after that method has found an
		/// instance.
		/// </summary>
		public static void PlayPaintFill()
		{
			CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.paintPour);
		}

		/// <summary>
		/// Fill, EyeDropper and any type not listed start no sound here; the first two sound on
		/// release in StopPainting instead. The type is recorded before the switch so that
		/// StopPainting sees it for those tools too.
		/// </summary>
		public static void StartPainting(BrushType inBrushType)
		{
			if (!MiniGameAudio<PaintingGameAudio>.instance)
			{
				return;
			}
			MiniGameAudio<PaintingGameAudio>.instance._currentBrushType = inBrushType;
			switch (inBrushType)
			{
			case BrushType.PaintBrush:
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.paintLP);
				break;
			case BrushType.SprayPaint:
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.sprayLP);
				break;
			// All the shape brushes share the stretch loop.
			case BrushType.Circle:
			case BrushType.Square:
			case BrushType.Triangle:
			case BrushType.Diamond:
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.lineStretchLP);
				break;
			// Stamp brushes, including the eraser, play a one-shot placement sound.
			case BrushType.HeartBrush:
			case BrushType.StarBrush:
			case BrushType.PawBrush:
			case BrushType.EraserBrush:
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.stampPlaced);
				break;
			case BrushType.Smudge:
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.smudgeUse);
				break;
			case BrushType.Line:
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.pencilLP);
				break;
			}
		}

		/// <summary>
		/// Repeats the stamp sound only when the recorded tool is a stamp brush; any other tool
		/// stays silent.
		/// </summary>
		public static void PlayBrushClonedSound()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				switch (MiniGameAudio<PaintingGameAudio>.instance._currentBrushType)
				{
				case BrushType.HeartBrush:
				case BrushType.StarBrush:
				case BrushType.PawBrush:
				case BrushType.EraserBrush:
					CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.stampPlaced);
					break;
				}
			}
		}

		public static void PlaySmudgeApplied()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance && MiniGameAudio<PaintingGameAudio>.instance.playSmudgeUseRepeatedly)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.smudgeUse);
			}
		}

		public static void StopPainting()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				// Each of the four loops is stopped whatever tool was recorded.
				CoreAudioManager.StopSound(MiniGameAudio<PaintingGameAudio>.instance.paintLP);
				CoreAudioManager.StopSound(MiniGameAudio<PaintingGameAudio>.instance.sprayLP);
				CoreAudioManager.StopSound(MiniGameAudio<PaintingGameAudio>.instance.lineStretchLP);
				CoreAudioManager.StopSound(MiniGameAudio<PaintingGameAudio>.instance.pencilLP);
				// A non-looping smudge sound is left to finish.
				if (MiniGameAudio<PaintingGameAudio>.instance.smudgeUse.Loop)
				{
					CoreAudioManager.StopSound(MiniGameAudio<PaintingGameAudio>.instance.smudgeUse);
				}
				// Fill and eye dropper sound here, once the stroke has ended, rather than at its
				// start.
				switch (MiniGameAudio<PaintingGameAudio>.instance._currentBrushType)
				{
				case BrushType.Fill:
					PlayPaintFill();
					break;
				case BrushType.EyeDropper:
					PlayColorSelect();
					break;
				}
			}
		}

		public static void PlayToolsOpen()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.toolsOpen);
			}
		}

		public static void PlayToolsClose()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.toolsClose);
			}
		}

		/// <summary>
		/// Fill, spray and line have their own select sounds; every other tool gets the generic
		/// toolSelect.
		/// </summary>
		public static void PlayToolSelect(BrushType inBrushType)
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				switch (inBrushType)
				{
				case BrushType.Fill:
					CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.bucketSelect);
					break;
				case BrushType.SprayPaint:
					CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.spraySelect);
					break;
				case BrushType.Line:
					CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.pencilSelect);
					break;
				default:
					CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.toolSelect);
					break;
				}
			}
		}

		public static void PlayPencilSelect()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.pencilSelect);
			}
		}

		public static void PlayBucketSelect()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.bucketSelect);
			}
		}

		public static void PlaySpraySelect()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.spraySelect);
			}
		}

		public static void PlayColorSelect()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.colorSelect);
			}
		}

		public static void PlayColorFavoriteSelect()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.colorFavoriteSelect);
			}
		}

		/// <summary>
		/// True plays the undo sound and false plays the redo sound, each only when an instance
		/// exists.
		/// </summary>
		public static void PlayButtonUndo(bool inIsUndo)
		{
			if (inIsUndo)
			{
				if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
				{
					CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.buttonUndo);
				}
			}
			else if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.buttonRedo);
			}
		}

		public static void PlayColorPickerOpen()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.colorPickerOpen);
			}
		}

		public static void PlayColorPickerClose()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.colorPickerClose);
			}
		}

		public static void PlayBrushSizeSelected()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.brushSizeSelect);
			}
		}

		/// <summary>
		/// Plays the logo select sound; the Sent and Fail calls below play the matching outcome
		/// sounds.
		/// </summary>
		public static void PlaySendToAJClicked()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.logoSelect);
			}
		}

		public static void PlaySendToAJSent()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.logoSent);
			}
		}

		public static void PlaySendToAJFail()
		{
			if ((bool)MiniGameAudio<PaintingGameAudio>.instance)
			{
				CoreAudioManager.PlaySound(MiniGameAudio<PaintingGameAudio>.instance.logoSendFail);
			}
		}
	}
}
