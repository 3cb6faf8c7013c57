/*
 * Drives the save and load popup for painting slots. ShowScreen opens a mode choice, and the Save
 * or Load button sets _mode and shows the thumbnail grid. A thumbnail click then saves to that
 * slot, asks to confirm an overwrite, or loads it. Saving stores the slot index, asks the game
 * manager for PNG captures, and writes them through that slot's thumbnail when the callback
 * returns, raising the success or fail UnityEvent. In save mode, filled slots plus the first empty
 * slot are shown.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace MiniGames.ArtStudio
{
    public class PaintingSaveLoadScreen : MonoBehaviour
    {
        const int kTweenGroup = 20; // Must not conflict with adjacent UI tween groups (i.e. Tri Peaks)

        public GameObject saveOrLoadPopup;
        public GameObject thumbnailPopup;
        public GameObject firstSavePopup;
        public List<PaintingSaveThumbnail> thumbnails;

        [UnityEngine.HeaderAttribute("Events")]
        public UnityEvent onSaveSuccess;
        public UnityEvent onSaveFail;
        public UnityEvent onLoadFail;

        /// <summary>
        /// True from StartSaving until OnPaintingCaptured; it keeps a second save from starting
        /// while a capture is pending.
        /// </summary>
        public bool IsSaving => _savingIndex >= 0;

        // Screen mode
        public enum Mode
        {
            Save,
            Load
        }
        private Mode _mode;

        // Save state
        private int _savingIndex = -1;
        /// <summary>
        /// Slot picked while the overwrite prompt is open; OverwriteSave reads it.
        /// </summary>
        private int _confirmOverwriteIndex = -1;

        #region Main save/load

        public void BtnClicked_Save()
        {
            _mode = Mode.Save;
            saveOrLoadPopup.SetActive(false);
            thumbnailPopup.SetActive(true);
            UpdateVisibleThumbnails();
        }

        public void BtnClicked_Load()
        {
            _mode = Mode.Load;
            saveOrLoadPopup.SetActive(false);
            thumbnailPopup.SetActive(true);
            UpdateVisibleThumbnails();
        }

        #endregion

        #region Painting save/load

        /// <summary>
        /// In save mode with no save pending, a filled slot opens the overwrite prompt and keeps
        /// the screen up, while an empty slot starts saving and plays the save sound at once. The
        /// hide is deferred one frame through HideScreenNextFrame.
        /// </summary>
        public void BtnClicked_Thumbnail(PaintingSaveThumbnail inThumbnail)
        {
            int index = inThumbnail.thumbnailIndex;
            bool lHideScreen = true;

            if (_mode == Mode.Save && !IsSaving)
            {
                // Make sure we're not already saving
                if (inThumbnail.SaveExists)
                {
                    // Ask the user to confirm overwrite
                    _confirmOverwriteIndex = index;
                    MiniGameBase<PaintingGameManager, PaintingGameData>.instance.uiManager.ShowSaveOverwritePopup(OverwriteSave);

                    // Don't hide the screen though
                    lHideScreen = false;
                }
                else
                {
                    // No previous save, save right away
                    StartSaving(index);

                    // Save audio
                    PaintingGameAudio.PlaySaveComplete();
                }
            }
            else
            {
                // Load
                bool lDidLoad = thumbnails[index].Load();

                // Load failed callback
                if (lDidLoad == false && onLoadFail != null)
                {
                    onLoadFail.Invoke();
                }
                else
                {
                    PaintingGameAudio.PlayImageLoad();
                }
            }

            // Hide screen automatically, except in overwrite confirm scenario
            if (lHideScreen)
            {
                HideScreen(true);
            }
        }

        /// <summary>
        /// Primary-button handler of the overwrite prompt; the initial -1 means there is no slot to
        /// save, and the screen hides either way.
        /// </summary>
        public void OverwriteSave()
        {
            // On primary confirm button clicked
            if (_confirmOverwriteIndex >= 0)
            {
                StartSaving(_confirmOverwriteIndex);
            }
            HideScreen(true);
        }

        public void LoadThumbnails()
        {
            foreach (PaintingSaveThumbnail thumbnail in thumbnails)
            {
                thumbnail.LoadThumbnail();
            }
        }

        #endregion

        #region Screen state

        public void ShowScreen()
        {
            saveOrLoadPopup.SetActive(true);
            thumbnailPopup.SetActive(false);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// With doNextFrame, deactivation waits one frame in a coroutine started on this object
        /// while it is still active.
        /// </summary>
        public void HideScreen(bool doNextFrame = false)
        {
            if (doNextFrame)
            {
                StartCoroutine(HideScreenNextFrame());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private IEnumerator HideScreenNextFrame()
        {
            yield return null;
            gameObject.SetActive(false);
        }

        public void OnTweenOutFinished()
        {
            gameObject.SetActive(false);
        }

        #endregion

        #region Saving

        /// <summary>
        /// The index is held in _savingIndex because the capture finishes at end of frame;
        /// OnPaintingCaptured writes into that slot and resets it to -1 whether or not the save
        /// worked.
        /// </summary>
        private void StartSaving(int inIndex)
        {
            _savingIndex = inIndex;
            MiniGameBase<PaintingGameManager, PaintingGameData>.instance.CaptureSaveImages(OnPaintingCaptured);
        }

        public void OnPaintingCaptured(byte[] imageBuffer, byte[] thumbBuffer)
        {
            bool didSave = thumbnails[_savingIndex].Save(imageBuffer, thumbBuffer);

            if (didSave)
            {
                // Save succeeded callback
                if (onSaveSuccess != null)
                {
                    onSaveSuccess.Invoke();
                }
            }
            else
            {
                // Save failed callback
                if (onSaveFail != null)
                {
                    onSaveFail.Invoke();
                }
            }

            // Always done
            _savingIndex = -1;
        }

        #endregion

        #region Gotcha protection

        /// <summary>
        /// Walks the slots in order, counting empty ones. With four slots (filled, empty, empty,
        /// filled) in save mode, slots 0, 1 and 3 show and slot 2 is hidden; in load mode slots 1
        /// and 2 are hidden. The first-save popup appears only when slot 0 is the first empty slot.
        /// </summary>
        private void UpdateVisibleThumbnails()
        {
            firstSavePopup.SetActive(false);

            // Any saves?
            int numEmptySaves = 0;
            for (int i = 0; i < thumbnails.Count; i++)
            {
                bool lThumbActive = thumbnails[i].SaveExists;
                if (lThumbActive == false)
                {
                    numEmptySaves++;
                }

                // In save mode, enable the first empty slot
                if (_mode == Mode.Save && lThumbActive == false && numEmptySaves == 1)
                {
                    lThumbActive = true;

                    // Show first time popup only on first slot
                    if (i == 0)
                    {
                        firstSavePopup.SetActive(true);
                    }
                }

                // Set thumb visibility
                thumbnails[i].gameObject.SetActive(lThumbActive);
            }
        }

        public void BtnClicked_FirstSaveOK()
        {
            firstSavePopup.SetActive(false);
        }

        #endregion
    }
}
