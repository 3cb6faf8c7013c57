using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace MiniGames.ArtStudio
{
    public class PaintingSaveThumbnail : MonoBehaviour
    {
        public int thumbnailIndex;
        public UITexture uiTexture;
        public bool SaveExists { get ;set; }

        private Texture2D _thumbnailTex;

        /// <summary>
        /// Name is prefix, user id or "default", optional "Thumb_", then slot index, e.g.
        /// "ArtStudioPainting_42_Thumb_3".
        /// </summary>
        private string GetFileName(bool forThumbnail = false)
        {
            string lFileName = "default";

            // Not for fake server though
            if (!NetworkManager.IsFakeServerMode) {
                lFileName = UserInfo.Me.DbUserId.ToString();
            }

            string fileName = "ArtStudioPainting_" + lFileName + "_";
            if (forThumbnail) {
                fileName += "Thumb_";
            }
            return fileName + thumbnailIndex;
        }

        private string GetCheckSumKey(bool forThumbnail)
        {
            return GetFileName(forThumbnail) + "_CheckSum";
        }

        private string GetStoredCheckSum(bool forThumbnail = false)
        {
            return CoreLocalSaveManager.instance.GetString(GetCheckSumKey(forThumbnail), false);
        }

        private void SetCheckSum(string inCheckSum, bool forThumbnail = false)
        {
            CoreLocalSaveManager.instance.SetString(GetCheckSumKey(forThumbnail), inCheckSum, false, true);
        }

        public void LoadThumbnail()
        {
            // Try to load image
            string checkSum = GetStoredCheckSum(true);
            byte[] fileBuffer;
            if (LoadFile(GetFileName(true), checkSum, out fileBuffer))
            {
                ThumbnailFileToTexture(fileBuffer);
                SaveExists = true;
            }
            else
            {
                SaveExists = false;
            }
        }

        public bool Save(byte[] imageBuffer, byte[] thumbBuffer)
        {
            bool didSave = false;

            // Generate checksums
            string imageChecksum = SharedUtils.CalculateCheckSum(imageBuffer);
            string thumbChecksum = SharedUtils.CalculateCheckSum(thumbBuffer);

            // Save buffers to files
            bool didSaveImage = SharedUtils.Save(GetFileName(/* forThumbnail */ false), imageBuffer);
            bool didSaveThumb = SharedUtils.Save(GetFileName(/* forThumbnail */ true), thumbBuffer);
            // Checksums are stored only when both files were written; after a partial write the
            // old checksums no longer match, so the slot fails to load.
            if (didSaveImage && didSaveThumb)
            {
                didSave = true;
                SaveExists = true;

                // Save checksums
                SetCheckSum(imageChecksum, /* forThumbnail */ false);
                SetCheckSum(thumbChecksum, /* forThumbnail */ true);

                // Finish by loading thumbnail image. Image will be loaded at full scale later
                ThumbnailFileToTexture(thumbBuffer);
            }

            return didSave;
        }

        // Load full image and set into canvas
        public bool Load()
        {
            // Return value
            bool didLoad = false;

            // No save exists in this slot
            if (_thumbnailTex == null)
            {
                return false;
            }

            // Try to load image
            string checkSum = GetStoredCheckSum(/* forThumbnail */ false);
            byte[] fileBuffer;
            if (LoadFile(GetFileName(/* forThumbnail */ false), checkSum, out fileBuffer))
            {
                // Load in painting image (not thumbnail) to canvas, bam!
                MiniGameBase<PaintingGameManager, PaintingGameData>.instance.LoadSavedImage(fileBuffer);
                didLoad = true;
            }
            return didLoad;
        }

        // Shared load function for both thumbnails and full res files
        private bool LoadFile(string inFileName, string inCheckSum, out byte[] outFileBuffer)
        {
            // Load buffer
            outFileBuffer = SharedUtils.Load(inFileName);
            if (outFileBuffer != null && outFileBuffer.Length > 0)
            {
                // Check against checksum
                string loadChecksum = SharedUtils.CalculateCheckSum(outFileBuffer);
                // A missing stored checksum never equals the computed one, so such a file never
                // loads.
                if (loadChecksum == inCheckSum)
                {
                    return true;
                }
            }
            return false;
        }

        private void ThumbnailFileToTexture(byte[] inThumbBuffer)
        {
            // Load image from thumbnail
            _thumbnailTex = new Texture2D(2, 2);
            _thumbnailTex.LoadImage(inThumbBuffer);

            // Assign to UITexture
            if (uiTexture)
            {
                uiTexture.mainTexture = _thumbnailTex;
            }
        }
    }
}
