using UnityEngine;

namespace MiniGames.ArtStudio
{
	/// <summary>
	/// One brush stamp (a sprite) or, for line and shape brushes, a line. A stroke puts copies of
	/// it down along its path, between minDrawDistance and maxDrawDistance apart (in canvas units
	/// scaled by the stroke size).
	/// </summary>
	public class ArtBrush : MonoBehaviour
	{
		public BrushDrawMode drawMode = BrushDrawMode.Fixed;
		public float minDrawDistance = 0.01f;
		public float maxDrawDistance = 0.02f;
		public SpriteRenderer stamp;
		public LineRenderer line;
		/// <summary>Line width at stroke scale 1.</summary>
		public float lineWidth = 1f;

		/// <summary>
		/// Colours and sizes the stamp (or line) for one stroke; later strokes draw on top
		/// (higher sorting order).
		/// </summary>
		public void Setup(Color inColor, float inScale, int inSortingOrder)
		{
			transform.localScale = new Vector3(inScale, inScale, inScale);
			if (stamp != null)
			{
				stamp.color = inColor;
				stamp.sortingOrder = inSortingOrder;
			}
			if (line != null)
			{
				line.startColor = inColor;
				line.endColor = inColor;
				line.sortingOrder = inSortingOrder;
				line.widthMultiplier = lineWidth * inScale;
				line.positionCount = 0;
			}
		}

		/// <summary>
		/// Turns the stamp by the brush's draw mode: fixed stamps keep no rotation, random ones
		/// get a random turn, directional ones face inDirection.
		/// </summary>
		public void SetRotation(Vector3 inDirection)
		{
			switch (drawMode)
			{
				case BrushDrawMode.RandomRotation:
					transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
					break;
				case BrushDrawMode.RotateTowardsStrokeDirection:
					float angle = Mathf.Atan2(inDirection.y, inDirection.x) * Mathf.Rad2Deg;
					transform.rotation = Quaternion.Euler(0f, 0f, angle);
					break;
				default:
					transform.rotation = Quaternion.identity;
					break;
			}
		}
	}
}
