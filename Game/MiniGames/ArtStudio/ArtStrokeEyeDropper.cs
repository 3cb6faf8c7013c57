/*
 * Samples a color from the enclosing ArtCanvas instead of drawing. Whether it samples on every
 * move or once at release depends on whether its own object is active.
 */
using UnityEngine;

namespace MiniGames.ArtStudio
{
    public class ArtStrokeEyeDropper : ArtStroke
    {
        /// <summary>
        /// Active means a color is picked on every move. Inactive means one pick at release.
        /// </summary>
        private bool PickingColor { get { return gameObject.activeSelf; } }

        /// <summary>
        /// Only the finger and color are stored. No copy is stamped and no sorting order is used.
        /// </summary>
        public override void BeginStroke(Vector3 inPosition, int inFingerId, Color inStrokeColor, float inStrokeScale, ArtBrush inBrushStroke)
        {
            _fingerId = inFingerId;
            _color = inStrokeColor;
        }

        public override void MoveStroke(Vector3 inPosition)
        {
            if (PickingColor)
            {
                PickColorOnCanvas(inPosition);
            }
        }

        public override bool EndStroke(Vector3 inPosition)
        {
            if (!PickingColor)
            {
                PickColorOnCanvas(inPosition);
            }

            base.EndStroke(inPosition);
            // False tells the caller not to keep this stroke.
            return false;
        }

        protected override void DrawBrush(Vector3 inPosition)
        {
            //nothing to draw
        }

        void PickColorOnCanvas(Vector3 inPickPosition)
        {
            ArtCanvas canvas = GetComponentInParent<ArtCanvas>();

            if (canvas)
            {
                canvas.DoEyeDropper(inPickPosition);
            }
        }

        public override void PreCacheBrushes(int inCacheSize)
        {
            //no cache needed
        }
    }
}
