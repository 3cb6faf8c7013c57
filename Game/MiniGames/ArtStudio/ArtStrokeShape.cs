/*
 * Draws one geometric outline (circle, square, triangle, line or diamond) through the LineRenderer
 * of a single brush instance. The press point is kept as an anchor. Each MoveStroke replaces the
 * end point and rebuilds the whole point list, so only the latest drag position shapes the result.
 * PreCacheBrushes swaps the brush reference for a child copy, which the draw methods then edit in
 * place.
 */
using UnityEngine;

namespace MiniGames.ArtStudio
{
    public class ArtStrokeShape : ArtStroke
    {
        /// <summary>
        /// Chooses which outline DrawShape builds. A value not in the switch leaves the line
        /// unchanged.
        /// </summary>
        public StrokeShape shapeType;

        /// <summary>
        /// The anchor: a corner for the square, triangle and line, and the centre for the circle
        /// and diamond.
        /// </summary>
        private Vector3 _startPos;
        private Vector3 _endPos;

        public override void BeginStroke(Vector3 inPosition, int inFingerId, Color inStrokeColor, float inStrokeScale, ArtBrush inBrushStroke)
        {
            if (inBrushStroke.drawMode != BrushDrawMode.Line)
            {
            }

            _fingerId = inFingerId;
            _color = inStrokeColor;
            _scale = inStrokeScale;
            _sortingOrder = NextSortingOrder++;
            _pointCount = 0;
            _brushCount = 0;
            _strokeName = gameObject.name;

            // Nothing is drawn yet. The outline first appears on the first move.
            brush.Setup(_color, _scale, _sortingOrder);
            _startPos = inPosition;
            _endPos = inPosition;
        }

        public override void MoveStroke(Vector3 inPosition)
        {
            _endPos = inPosition;
            DrawShape();
        }

        public override bool EndStroke(Vector3 inPosition)
        {
            bool addStrokeToTransaction = true;

            // An empty line means no shape was drawn, so the stroke is not kept.
            if (brush.line.positionCount == 0)
            {
                addStrokeToTransaction = false;
            }

            _fingerId = -1;
            return addStrokeToTransaction;
        }

        private void DrawShape()
        {
            switch (shapeType)
            {
                case StrokeShape.Circle: DrawCircle(); break;
                case StrokeShape.Square: DrawSquare(); break;
                case StrokeShape.Triangle: DrawTriangle(); break;
                case StrokeShape.Line: DrawLine(); break;
                case StrokeShape.Diamond: DrawDiamond(); break;
            }
        }

        /// <summary>
        /// Builds an ellipse centred on the anchor, reaching out to the drag point's x and y
        /// distances.
        /// </summary>
        private void DrawCircle()
        {
            float brushWidth = brush.line.widthMultiplier;
            // Each value is at least the line width, so a tiny drag still gives a visible ring.
            // CalculateEllipsePos uses them as the distances from the centre to the edge.
            float diameterX = Mathf.Max(Mathf.Abs(_startPos.x - _endPos.x), brushWidth);
            float diameterY = Mathf.Max(Mathf.Abs(_startPos.y - _endPos.y), brushWidth);
            int ptsInCircle = 60;

            //the more the eccentricity, the less presition on the circle SURFACE
            float totalEccentricity = Mathf.Clamp(Mathf.Max(diameterX / diameterY, diameterY / diameterX), 1, 6);
            // Flatter ellipses get more points. A 3 by 1 spread gives 60 × 3 = 180 points, and the
            // ratio is capped at 6, so the count is at most 360.
            ptsInCircle = Mathf.CeilToInt(ptsInCircle * totalEccentricity);

            // Two extra slots hold repeats of the first two points.
            Vector3[] points = new Vector3[ptsInCircle + 2];

            // Points start at 45 degrees and step evenly through a full turn.
            float angle = 45.0f;
            float inc = 360.0f / ptsInCircle;
            for (int i = 0; i < ptsInCircle; ++i)
            {
                points[i] = CalculateEllipsePos(angle);
                angle += inc;
            }
            points[ptsInCircle] = points[0];
            points[ptsInCircle + 1] = points[1];//make it slightly bigger to cover any empty areas on the edge.

            brush.line.positionCount = ptsInCircle + 2;
            brush.line.SetPositions(points);
        }

