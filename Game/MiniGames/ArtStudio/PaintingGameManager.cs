/*
 * Runs the painting mini-game. Stroke events from ArtCanvas and toolbar events from PaintingUI
 * come into the manager, which keeps two stroke counters. These counters drive the undo button,
 * the send button's enabled state and autosave. Autosave runs on a timer in MUpdate, and also on
 * losing focus outside the editor; it writes the canvas texture as PNG and keeps a checksum in
 * local save storage, which StartGame checks before offering a restore. Slot saves capture images
 * at end of frame through CaptureSaveImages, and LoadSavedImage resets the counters after any
 * load. SendPaintingToAJ checks that the server can be reached, then posts the canvas as a JPG
 * form upload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

namespace MiniGames.ArtStudio
{
    public class PaintingGameManager : MiniGameBase<PaintingGameManager, PaintingGameData>
    {
        /// <summary>
        /// Sent as the form's "type" field in DoSendPaintingRoutine.
        /// </summary>
        private const int SEND_PAINTING_TYPE = 15;

        public ArtCanvas artCanvas;
        public PaintingUI uiManager;

        /// <summary>
        /// The bool itself only feeds the DeConditional; the two DeButton attributes draw inspector
        /// buttons that call methods by the names given on this type.
        /// </summary>
        [UnityEngine.HeaderAttribute("Debug")]
        [DeConditional("__tempForDebugButtons", true, ConditionalBehaviour.Disable)]
        [DeButton("Clear Saves", DePosition.HHalfLeft, typeof(PaintingGameManager), "ClearSaves")]
        [DeButton("Clear Color History", DePosition.HHalfRight, typeof(PaintingGameManager), "ClearColorHistory")]
        public bool __tempForDebugButtons;

        /// <summary>
        /// Seconds added up in MUpdate while Initialized and reset by StartGame and Recycle; its
        /// string form is posted as the form's "message" field.
        /// </summary>
        public float TimeSinceLastRecycle { get; set; }

        /// <summary>
        /// True while strokes have been made since the last slot save or load; an autosave restore
        /// sets the count to 1 so the restored picture still counts as unsaved.
        /// </summary>
        public bool HasUnsavedChanages => _unsavedStrokeCount > 0;

        // Undo state
        private int _unsavedStrokeCount = 0;
        /// <summary>
        /// Counts strokes on the current content; a loaded image sets it to 1 so the canvas is not
        /// treated as blank, and it gates the send button.
        /// </summary>
        private int _strokesSinceLastRecycle = 0;
        public bool IsBlankCanvas => _strokesSinceLastRecycle == 0;

        // Autosave
        private float _lastAutoSaveTime = 0;
        /// <summary>
        /// Value of _strokesSinceLastRecycle at the last autosave, slot save or load. An autosave
        /// fires only once the current count exceeds it: saved at 4, two more strokes make 6 &gt;
        /// 4.
        /// </summary>
        private int _autoSaveStrokeCount = 0;
        /// <summary>
        /// Autosave bytes read by CheckForAutoSave and held until the user answers the restore
        /// prompt; both answers clear it.
        /// </summary>
        private byte[] _savedAutoSaveFileBuffer = null;

        #region Init/Exit

        /// <summary>
        /// Counters are zeroed before UpdateSendToAJButtonEnabled so the send button starts
        /// disabled. CheckForAutoSave comes after these resets, so a confirmed restore's values
        /// from LoadSavedImage are not overwritten by them.
        /// </summary>
        protected override void StartGame()
        {
            // Pushed here and popped in ExitGame with the same delegate.
            BackButtonHandler.Push(uiManager.BtnClicked_Exit);
            uiManager.SetupColorHistory();

            // Preload saves
            uiManager.PreloadSaves();

            // Set brush size
            uiManager.SetBrushSize(data.startBrushSize, false);
            uiManager.SetDragThreshold();
            artCanvas.maxFreeMoveBrushCount = data.maxFreeMoveBrushCount;

            // Recycle timer
            TimeSinceLastRecycle = 0;
            _strokesSinceLastRecycle = 0;
            UpdateSendToAJButtonEnabled();

            // Setup undo
            uiManager.DisableUndoButton();

            // Setup autosave
            _lastAutoSaveTime = Time.time;
            _autoSaveStrokeCount = 0;
            CheckForAutoSave();
        }

        public override void MUpdate()
        {
            base.MUpdate();

            if (Initialized)
            {
                // Recycle timer
                TimeSinceLastRecycle += Time.deltaTime;

                // Autosave
                if (data.doAutoSave) {
                    // Both conditions must hold. With interval 30, last save at 100s, now 131s and
                    // strokes 5 against a saved 3, an autosave runs; with no new strokes nothing
                    // is written even after the interval.
                    if (Time.time - _lastAutoSaveTime > data.autoSaveInterval &&
                        _strokesSinceLastRecycle > _autoSaveStrokeCount)
                    {
                        // Autosave triggered
                        AutoSavePainting();
                    }
                }
            }
        }

        protected override void OnApplicationFocus(bool inFocus)
        {
            // Losing focus autosaves at once regardless of the interval, but only outside the
            // editor and only when strokes exist beyond the last saved count.
            if (!inFocus && data.doAutoSave) {
                // Autosave, except in editor
                if (!CorePlatformUtils.IsEditor && _strokesSinceLastRecycle > _autoSaveStrokeCount) {
                    AutoSavePainting();
                }
            }

            base.OnApplicationFocus(inFocus);
        }

        public override void ExitGame()
        {
            // A normal exit deletes the autosave file, and the checksum key is removed only when
            // the file deletion reports success; any file left on disk is what CheckForAutoSave
            // offers at the next start.
            RemoveAutoSave();

            if (uiManager)
            {
                uiManager.RestoreDragThreshold();
            }
            BackButtonHandler.Pop(uiManager.BtnClicked_Exit);

            base.ExitGame();
        }

        #endregion

        #region Canvas events

        public void OnStrokeStarted()
        {
            if (uiManager)
            {
                uiManager.CloseAllTools();
            }
        }

        /// <summary>
        /// The UI steps (color history, clearing DidUndo, enabling undo) are skipped when uiManager
        /// is missing, but both counters still increase.
        /// </summary>
        public void OnStrokeFinished(Color inStrokeColor, Vector3 inColorPickPos)
        {
            if (uiManager)
            {
                // Add to color history
                uiManager.AddColorToHistory(inStrokeColor, inColorPickPos);

                // Setup undo
                artCanvas.DidUndo = false;
                uiManager.EnableUndoButton();
                uiManager.UpdateUndoButton(false);
            }

            // Track for undo
            _unsavedStrokeCount++;
            _strokesSinceLastRecycle++;

            // Update Send to AJ enabled state
            UpdateSendToAJButtonEnabled();
        }

        public void OnCanvasHandledDisabledInput()
        {
            if (uiManager)
            {
                uiManager.CloseAllTools();
            }
        }

        #endregion

        #region UI events

        /// <summary>
        /// Opening and closing the toolbar toggle artCanvas.inputDisabled.
        /// </summary>
        public void OnToolbarOpened()
        {
            artCanvas.inputDisabled = true;
        }

        public void OnToolbarClosed()
        {
            artCanvas.inputDisabled = false;
        }

        #endregion

        #region Persistence

        /// <summary>
        /// A successful undo takes one stroke off both counters, so undoing back to a count of 0
        /// disables the send button again.
        /// </summary>
        public void Undo()
        {
            bool didUndo = artCanvas.Undo();

            // Update undo button
            uiManager.UpdateUndoButton(didUndo);

            if (didUndo)
            {
                // Decrement stroke count for undo
                _unsavedStrokeCount--;
                _strokesSinceLastRecycle--;
            }
            else
            {
                _unsavedStrokeCount++;
                _strokesSinceLastRecycle++;
            }

            // Update Send to AJ enabled state
            UpdateSendToAJButtonEnabled();
        }

        /// <summary>
        /// Zeroes the counters, the elapsed timer and the autosave baseline, so no autosave fires
        /// until a new stroke is made.
        /// </summary>
        public void Recycle()
        {
            artCanvas.ClearCanvas();
            uiManager.UpdateUndoButton(false);
            uiManager.DisableUndoButton();
            _unsavedStrokeCount = 0;
            _strokesSinceLastRecycle = 0;
            TimeSinceLastRecycle = 0;

            _lastAutoSaveTime = Time.time;
            _autoSaveStrokeCount = 0;
            UpdateSendToAJButtonEnabled();
        }

        public void CaptureSaveImages(System.Action<byte[], byte[]> onImagesCaptured)
        {
            // The callback receives the buffers after the frame has rendered, not during this
            // call.
            StartCoroutine(CaptureImagesAtEndOfFrame(onImagesCaptured));
        }

        /// <summary>
        /// The thumbnail camera renders into currentCanvasThumbnail during this frame, and waiting
        /// for end of frame makes sure that target is filled before ReadPixels copies it into an
        /// RGB24 texture. The full image is encoded straight from currentCanvasTexture. Both PNG
        /// buffers go to the callback before the camera is disabled.
        /// </summary>
        private IEnumerator CaptureImagesAtEndOfFrame(System.Action<byte[], byte[]> onImagesCaptured)
        {
            artCanvas.EnableThumbnailCamera();

            yield return new WaitForEndOfFrame();

            RenderTexture thumbRT = artCanvas.currentCanvasThumbnail;
            Texture2D thumbBuffer = new Texture2D(thumbRT.width, thumbRT.height, TextureFormat.RGB24, false);
            RenderTexture.active = thumbRT;
            thumbBuffer.ReadPixels(new Rect(0, 0, thumbRT.width, thumbRT.height), 0, 0);
            thumbBuffer.Apply();

            // Readback
            Texture2D savedImage = artCanvas.currentCanvasTexture;
            byte[] imagePng = savedImage.EncodeToPNG();
            byte[] thumbPng = thumbBuffer.EncodeToPNG();

            if (onImagesCaptured != null) {
                onImagesCaptured(imagePng, thumbPng);
            }

            artCanvas.DisableThumbnailCamera();
        }

        /// <summary>
        /// Null or empty input changes no state. Otherwise the image goes into both canvas
        /// textures, unsaved strokes become 0 and the autosave baseline equals the stroke count of
        /// 1. Neither an autosave nor the unsaved flag triggers until a new stroke.
        /// </summary>
        public void LoadSavedImage(byte[] inImageBuffer)
        {
            if (inImageBuffer != null && inImageBuffer.Length > 0) {
                // Image load directly into texture
                artCanvas.currentCanvasTexture.LoadImage(inImageBuffer);

                // Also into previous
                artCanvas.previousCanvasTexture.LoadImage(inImageBuffer);

                // Now the canvas won't be blank
                _unsavedStrokeCount = 0;
                _strokesSinceLastRecycle = 1; // setting this to non zero so that the button for send to artjam on saved image enables.

                // Make sure the image is zoomed to 100%
                artCanvas.zoom = 1.0f;

                // Setup undo state
                artCanvas.DidUndo = false;
                uiManager.UpdateUndoButton(false);
                uiManager.DisableUndoButton();
                UpdateSendToAJButtonEnabled();

                // Save state
                _lastAutoSaveTime = Time.time;
                _autoSaveStrokeCount = _strokesSinceLastRecycle;
            }
        }

        /// <summary>
        /// Marks the current content as saved and moves the autosave baseline to the current count,
        /// so autosave waits for new strokes.
        /// </summary>
        public void OnPaintingSaved()
        {
            _unsavedStrokeCount = 0;

            // Save state
            _lastAutoSaveTime = Time.time;
            _autoSaveStrokeCount = _strokesSinceLastRecycle;
        }

        #endregion

        #region Autosave

        /// <summary>
        /// Uses the database user id, or "default" in fake server mode, so each account gets its
        /// own autosave name; the checksum key reuses it with a suffix.
        /// </summary>
        private string AutoSaveFileName
        {
            get
            {
                string lFileName = "default";

                // Not for fake server though
                if (!NetworkManager.IsFakeServerMode) {
                    lFileName = UserInfo.Me.DbUserId.ToString();
                }

                return "ArtStudioPainting_Auto_" + lFileName;
            }
        }

        private string AutoSaveCheckSumKey => AutoSaveFileName + "_CheckSum";

        /// <summary>
        /// A restore is offered only when a non-empty file loads and its computed checksum equals
        /// the stored one.
        /// </summary>
        private void CheckForAutoSave()
        {
            bool lHasFileToLoad = false;

            // Load buffer
            _savedAutoSaveFileBuffer = SharedUtils.Load(AutoSaveFileName);
            if (_savedAutoSaveFileBuffer != null && _savedAutoSaveFileBuffer.Length > 0)
            {
                string loadChecksum = SharedUtils.CalculateCheckSum(_savedAutoSaveFileBuffer);
                string storedChecksum = CoreLocalSaveManager.instance.GetString(AutoSaveCheckSumKey, false);
                if (loadChecksum == storedChecksum)
                {
                    lHasFileToLoad = true;
                }
            }

            if (lHasFileToLoad)
            {
                uiManager.ShowLoadAutoSave(OnAutoSaveLoadConfirm, OnAutoSaveLoadCancel);
            }
        }

        private void OnAutoSaveLoadConfirm()
        {
            LoadSavedImage(_savedAutoSaveFileBuffer);
            // Set after LoadSavedImage, which zeroes it, so the restored autosave counts as
            // unsaved changes.
            _unsavedStrokeCount = 1;
            _savedAutoSaveFileBuffer = null;
        }

        private void OnAutoSaveLoadCancel()
        {
            _savedAutoSaveFileBuffer = null;
        }

        private void RemoveAutoSave()
        {
            // Remove physical file
            if (SharedUtils.Delete(AutoSaveFileName))
            {
                // Remove checksum key
                CoreLocalSaveManager.instance.DeleteKey(AutoSaveCheckSumKey, false);
            }
        }

        /// <summary>
        /// The checksum and the baseline are updated only after the file write succeeds. A failed
        /// write leaves _lastAutoSaveTime unchanged, so the interval check still passes and MUpdate
        /// tries again on the next frame.
        /// </summary>
        public void AutoSavePainting()
        {
            Texture2D savedImage = artCanvas.currentCanvasTexture;
            byte[] imageBuffer = savedImage.EncodeToPNG();

            // Calculate checksum
            string checkSum = SharedUtils.CalculateCheckSum(imageBuffer);

            // Save image
            bool didSave = SharedUtils.Save(AutoSaveFileName, imageBuffer);
            if (didSave)
            {
                // Save checksum
                CoreLocalSaveManager.instance.SetString(AutoSaveCheckSumKey, checkSum, false, true);

                // Reset state
                _lastAutoSaveTime = Time.time;
                _autoSaveStrokeCount = _strokesSinceLastRecycle;
            }
        }

        #endregion

        #region Send Painting to AJ

        /// <summary>
        /// The send button stays disabled during the attempt; if the server can't be reached, the
        /// failure is shown and the button is enabled again.
        /// </summary>
        public void SendPaintingToAJ()
        {
            uiManager.SetSendToAJEnabled(false);

            // Check AJ with denied callback to not show any error
            StartCoroutine(NetworkManager.CanReachAJPWServers(connected =>
            {
                if (connected)
                {
                    // Send to AJ
                    StartCoroutine(DoSendPaintingRoutine());
                }
                else
                {
                    // Allow sending again
                    uiManager.ShowSendToAJFailure();
                    uiManager.SetSendToAJEnabled(true);
                }
            }, /* doDeniedCallback */ false));
        }

        private IEnumerator DoSendPaintingRoutine()
        {
            // Make sure UI update didn't happen on this frame and isn't interrupted
            yield return new WaitForEndOfFrame();

            // Readback
            Texture2D savedImage = artCanvas.currentCanvasTexture;
            byte[] imagePng = savedImage.EncodeToJPG();

            // Form
            string url = URLChartData.GetUrlForCurrTierWithDefID("18159");
            WWWForm form = new WWWForm();
            if (UserInfo.Me.User != null) {
                form.AddField("userName", UserInfo.Me.User.GetUserName(false));
            }
            else {
                form.AddField("userName", "_na");
            }
            form.AddField("type", SEND_PAINTING_TYPE);
            form.AddField("message", TimeSinceLastRecycle.ToString());
            form.AddField("languageId", (int)LanguageIDUtil.SystemLanguageToLanguageId(GlobalSettingsManager.instance.language));
            form.AddBinaryData("image", imagePng, "ArtStudioImage", "image/jpeg");

            // Request
            WWW www = new WWW(url, form);
            yield return www;

            if (www.error != null)
            {
                // Error
                uiManager.ShowSendToAJFailure();
            }
            else
            {
                // Success
                uiManager.ShowSendToAJSuccess();
            }
        }

        /// <summary>
        /// The send button follows IsBlankCanvas, so it is enabled whenever the stroke count since
        /// recycle is non-zero.
        /// </summary>
        private void UpdateSendToAJButtonEnabled()
        {
            uiManager.SetSendToAJEnabled(!IsBlankCanvas);
        }

        #endregion
    }
}
