/*
 * Shows a floating burst with either a "+points" label or a multiplier or text label, and for the
 * latter two plays a tween group picked by size. Only one of the two containers is active at a
 * time.
 */
using UnityEngine;

namespace MiniGames.GemBreaker
{
	public class GemBreakerPointBurst : MonoBehaviour 
	{
		public GameObject	pointsContainer;
		public UILabel		pointsLabel;
		public GameObject	multiplierContainer;
		public UILabel		multiplierLabel;

		/// <summary>
		/// Tween group ids passed to UIUtils.PlayTweenGroup; sizes 2 through 6 map to the chain
		/// fields.
		/// </summary>
		public int pointBurstTweenAppear 	= 8000;
		public int pointBurstChain_2x 		= 8001;
		public int pointBurstChain_3x 		= 8002;
		public int pointBurstChain_4x 		= 8003;
		public int pointBurstChain_5x 		= 8004;
		public int pointBurstChain_6x 		= 8005; // Up to 6x

		public void ShowPointBurst(int inPoints)
		{
			pointsContainer.SetActive(true);
			multiplierContainer.SetActive(false);
			if(pointsLabel)
			{
				pointsLabel.text = "+" + inPoints.ToString();
			}
		}

		public void ShowMultiplierBurst(int inMultiplier, float inMultiplierIncrement)
		{
			pointsContainer.SetActive(false);
			multiplierContainer.SetActive(true);
			// The label shows multiplier times increment, e.g. 3 and 0.5 give "1.5x", while the
			// tween is chosen from the raw 3.
			float multiplierScore = inMultiplier * inMultiplierIncrement;
			if(multiplierLabel)
			{
				multiplierLabel.text = multiplierScore.ToString() + "x";
			}
			PlayMultiplierTweenGroupFromSize(inMultiplier);

		}

		public void ShowTextBurst(string inText, int inSize)
		{
			pointsContainer.SetActive(false);
			multiplierContainer.SetActive(true);
			if(multiplierLabel)
			{
				multiplierLabel.text = inText;
			}
			PlayMultiplierTweenGroupFromSize(inSize);
		}

		/// <summary>
		/// Sizes below 2 leave the group at 0 and play nothing; 6 and above share the 6x group.
		/// </summary>
		private void PlayMultiplierTweenGroupFromSize(int inSize)
		{
			int tweenGroup = 0;
			if(inSize == 2)
			{
				tweenGroup = pointBurstChain_2x;
			}
			else if(inSize == 3)
			{
				tweenGroup = pointBurstChain_3x;
			}
			else if(inSize == 4)
			{
				tweenGroup = pointBurstChain_4x;
			}
			else if(inSize == 5)
			{
				tweenGroup = pointBurstChain_5x;
			}
			else if(inSize >= 6)
			{
				tweenGroup = pointBurstChain_6x;
			}

			if(tweenGroup!=0)
			{
				UIUtils.PlayTweenGroup(gameObject,tweenGroup);
			}
		}
	}


}//end namespace