        /// <summary>
        /// Finds the ellipse point at a given angle from the centre using x = ab / sqrt(b² +
        /// a²·tan²θ) and y = x·tanθ, where a and b are the horizontal and vertical spreads.
        /// </summary>
        private Vector3 CalculateEllipsePos(float inAngle)
        {
            //Mod it to make it 0..360
            if (inAngle < 0)
            {
                // Brings negative angles into range, for example -30 becomes 330.
                inAngle = -Mathf.Repeat(-inAngle, 360);
                inAngle += 360;
            }
            else
            {
                inAngle = Mathf.Repeat(inAngle, 360);
            }

            float brushWidth = brush.line.widthMultiplier;
            float diameterX = Mathf.Max(Mathf.Abs(_startPos.x - _endPos.x), brushWidth);
            float diameterY = Mathf.Max(Mathf.Abs(_startPos.y - _endPos.y), brushWidth);
            Vector3 point = _startPos;

            // The tangent is unbounded straight up or down, so those two angles are set directly.
            if (Mathf.Approximately(inAngle, 90))
            {
                point.y += diameterY;
            }
            else if (Mathf.Approximately(inAngle, 270))
            {
                point.y -= diameterY;
            }
            else
            {
                float tangent = Mathf.Tan(inAngle * Mathf.Deg2Rad);
                float tangent2 = tangent * tangent;
                float denominator = Mathf.Sqrt((diameterY * diameterY) + ((diameterX * diameterX) * tangent2));

                float dirVal = 1;
                // tan has the same sign on opposite sides of the centre. The left half therefore
                // flips both coordinates, so 225 degrees, with tan 1 like 45, lands lower left.
                if (inAngle > 90 && inAngle < 270)
                {
                    dirVal = -1; //on the left side
                }

                // For example, a = 2, b = 1 at 45 degrees gives a denominator of sqrt(5) ≈ 2.236
                // and an offset of (0.894, 0.894), which satisfies x²/4 + y² = 1.
                point.x += dirVal * ((diameterX * diameterY) / denominator);
                point.y += dirVal * ((diameterX * diameterY * tangent) / denominator);
            }

            return point;
        }

        /// <summary>
        /// Builds a rectangle with the anchor and the drag point as opposite corners.
        /// </summary>
        private void DrawSquare()
        {
            float brushWidth = brush.line.widthMultiplier * 0.66f;
            Vector3 endPos = _endPos;

            //dont let it be a vertical line
            if (Mathf.Abs(_startPos.x - endPos.x) < brushWidth)
            {
                if (_startPos.x <= endPos.x)
                {
                    endPos.x = _startPos.x + brushWidth;
                }
                else
                {
                    endPos.x = _startPos.x - brushWidth;
                }
            }

            //dont let it be a horizontal line
            if (Mathf.Abs(_startPos.y - endPos.y) < brushWidth)
            {
                if (_startPos.y <= endPos.y)
                {
                    endPos.y = _startPos.y + brushWidth;
                }
                else
                {
                    endPos.y = _startPos.y - brushWidth;
                }
            }

            Vector3 midPoint = Vector3.Lerp(_startPos, endPos, 0.5f);
            float midZ = _startPos.z;
            Vector3[] points = new Vector3[6]; 

            // The outline starts and ends at the middle of the edge on the anchor's row, so the
            // seam falls mid-edge and not on a corner.
            points[0] = new Vector3(midPoint.x, _startPos.y, midZ);
            points[1] = new Vector3(endPos.x, _startPos.y, midZ);
            points[2] = endPos;
            points[3] = new Vector3(_startPos.x, endPos.y, midZ);
            points[4] = _startPos;
            points[5] = points[0];

            brush.line.positionCount = 6;
            brush.line.SetPositions(points);
        }

