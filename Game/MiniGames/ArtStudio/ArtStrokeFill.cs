/*
 * Asks the enclosing ArtCanvas to fill at the release point with the stroke color. Beginning and
 * moving do nothing, and no brush copies are made.
 */
using UnityEngine;

namespace MiniGames.ArtStudio
{
    public class ArtStrokeFill : ArtStroke
    {
        public override void BeginStroke(Vector3 inPosition, int inFingerId, Color inStrokeColor, float inStrokeScale, ArtBrush inBrushStroke)
        {
            _fingerId = inFingerId;
            _color = inStrokeColor;
        }

        public override void MoveStroke(Vector3 inPosition) { }

        public override bool EndStroke(Vector3 inPosition)
        {
            ArtCanvas canvas = GetComponentInParent<ArtCanvas>();
            if (canvas)
            {
                // Skipped when no ArtCanvas is found among the parents.
                canvas.DoFill(inPosition, _color);
            }

            // The base clears the finger id and returns true, so the fill is kept.
            return base.EndStroke(inPosition);
        }

        protected override void DrawBrush(Vector3 inPosition)
        {
            //nothing
        }

        public override void PreCacheBrushes(int inCacheSize)
        {
            //no cache needed
        }
    }
}
