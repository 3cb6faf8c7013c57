/*
 * Drives one combatant's HUD widgets: name and level labels, a health slider, a power bar with an
 * optional replayed tween, and a highlight object. The label and highlight setters skip unassigned
 * references through Unity's object truth test, while the health and power setters expect their
 * widgets to be assigned.
 */
using UnityEngine;

namespace MiniGames.Match3
{
	public class HealthBar : MonoBehaviour
	{
		public UILabel labelName;
		public UILabel level;
		public UISlider healthBar;
		public UIProgressBar powerBar;
		public UITweener powerMeterTween;
		public GameObject healthBarHighlight;

		public void SetName(string inName)
		{
			if (labelName)
			{
				labelName.text = inName;
			}
		}

		public void SetLevel(int inLevel)
		{
			if (level)
			{
				level.text = inLevel.ToString();
			}
		}

		public void SetHealth(float inHealth)
		{
			healthBar.value = inHealth;
		}

		public void SetPowerBar(int inAmount, int inTotal, bool doPowerUpTween)
		{
			// Fill is the amount over the total, e.g. 3 of 12 gives 0.25; a total of 0 gives
			// infinity, or NaN when the amount is also 0, since float division does not throw.
			powerBar.value = (float)inAmount / (float)inTotal;
			
			if (doPowerUpTween && powerMeterTween != null)
			{
				powerMeterTween.enabled = true;
				// Resetting before PlayForward makes the tween start over on every call, even if
				// it already finished or is mid-play.
				powerMeterTween.ResetToBeginning();
				powerMeterTween.PlayForward();
			}
		}

		public void SetHealthBarHighlighted(bool inHighlighted)
		{
			if (healthBarHighlight)
			{
				healthBarHighlight.SetActive(inHighlighted);
			}
		}
	}
}