        /// <summary>
        /// Builds a triangle whose base runs along the anchor's row from the anchor to the drag
        /// point's x, with its apex above or below the base middle at the drag point's y. The same
        /// minimum size as the square applies.
        /// </summary>
        private void DrawTriangle()
        {
            float brushWidth = brush.line.widthMultiplier * 0.66f;
            Vector3 endPos = _endPos;

            //dont let it be a vertical line
            if (Mathf.Abs(_startPos.x - endPos.x) < brushWidth)
            {
                if (_startPos.x <= endPos.x)
                {
                    endPos.x = _startPos.x + brushWidth;
                }
                else
                {
                    endPos.x = _startPos.x - brushWidth;
                }
            }

            //dont let it be a horizontal line
            if (Mathf.Abs(_startPos.y - endPos.y) < brushWidth)
            {
                if (_startPos.y <= endPos.y)
                {
                    endPos.y = _startPos.y + brushWidth;
                }
                else
                {
                    endPos.y = _startPos.y - brushWidth;
                }
            }

            Vector3 midPoint = Vector3.Lerp(_startPos, endPos, 0.5f);
            float midZ = _startPos.z;
            Vector3[] points = new Vector3[5];

            points[0] = new Vector3(midPoint.x, _startPos.y, midZ);
            points[1] = _startPos;
            // Apex.
            points[2] = new Vector3(midPoint.x, endPos.y, midZ);
            points[3] = new Vector3(endPos.x, _startPos.y, midZ);
            points[4] = points[0];

            brush.line.positionCount = 5;
            brush.line.SetPositions(points);
        }

        /// <summary>
        /// A plain segment with no minimum size, so start and end may coincide.
        /// </summary>
        private void DrawLine()
        {
            Vector3[] points = new Vector3[2];

            points[0] = _startPos;
            points[1] = _endPos;

            brush.line.positionCount = 2;
            brush.line.SetPositions(points);
        }

        /// <summary>
        /// Builds a diamond centred on the anchor, with right, bottom, left and top tips at the
        /// drag distances, each kept at least 0.66 of the line width.
        /// </summary>
        private void DrawDiamond()
        {
            float brushWidth = brush.line.widthMultiplier * 0.66f;
            float diameterX = Mathf.Max(Mathf.Abs(_startPos.x - _endPos.x), brushWidth);
            float diameterY = Mathf.Max(Mathf.Abs(_startPos.y - _endPos.y), brushWidth);
            float midZ = _startPos.z;
            Vector3[] points = new Vector3[6];

            points[1] = new Vector3(_startPos.x + diameterX, _startPos.y, midZ);
            points[2] = new Vector3(_startPos.x, _startPos.y - diameterY, midZ);
            points[3] = new Vector3(_startPos.x - diameterX, _startPos.y, midZ);
            points[4] = new Vector3(_startPos.x, _startPos.y + diameterY, midZ);            
            // The outline starts and ends midway between the right and top tips, so the seam lies
            // mid-edge.
            points[0] = Vector3.Lerp(points[1], points[4], 0.5f);
            points[5] = points[0];

            brush.line.positionCount = 6;
            brush.line.SetPositions(points);
        }

        /// <summary>
        /// Only one line object is used, so instead of a cache this makes a single child copy of
        /// the brush. The shape methods then change that copy and not the object first assigned.
        /// </summary>
        public override void PreCacheBrushes(int inCacheSize)
        {
            if (brush != null)
            {
                //shape stroke wont create duplicates of brushes, so just create a 'real' brush
                brush = Instantiate(brush, gameObject.transform);
            }
        }
    }
}
